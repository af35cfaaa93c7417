-- FinLib's work master database on PostgreSQL: the traders (customers and vendors by name).

CREATE TABLE Trader (branch varchar, trader varchar, name varchar, PRIMARY KEY (branch, trader));
