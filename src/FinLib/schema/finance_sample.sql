-- Sample master data of branch HQ for the finance database: settings, sources with auto numbers,
-- a customer with its account, sale codes (HDL taxed), a bank with an account, this year's open period.

INSERT INTO SysSetting VALUES ('HQ', 'dd/MM/yyyy', '###-########', '###-########', 'MYR', '#,##0.00', '0.0000', false,
  'RCI', 'RCO', 'RCM', 'PVI', 'PVO', 'PVM', false, 'BIM', 'BEX', 'BMS', 'SVT');

INSERT INTO Source (branch, code, descr, module, auto_no, prefix, date_format, max_width, ctrl_no, doc_ctrl, doc_type, approve, doc_title) VALUES
  ('HQ', 'BIM', 'Import Invoice', 'BL', true, 'IM', '', 8, 0, false, 'I', false, 'IMPORT INVOICE'),
  ('HQ', 'BEX', 'Export Invoice', 'BL', true, 'EX', '', 8, 0, false, 'I', false, 'EXPORT INVOICE'),
  ('HQ', 'BMS', 'Misc Invoice', 'BL', true, 'MS', '', 8, 0, false, 'I', false, 'INVOICE'),
  ('HQ', 'RCI', 'Receipt for Invoices', 'CB', true, 'RI', '', 8, 0, false, 'R', false, 'OFFICIAL RECEIPT'),
  ('HQ', 'RCO', 'Open Receipt', 'CB', true, 'RO', '', 8, 0, false, 'R', false, 'OFFICIAL RECEIPT'),
  ('HQ', 'RCM', 'Misc Receipt', 'CB', true, 'RM', '', 8, 0, false, 'R', false, 'OFFICIAL RECEIPT');

INSERT INTO CustAcct (branch, code, terms_code, ctrl_acct, credit_limit, mthly_bill, add1, total_out, used_bill_addr) VALUES
  ('HQ', 'C001', '30D', '3000', 50000, 0, '1 Jalan Pelabuhan', 0, 0);

INSERT INTO Chart (branch, code, descr) VALUES ('HQ', '1000', 'Bank'), ('HQ', '3000', 'Trade Debtors'), ('HQ', '4000', 'Sales');

INSERT INTO SaleCode VALUES ('HQ', 'FRT', 'Freight', false, 0), ('HQ', 'HDL', 'Handling', true, 6), ('HQ', 'SVT', 'Service Tax', false, 0);

INSERT INTO Bank VALUES ('HQ', 'MBB', 'Maybank', 1, 10000);

INSERT INTO BankDetail VALUES ('HQ', 'MBB', '5140-1234', '1000');

INSERT INTO Period (branch, std_date, end_date) VALUES ('HQ', date_trunc('year', localtimestamp), date_trunc('year', localtimestamp) + interval '1 year - 1 day');
