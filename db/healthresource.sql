-- SQL Server database HealthResource (Sql "HealthResource"): the stock each department and zone bills from.
CREATE TABLE ExpenseStock (DepartNo integer, Zone varchar(10), StockCode varchar(10));
