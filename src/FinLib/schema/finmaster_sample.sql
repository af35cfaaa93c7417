-- Sample shared master data: currencies, credit terms, this year's financial year.

INSERT INTO Currency VALUES ('MYR', 'Ringgit Malaysia'), ('USD', 'US Dollar');

INSERT INTO CreditTerms VALUES ('30D', '30 Days');

INSERT INTO Financial VALUES (extract(year from localtimestamp), date_trunc('year', localtimestamp), date_trunc('year', localtimestamp) + interval '1 year - 1 day');
