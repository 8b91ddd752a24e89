-- External database for the PDU Manager on Microsoft SQL Server: the four tables the program writes and
-- reads there, with the local tables' column names and order (misspellings included: hostnanme, curent).
-- Every column is text, as in the local file; events.event holds the longest messages.
-- Run it in the database the Database Setting names (e.g. pdu).

CREATE TABLE events (
  hostnanme nvarchar(100),
  eventtime nvarchar(100),
  ip nvarchar(100),
  pdu nvarchar(100),
  event nvarchar(max),
  curent nvarchar(100)
);

CREATE TABLE groupinfo (
  groupname nvarchar(100),
  grouptime nvarchar(100),
  curent nvarchar(100)
);

CREATE TABLE pduinfo (
  ip nvarchar(100),
  pduname nvarchar(100),
  pdu nvarchar(100),
  mac nvarchar(100),
  description nvarchar(100),
  groupname nvarchar(100),
  allcurrent nvarchar(100),
  pdudate nvarchar(100),
  pdutime nvarchar(100),
  pducurrent nvarchar(100),
  pdukwh nvarchar(100),
  pduv nvarchar(100),
  pduva nvarchar(100),
  pdupf nvarchar(100),
  pdufreq nvarchar(100),
  pdutemp nvarchar(100),
  pduhumidity nvarchar(100)
);

CREATE TABLE pduinfo2 (
  ip nvarchar(100),
  pduname nvarchar(100),
  pdutime nvarchar(100),
  curent nvarchar(100),
  pdukw nvarchar(100),
  pdukwh nvarchar(100),
  pduv nvarchar(100),
  pdua nvarchar(100),
  pdupf nvarchar(100)
);
