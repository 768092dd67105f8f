<?xml version="1.0" encoding="utf-8"?>
<Player>
  <Id>7</Id>
  <Login>Sam L</Login>
  <MailAddress>sam@example.com</MailAddress>
  <Gender>F</Gender>
  <FamilyName>Lee</FamilyName>
  <FirstName>Sam</FirstName>
  <PhoneNumber></PhoneNumber>
  <BirthDay>1990-04-12</BirthDay>
  <Created>2014-05-01</Created>
</Player>
