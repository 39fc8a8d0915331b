-- Informix NHI claims database HL (Odbc "HL"): inpatient claim cases, their codes and fee amounts.
CREATE TABLE inpdtl (reportmonth char(6), drg3code char(5), mdcno char(2), zone char(4), idno char(10), chartno integer, duplicateno integer,
  birthday date, ckindate date, dischargedate date, division char(4), casetype char(4), paytype char(4), source char(4), dischargereason char(4),
  vsdoctorid char(10), realdrcode char(10), drg3paytype char(4), nondrg3flag char(4), reporttype char(1), reportstartdate date,
  totalamt integer, reportamt integer, partamt integer);
CREATE TABLE inphldiscode (reportmonth char(6), chartno integer, reportstartdate date, duplicateno integer, reporttype char(1), seqno integer,
  diseasecode char(10), opicd char(10));
CREATE TABLE fbreportamt (reportmonth char(6), chartno integer, reportstartdate date, duplicateno integer, reporttype char(1), acntptr integer, amt integer);
