-- FinLib's finance master database on PostgreSQL: what all branches share.

CREATE TABLE Currency (code varchar PRIMARY KEY, descr varchar);

CREATE TABLE CreditTerms (code varchar PRIMARY KEY, descr varchar);

CREATE TABLE Financial (year1 int PRIMARY KEY, std_date timestamp, end_date timestamp);
