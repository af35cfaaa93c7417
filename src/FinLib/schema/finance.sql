-- FinLib's finance database on PostgreSQL: the branch's settings, masters and transactions.
-- Flags that the SQL compares with 0 or 1 are smallint (SQL Server's bit); flags read with bool.Parse are boolean.

CREATE TABLE SysSetting (branch varchar PRIMARY KEY, date_format varchar, tel_format varchar, fax_format varchar,
  default_curr varchar, amount_format varchar, rate_format varchar, single_curr boolean,
  rc_inv_source varchar, rc_open_source varchar, rc_misc_source varchar,
  pv_inv_source varchar, pv_open_source varchar, pv_misc_source varchar, cb_overpaid boolean,
  imp_source varchar, exp_source varchar, ms_source varchar, svr_tax varchar);

CREATE FUNCTION ServerDateTime() RETURNS TABLE (ServerDate timestamp) AS 'SELECT localtimestamp(0)' LANGUAGE sql;

CREATE TABLE Period (branch varchar, std_date timestamp, end_date timestamp, closed_AR smallint DEFAULT 0,
  closed_AP smallint DEFAULT 0, closed_CB smallint DEFAULT 0, closed_GL smallint DEFAULT 0, closed_BL smallint DEFAULT 0,
  PRIMARY KEY (branch, std_date));

CREATE TABLE Source (branch varchar, code varchar, descr varchar, module varchar, auto_no boolean, prefix varchar,
  date_format varchar, max_width int, ctrl_no int, doc_ctrl boolean, doc_type varchar, approve boolean, doc_title varchar,
  PRIMARY KEY (branch, code));

CREATE TABLE SourceAutoNo (branch varchar, year1 int, source varchar, format varchar, ctrl_no int,
  PRIMARY KEY (branch, year1, source, format));

CREATE TABLE CustAcct (branch varchar, code varchar, roc_no varchar, terms_code varchar, ctrl_acct varchar,
  credit_limit numeric, overdue int, open_bf numeric, mthly_bill smallint, add1 varchar, add2 varchar, add3 varchar, add4 varchar,
  cust_ref_code varchar, show_ref smallint, total_out numeric, url varchar, update_on timestamp, update_by varchar,
  used_bill_addr smallint, PRIMARY KEY (branch, code));

CREATE TABLE CustCont (branch varchar, source varchar, doc_no varchar, fr_module varchar, cust_name varchar,
  addr1 varchar, addr2 varchar, addr3 varchar, addr4 varchar, tel varchar, fax varchar,
  PRIMARY KEY (branch, source, doc_no, fr_module));

CREATE TABLE Vendor (branch varchar, code varchar, name varchar, ctrl_acct varchar, total_out numeric, PRIMARY KEY (branch, code));

CREATE TABLE Chart (branch varchar, code varchar, descr varchar, rptGpSummRnE varchar, rptGpSummGL varchar,
  rptBalanceSheet varchar, PRIMARY KEY (branch, code));

CREATE TABLE ChartGrouping (branch varchar, code varchar, descr varchar, type varchar, PRIMARY KEY (branch, code));

CREATE TABLE Bank (branch varchar, code varchar, descr varchar, is_limit smallint, cheque_limit numeric, PRIMARY KEY (branch, code));

CREATE TABLE BankDetail (branch varchar, code varchar, acct_no varchar, ctrl_acct varchar, PRIMARY KEY (branch, code, acct_no));

CREATE TABLE SaleCode (branch varchar, code varchar, descr varchar, any_tax boolean, tax_rate numeric, PRIMARY KEY (branch, code));

CREATE TABLE InvArBoth (branch varchar, source varchar, doc_no varchar, batch_no varchar, trx_type varchar, inv_type varchar,
  doc_type varchar, cust_code varchar, trx_date timestamp, doc_date timestamp, curr varchar, rate numeric, amount numeric,
  note_amt numeric, paid_amt numeric, ref_no varchar, approved smallint, printed smallint, full_paid_on timestamp, paid smallint,
  statistic smallint, is_draft smallint, inv_is_draft smallint, is_dispute smallint, fr_module varchar, bil_posted smallint,
  ar_posted smallint, cancel smallint, status varchar, preprint_no varchar, is_cms smallint, o_doc_no varchar,
  PRIMARY KEY (branch, source, doc_no));

CREATE TABLE InvArOrgDoc (branch varchar, inv_source varchar, inv_doc varchar, note_source varchar, note_doc varchar,
  note_doc_date timestamp, rate numeric, amount numeric, is_open smallint);

CREATE TABLE InvHdr (branch varchar, source varchar, doc_no varchar, batch_no varchar, inv_type varchar, doc_type varchar,
  bill_type varchar, cust_code varchar, salesman_code varchar, trx_date timestamp, doc_date timestamp, term_code varchar,
  job_related smallint, multi_curr smallint, curr varchar, rate numeric, amount numeric, tax numeric, ref_no varchar,
  ref_date timestamp, remark varchar, extra_descr varchar, approved smallint, approved_date timestamp, approved_by varchar,
  cancel smallint, created_by varchar, completed smallint, PRIMARY KEY (branch, source, doc_no));

CREATE TABLE InvItm (branch varchar, source varchar, doc_no varchar, line_no int, batch_no varchar, inv_type varchar,
  sales_code varchar, sales_descr varchar, remark varchar, curr varchar, rate numeric, tax_amt numeric, amount numeric, qty int,
  PRIMARY KEY (branch, source, doc_no, line_no));

CREATE TABLE InvJob (branch varchar, source varchar, doc_no varchar, job_no varchar, sub_job varchar,
  PRIMARY KEY (branch, source, doc_no, job_no, sub_job));

CREATE TABLE InvJobCont (branch varchar, source varchar, doc_no varchar, job_no varchar, sub_job varchar, line_no int,
  sales_code varchar, cont_no varchar, descr varchar, cont_size varchar, curr varchar, rate numeric, amount numeric,
  in_mode varchar, out_mode varchar, date_in timestamp, date_out timestamp, free_days int, in_date timestamp, in_from varchar,
  out_to varchar, port varchar, out_date timestamp, PRIMARY KEY (branch, source, doc_no, job_no, sub_job, line_no, cont_no));

CREATE TABLE CBBoth (branch varchar, source varchar, doc_no varchar, cb_type varchar, batch_no varchar, trx_date timestamp,
  doc_date timestamp, trx_type varchar, pay_type varchar, cust_code varchar, bank_code varchar, acct_no varchar,
  cheque_no varchar, cheque_date timestamp, bank_slip varchar, cust_bank varchar, curr varchar, rate numeric, amount numeric,
  bank_chgr numeric, bank_chgr_code varchar, remark varchar, completed smallint, created_by varchar, bank_recon smallint,
  stmt_year int, stmt_mth int, posted smallint, fr_module varchar, preprint_no varchar, printed smallint, status varchar,
  PayTo_Type varchar, vend_name varchar, PRIMARY KEY (branch, source, doc_no));

CREATE TABLE CBHdr (branch varchar, source varchar, doc_no varchar, cb_type varchar, batch_no varchar, trx_date timestamp,
  doc_date timestamp, trx_type varchar, pay_type varchar, cust_code varchar, bank_code varchar, acct_no varchar,
  cheque_no varchar, cheque_date timestamp, bank_slip varchar, cust_bank varchar, curr varchar, rate numeric, amount numeric,
  bank_chgr numeric, bank_chgr_code varchar, remark varchar, completed smallint, created_by varchar, fr_module varchar,
  PRIMARY KEY (branch, source, doc_no));

CREATE TABLE CBItm (branch varchar, source varchar, doc_no varchar, cb_type varchar, batch_no varchar, trx_type varchar,
  inv_source varchar, inv_doc varchar, inv_curr varchar, inv_rate numeric, amount numeric, gainloss numeric,
  PRIMARY KEY (branch, source, doc_no, inv_source, inv_doc));

CREATE TABLE HCBItm (branch varchar, source varchar, doc_no varchar, inv_source varchar, inv_doc varchar, amount numeric);

CREATE TABLE CBItmGL (branch varchar, source varchar, doc_no varchar, cb_type varchar, line_no int, seq_no int,
  batch_no varchar, misc_code varchar, descr varchar, gl_code varchar, amount numeric, fr_module varchar, curr varchar,
  rate numeric, PRIMARY KEY (branch, source, doc_no, line_no));

CREATE TABLE CBJob (branch varchar, source varchar, doc_no varchar, cb_type varchar, batch_no varchar, trx_type varchar,
  job_no varchar, sub_job varchar, PRIMARY KEY (branch, source, doc_no, job_no, sub_job));

CREATE TABLE GLHdr (branch varchar, source varchar, doc_no varchar, doc_date timestamp, curr varchar, rate numeric,
  amount numeric, fr_module varchar, PRIMARY KEY (branch, source, doc_no));

CREATE TABLE HGLHdr (LIKE GLHdr INCLUDING ALL);

CREATE TABLE DMAPBoth (branch varchar, source varchar, doc_no varchar, vendor varchar, code varchar, doc_date timestamp,
  amount numeric, ap_posted smallint, dm_posted smallint, irn_no varchar, fr_module varchar, PRIMARY KEY (branch, source, doc_no));

CREATE TABLE AdjHdr (branch varchar, source varchar, doc_no varchar, type varchar, PRIMARY KEY (branch, source, doc_no));

CREATE TABLE PRHdr (branch varchar, source varchar, doc_no varchar, req_date timestamp, condition varchar,
  request_dept varchar, PRIMARY KEY (branch, source, doc_no));

CREATE TABLE POHdr (branch varchar, source varchar, doc_no varchar, doc_date timestamp, vendor varchar, amount numeric,
  PRIMARY KEY (branch, source, doc_no));

CREATE TABLE DOHdr (branch varchar, do_no varchar, vendor varchar, do_date timestamp, PRIMARY KEY (branch, do_no));

CREATE TABLE InvArActivities (branch varchar, source varchar, doc_no varchar, batch_no varchar, fr_module varchar,
  created_date timestamp, created_by varchar, posted_date timestamp, posted_by varchar,
  PRIMARY KEY (branch, source, doc_no, batch_no, fr_module));

CREATE TABLE CBActivities (LIKE InvArActivities INCLUDING ALL);

CREATE TABLE APActivities (LIKE InvArActivities INCLUDING ALL);

CREATE TABLE GLActivities (LIKE InvArActivities INCLUDING ALL);

CREATE TABLE InvArMatchActv (branch varchar, inv_source varchar, inv_doc varchar, note_source varchar, note_doc varchar,
  note_doc_date timestamp, doc_type varchar, match_by varchar, activities_date timestamp, activities varchar);
