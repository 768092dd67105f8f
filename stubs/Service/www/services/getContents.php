{"version":1,"pages":[{"name":"home","file":"home.html"},{"name":"news","file":"newslist.html"}]}
