<?xml version="1.0" encoding="utf-8"?>
<ScoresList game="1" maxrecords="20" offset="0" scorescount="3">
  <Score position="1" player="Alex M" isplayer="0" date="1400000000" value="1200" />
  <Score position="2" player="Sam L" isplayer="1" date="1400000100" value="950" />
  <Score position="3" player="Kim P" isplayer="0" date="1400000200" value="700" />
</ScoresList>
