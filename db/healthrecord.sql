-- SQL Server database HealthRecord (Sql "HealthRecord"): exam and lab reports.
CREATE TABLE ExamReportMt (OrderNo integer, ExamUser integer, ExamTime timestamp);
CREATE TABLE LabReportMt (OrderNo integer, LabUser integer, LabTime timestamp);
