[{"id":1,"title":"New season","text":"The new season starts on Saturday.","date":"2014-05-01"}]
