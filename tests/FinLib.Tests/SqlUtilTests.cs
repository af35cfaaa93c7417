/*
 * Exercises the finance SQL helpers against a shared test database, covering period closing,
 * source and sales-code rules, account lookups, document and cheque checks, outstanding balances,
 * print flags and activity logging. Each test seeds rows with raw SQL through DbFixture, reloads
 * the affected cached master tables through MasterOpenTb where needed, and then checks the
 * helpers' return values, ref outputs and SqlUtil.sErrMsg. Tests share one "db" collection, which
 * xUnit runs one test at a time, so seeded rows and the static error message are not disturbed by
 * parallel tests.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using ra.ce.common;
using ra.ce.fin.finLib;
using ra.ce.fin.finMasterLib;
using Xunit;

namespace FinLib.Tests
{
    /// <summary>
    /// Sharing the "db" collection keeps these tests from running alongside UtilTests, since both
    /// touch the same database and static state.
    /// </summary>
    [Collection("db")]
    public class SqlUtilTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the Source and SaleCode master tables for
        /// branch HQ are loaded before each test runs.
        /// </summary>
        public SqlUtilTests()
        {
            Assert.True(MasterOpenTb.Source("HQ"));
            Assert.True(MasterOpenTb.SaleCode("HQ"));
        }

        [Fact]
        public void IsPeriodCloseChecksTheModuleFlagOfThePeriod()
        {
            // ON CONFLICT DO NOTHING lets the seed run again without failing once the 2020 period
            // row already exists.
            DbFixture.Sql("INSERT INTO Period (branch, std_date, end_date, closed_BL) VALUES ('HQ', '2020-01-01', '2020-12-31', 1) ON CONFLICT DO NOTHING");
            // Only closed_BL is set, so the period counts as closed for "BL" and stays open for
            // "AR". The string overload takes a "dd/MMM/yyyy" date, and today falls outside the
            // seeded 2020 period.
            Assert.True(SqlUtil.IsPeriodClose("BL", new DateTime(2020, 6, 1)));
            Assert.StartsWith("This transaction period has been closed.", SqlUtil.sErrMsg);
            Assert.True(SqlUtil.IsPeriodClose("BL", "01/Jun/2020"));
            Assert.False(SqlUtil.IsPeriodClose("AR", new DateTime(2020, 6, 1)));
            Assert.False(SqlUtil.IsPeriodClose("BL", DateTime.Today.ToString("dd/MMM/yyyy")));
        }

        [Fact]
        public void SourceAndSaleCodeRules()
        {
            // TDN is a Debit source that needs approval and TCN is a Credit source that does not.
            // The cached Source table is reloaded afterwards so the lookups below can see both
            // rows.
            DbFixture.Sql("INSERT INTO Source (branch, code, module, auto_no, doc_ctrl, doc_type, approve) VALUES ('HQ', 'TDN', 'AR', false, true, 'Debit', true), "
                + "('HQ', 'TCN', 'AR', false, true, 'Credit', false) ON CONFLICT DO NOTHING");
            Assert.True(MasterOpenTb.Source("HQ"));
            Assert.Equal("D", SqlUtil.GetDocType("TDN"));
            Assert.Equal("C", SqlUtil.GetDocType("TCN"));
            // BMS is not seeded here and still maps to "I".
            Assert.Equal("I", SqlUtil.GetDocType("BMS"));
            Assert.True(SqlUtil.SourceNeedApproved("TDN"));
            Assert.False(SqlUtil.SourceNeedApproved("TCN"));

            string title = "";
            // GetDocTitle returns false for TDN, whose seeded row sets no title.
            Assert.True(SqlUtil.GetDocTitle(ref title, "BMS"));
            Assert.Equal("INVOICE", title);
            Assert.False(SqlUtil.GetDocTitle(ref title, "TDN"));

            double rate = 0, tax = 0;
            // The rate comes back as a fraction, not a percentage: HDH is stored as 6.5 and is
            // read back as 0.065.
            Assert.True(SqlUtil.IsSaleTax(ref rate, "HDL"));
            Assert.Equal(0.06, rate);
            Assert.False(SqlUtil.IsSaleTax(ref rate, "FRT"));
            // A SaleCode row added after the constructor is only visible once the cached table is
            // reloaded.
            DbFixture.Sql("INSERT INTO SaleCode VALUES ('HQ', 'HDH', 'Handling', true, 6.5) ON CONFLICT DO NOTHING");
            Assert.True(MasterOpenTb.SaleCode("HQ"));
            Assert.True(SqlUtil.IsSaleTax(ref rate, "HDH"));
            Assert.Equal(0.065, rate);
            // 55.55 × 0.06 = 3.333, which comes back as 3.33.
            Assert.True(SqlUtil.CalcTax("HQ", "HDL", 55.55, ref tax));
            Assert.Equal(3.33, tax);
            // An unknown sales code returns false and leaves the code it failed on in sErrMsg.
            Assert.False(SqlUtil.CalcTax("HQ", "NONE", 10, ref tax));
            Assert.Equal("Unable to find the salescode: NONE", SqlUtil.sErrMsg);
        }

        [Fact]
        public void AccountInfoGivesTheControlAccountAndItsDescription()
        {
            // V001's control account is 1000, so the vendor lookup returns the same 1000 "Bank"
            // pair as the bank account lookup.
            DbFixture.Sql("INSERT INTO Vendor VALUES ('HQ', 'V001', 'Sample Haulier', '1000', 0) ON CONFLICT DO NOTHING");
            string code = "", descr = "";
            // Each lookup returns the control account code together with its chart description,
            // written into the two ref strings.
            Assert.True(SqlUtil.GetCustAcctInfo("C001", ref code, ref descr));
            Assert.Equal(new[] { "3000", "Trade Debtors" }, new[] { code, descr });
            Assert.True(SqlUtil.GetVendorAcctInfo("V001", ref code, ref descr));
            Assert.Equal(new[] { "1000", "Bank" }, new[] { code, descr });
            Assert.True(SqlUtil.GetBankAcctInfo("MBB", "5140-1234", ref code, ref descr));
            Assert.Equal(new[] { "1000", "Bank" }, new[] { code, descr });
            Assert.False(SqlUtil.GetChartDesc("9999", ref descr));
            Assert.Equal("Invalid GL Code 9999", SqlUtil.sErrMsg);
            Assert.False(SqlUtil.GetCustAcctInfo("NONE", ref code, ref descr));
        }

        [Fact]
        public void DocumentAndChequeChecks()
        {
            // CHQ1 is stored with cheque Q100 on bank MBB, account 5140-1234. The checks below
            // rely on that row.
            DbFixture.Sql("INSERT INTO CBBoth (branch, source, doc_no, bank_code, acct_no, cheque_no) VALUES ('HQ', 'RCI', 'CHQ1', 'MBB', '5140-1234', 'Q100')");
            string doc = "CHQ1";
            // ChkDocExist returns false when the document number is already in the queried table,
            // and true when it is free.
            Assert.False(SqlUtil.ChkDocExist("HQ", "Select * From CBBoth", "RCI", ref doc));
            Assert.Equal("Documents No Exist.", SqlUtil.sErrMsg);
            doc = "CHQ2";
            Assert.True(SqlUtil.ChkDocExist("HQ", "Select * From CBBoth", "RCI", ref doc));

            bool prim = true;
            // Both calls succeed. prim is true only when Q100 is asked about from the document
            // that already holds it (CHQ1), and false when asked from CHQ2.
            Assert.True(SqlUtil.IsCheckNoPrim("HQ", "MBB", "5140-1234", "Q100", "RCI", "CHQ2", ref prim));
            Assert.False(prim);
            Assert.True(SqlUtil.IsCheckNoPrim("HQ", "MBB", "5140-1234", "Q100", "RCI", "CHQ1", ref prim));
            Assert.True(prim);

            bool exceed = false;
            // For MBB, 20000 exceeds the limit and 5000 does not. An unknown bank makes the call
            // itself return false.
            Assert.True(SqlUtil.ExceedChequeLimit("HQ", "MBB", 20000, ref exceed));
            Assert.True(exceed);
            Assert.True(SqlUtil.ExceedChequeLimit("HQ", "MBB", 5000, ref exceed));
            Assert.False(exceed);
            Assert.False(SqlUtil.ExceedChequeLimit("HQ", "NONE", 5000, ref exceed));
        }

        [Fact]
        public void OutstandingAmounts()
        {
            // C002 starts with total_out 100. It gets a 500 invoice, a type "O" receipt of 100 of
            // which 30 is applied to an invoice item, and a type "M" receipt of 50.
            DbFixture.Sql("INSERT INTO CustAcct (branch, code, terms_code, ctrl_acct, mthly_bill, total_out) VALUES ('HQ', 'C002', '30D', '3000', 1, 100)");
            DbFixture.Sql("INSERT INTO InvArBoth (branch, source, doc_no, doc_type, cust_code, doc_date, rate, amount, note_amt) VALUES ('HQ', 'BMS', 'AR-C002', 'I', 'C002', current_date, 1, 500, 0)");
            DbFixture.Sql("INSERT INTO CBBoth (branch, source, doc_no, cust_code, trx_type, doc_date, rate, amount) VALUES ('HQ', 'RCO', 'O-C002', 'C002', 'O', current_date, 1, 100), "
                + "('HQ', 'RCM', 'M-C002', 'C002', 'M', current_date, 1, 50)");
            DbFixture.Sql("INSERT INTO CBItm (branch, source, doc_no, inv_source, inv_doc, amount) VALUES ('HQ', 'RCO', 'O-C002', 'BMS', 'X', 30)");
            Assert.True(MasterOpenTb.Customer("HQ"));

            double amount = 0;
            Assert.True(SqlUtil.CalcAROutstand("HQ", "C002", 30, ref amount), SqlUtil.sErrMsg);
            // Only the unapplied part of the "O" receipt (100 − 30 = 70) and the whole "M" receipt
            // (50) reduce the invoice: 500 − 70 − 50 = 380.
            Assert.Equal(500 - (100 - 30) - 50, amount);

            bool monthly = false;
            Assert.True(SqlUtil.CustIsmthlyBill("HQ", "C002", ref monthly));
            Assert.True(monthly);

            DataSet ds = new DataSet();
            // The first amount is subtracted and the second is added: 100 − 10 + 25 = 115. Vendor
            // V002 follows the same rule: 40 − 10 + 30 = 60.
            Assert.True(SqlUtil.UpdateCustAcctTtlOut("HQ", "C002", 10, 25, ref ds));
            Assert.Equal(115m, ds.Tables["CustAcct"].Rows[0]["total_out"]);

            DbFixture.Sql("INSERT INTO Vendor VALUES ('HQ', 'V002', 'Sample Forwarder', '1000', 40)");
            Assert.True(MasterOpenTb.Vendor("HQ"));
            Assert.True(SqlUtil.UpdateVenTtlOut("HQ", "V002", 10, 30));
            // The vendor update is checked in the cached master table, not by querying the
            // database.
            Assert.Equal(60m, MasterAdapter.ds.Tables[MasterTBName.Vendor].Select("code = 'V002'")[0]["total_out"]);
        }

        [Fact]
        public void UpdatePrintDataAndLastDayInYear()
        {
            DbFixture.Sql("INSERT INTO InvArBoth (branch, source, doc_no, doc_date, printed, preprint_no) VALUES ('HQ', 'BMS', 'PRN1', current_date, 0, '')");
            DataTable hdr = DbFixture.Query("Select * From InvArBoth Where doc_no = 'PRN1'");
            hdr.Rows[0]["printed"] = 1;
            hdr.Rows[0]["preprint_no"] = "7";
            // Printed and preprint_no are edited only in memory, and the string read back from the
            // database shows UpdatePrintData wrote both of them.
            Assert.True(SqlUtil.UpdatePrintData(hdr.Select(), true, "InvArBoth"));
            Assert.Equal("1 7", DbFixture.Scalar("Select printed || ' ' || preprint_no From InvArBoth Where doc_no = 'PRN1'"));

            DateTime end = DateTime.MinValue;
            // The end date for the current year comes back as 31 December. A 1999 date returns
            // false.
            Assert.True(SqlUtil.GetLastDayInYear(DateTime.Today, ref end), SqlUtil.sErrMsg);
            Assert.Equal(new DateTime(DateTime.Today.Year, 12, 31), end);
            Assert.False(SqlUtil.GetLastDayInYear(new DateTime(1999, 1, 1), ref end));
        }

        [Fact]
        public void TransActivitiesAreCreatedThenUpdatedAndMatchesLogged()
        {
            // One in-memory row supplies every column the activity savers read: document keys,
            // invoice and note references, and a created_by user.
            DataTable doc = DbFixture.Query("Select 'RCI' AS source, 'ACT1' AS doc_no, '999' AS batch_no, current_date AS trx_date, 'tester' AS created_by, "
                + "'BMS' AS inv_source, 'INV1' AS inv_doc, 'BCN' AS note_source, 'CN1' AS note_doc, current_date AS note_doc_date, 'C' AS doc_type");
            FinanceTransActv actv = new FinanceTransActv();
            // The first save creates the CB activity and the second, with the other flag, updates
            // it. Only one row remains, with created_by and posted_by both "tester".
            Assert.True(actv.SaveTransActivities(doc.Rows[0], "CB", TransActv_Tables.CBActivities, true, false));
            Assert.True(actv.SaveTransActivities(doc.Rows[0], "CB", TransActv_Tables.CBActivities, false, true));
            DataTable rows = DbFixture.Query("Select created_by, posted_by From CBActivities Where doc_no = 'ACT1'");
            Assert.Equal(new object[] { "tester", "tester" }, rows.Rows[0].ItemArray);
            Assert.Single(rows.Rows.Cast<DataRow>());

            // The two flag combinations log the activities MATCHDOC and UNMATCH, checked in sorted
            // order.
            Assert.True(actv.SaveMatchDocActivities(doc.Rows[0], "AR", TransActv_Tables.InvArMatchActv, true, false));
            Assert.True(actv.SaveMatchDocActivities(doc.Rows[0], "AR", TransActv_Tables.InvArMatchActv, false, true));
            Assert.Equal("MATCHDOC,UNMATCH", DbFixture.Scalar("Select string_agg(activities, ',' Order By activities) From InvArMatchActv Where inv_doc = 'INV1'"));

            doc.Rows[0]["inv_doc"] = "INV2";
            // 15 January is a date whose day and month cannot be swapped into a valid date, so
            // running under en-GB shows that note_doc_date reaches the database without any
            // database messages and unchanged.
            doc.Rows[0]["note_doc_date"] = new DateTime(2026, 1, 15);
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            bool saved = false;
            try { Assert.Empty(DbFixture.MessagesOf(() => saved = actv.SaveMatchDocActivities(doc.Rows[0], "AR", TransActv_Tables.InvArMatchActv, true, false))); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.True(saved);
            Assert.Equal(new DateTime(2026, 1, 15), DbFixture.Scalar("Select note_doc_date From InvArMatchActv Where inv_doc = 'INV2'"));
        }
    }
}
