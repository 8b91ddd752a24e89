-- External database for the PDU Manager on MySQL / MariaDB: the four tables the program writes and reads
-- there, with the local tables' column names and order (misspellings included: hostnanme, curent).
-- Every column is text, as in the local file; events.event holds the longest messages.
CREATE DATABASE IF NOT EXISTS pdu;
USE pdu;

CREATE TABLE events (
  hostnanme varchar(100),
  eventtime varchar(100),
  ip varchar(100),
  pdu varchar(100),
  event text,
  curent varchar(100)
);

CREATE TABLE groupinfo (
  groupname varchar(100),
  grouptime varchar(100),
  curent varchar(100)
);

CREATE TABLE pduinfo (
  ip varchar(100),
  pduname varchar(100),
  pdu varchar(100),
  mac varchar(100),
  description varchar(100),
  groupname varchar(100),
  allcurrent varchar(100),
  pdudate varchar(100),
  pdutime varchar(100),
  pducurrent varchar(100),
  pdukwh varchar(100),
  pduv varchar(100),
  pduva varchar(100),
  pdupf varchar(100),
  pdufreq varchar(100),
  pdutemp varchar(100),
  pduhumidity varchar(100)
);

CREATE TABLE pduinfo2 (
  ip varchar(100),
  pduname varchar(100),
  pdutime varchar(100),
  curent varchar(100),
  pdukw varchar(100),
  pdukwh varchar(100),
  pduv varchar(100),
  pdua varchar(100),
  pdupf varchar(100)
);
