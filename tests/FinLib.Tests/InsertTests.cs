/*
 * Tests `clsInsertBL`, `clsInsertCB` and the document numbering in `SqlUtil`. The insert tests
 * call `Start` to check and prepare a document. They then open an `sqlFinance` transaction, call
 * `UpdateAll` and commit, in that order. The numbering tests add a Source row with `AddSource` and
 * reload the master Source table so that `SqlUtil` can see it. They then check the generated
 * numbers, their width limit, and how a number already in use is skipped.
 */
using System;
using System.Data;
using ra.ce.common;
using ra.ce.common.ceSqlMethod;
using ra.ce.fin.finLib;
using ra.ce.fin.finMasterLib;
using Xunit;

namespace FinLib.Tests
{
    [Collection("db")]
    public class InsertTests
    {
        [Fact]
        public void InsertBLSavesItemsTaxLineJobsAndContainers()
        {
            // Starts from a standard invoice and replaces its items.
            InvInfo inv = ReceivedCashTests.Invoice(150);
            inv.items.Clear();
            ItmInfo handling = ReceivedCashTests.Item(1, "HDL", 50);
            // HDL is billed in USD at rate 4. The assertions expect HDL to carry tax 3 and FRT
            // none. They also expect an added third line, SVT, of 12, which matches HDL's 3 at
            // rate 4 and is also the header tax.
            handling.amount.curr = "USD";
            handling.amount.rate = 4;
            inv.items.Add(handling);
            ItmInfo freight = ReceivedCashTests.Item(2, "FRT", 100);
            // The container sits under job J1 on the freight line. The assertions expect the job
            // to get sub job "00" and the container to take the item's description, "Freight".
            freight.containers.Add(new ContainerInfo { jobNo = "J1", contNo = "TGHU1234567", contSize = "20" });
            inv.items.Add(freight);
            inv.jobs.Add(new JobInfo { jobNo = "J1" });
            clsInsertBL bl = new clsInsertBL();

            // `Start` runs before the transaction is opened, and only `UpdateAll` runs inside it.
            Assert.True(bl.Start(inv), bl.errMsg);
            sqlFinance.BeginTrans();
            Assert.True(bl.UpdateAll(), bl.errMsg);
            sqlFinance.CommitTrans();

            string where = " Where branch = 'HQ' and source = 'BMS' and doc_no = '" + bl.invDoc + "'";
            DataTable items = DbFixture.Query("Select sales_code, sales_descr, tax_amt, amount From InvItm" + where + " Order By line_no");
            Assert.Equal(new object[] { "HDL", "Handling", 3m, 50m }, items.Rows[0].ItemArray);
            Assert.Equal(0m, items.Rows[1]["tax_amt"]);
            Assert.Equal(new object[] { "SVT", "Service Tax", 0m, 12m }, items.Rows[2].ItemArray);
            Assert.Equal(12m, DbFixture.Scalar("Select tax From InvHdr" + where));
            Assert.Equal("00", DbFixture.Scalar("Select sub_job From InvJob" + where + " and job_no = 'J1'"));
            Assert.Equal("Freight", DbFixture.Scalar("Select descr From InvJobCont" + where + " and cont_no = 'TGHU1234567' and sub_job = '00'"));
            // The number is "MS" followed by the Source `ctrl_no` padded to 6 digits, for example
            // 7 gives MS000007.
            Assert.Equal(bl.invDoc, "MS" + Convert.ToString(DbFixture.Scalar("Select ctrl_no From Source Where branch = 'HQ' and code = 'BMS'")).PadLeft(6, '0'));
        }

        [Fact]
        public void InsertBLWantsACurrency()
        {
            // The default currency is a static shared by all tests, so it is restored in the
            // `finally` block.
            string curr = FinancialSetting.sDefaultCurr;
            FinancialSetting.sDefaultCurr = "";
            try
            {
                clsInsertBL bl = new clsInsertBL();
                Assert.False(bl.Start(ReceivedCashTests.Invoice(150)));
                Assert.Equal("Currency is mandatory.", bl.errMsg);
            }
            finally { FinancialSetting.sDefaultCurr = curr; }
        }

        [Fact]
        public void InsertCBSavesAMiscReceiptUnderTheGivenSource()
        {
            // A misc receipt given an explicit source and number must be saved under that number
            // rather than a generated one.
            ReceiptInfo receipt = ReceivedCashTests.Receipt("M", 80);
            receipt.document.source = "RCM";
            receipt.document.docNo = "RM-T0001";
            // The GL line for account 4000 (80 MYR at rate 1) must be written to CBItmGL.
            ItmInfo gl = ReceivedCashTests.Item(1, "4000", 80);
            gl.amount.curr = "MYR";
            gl.amount.rate = 1;
            receipt.payment.glItems.Add(gl);
            clsInsertCB cb = new clsInsertCB();

            Assert.True(cb.Start(receipt), cb.errMsg);
            sqlFinance.BeginTrans();
            Assert.True(cb.UpdateAll(), cb.errMsg);
            sqlFinance.CommitTrans();

            Assert.Equal("RCM", cb.docSource);
            Assert.Equal("RM-T0001", cb.docNo);
            Assert.Equal(80m, DbFixture.Scalar("Select amount From CBItmGL Where source = 'RCM' and doc_no = 'RM-T0001' and gl_code = '4000'"));
            Assert.Equal("M", DbFixture.Scalar("Select trx_type From CBBoth Where source = 'RCM' and doc_no = 'RM-T0001'"));
        }

        [Fact]
        public void InsertCBWantsInvoicesForAnInvoiceReceipt()
        {
            clsInsertCB cb = new clsInsertCB();
            // An invoice-type receipt with no invoices attached is refused at `Start`.
            Assert.False(cb.Start(ReceivedCashTests.Receipt("I", 80)));
            Assert.Equal("Invoice is mandatory.", cb.errMsg);
        }
    }

    [Collection("db")]
    public class DocNoTests
    {
        /// <summary>
        /// Adds an auto-numbered CB source with the given prefix, date format and width, starting
        /// at `ctrl_no` 0. It then reloads the master Source table so `SqlUtil` can see the new
        /// row.
        /// </summary>
        static void AddSource(string code, string prefix, string dateFormat, int width)
        {
            DbFixture.Sql("INSERT INTO Source (branch, code, module, auto_no, prefix, date_format, max_width, ctrl_no, doc_ctrl, approve) "
                + "VALUES ('HQ', '" + code + "', 'CB', true, '" + prefix + "', '" + dateFormat + "', " + width + ", 0, false, false)");
            Assert.True(MasterOpenTb.Source("HQ"));
        }

        [Fact]
        public void NewDocNoWithDateFormatStartsASourceAutoNoRow()
        {
            // With width 10, prefix T and yyMM, the number part has 10 − 1 − 4 = 5 digits, so the
            // first number is T + yyMM + 00001.
            AddSource("TDF", "T", "yyMM", 10);
            string doc = "";
            Assert.True(SqlUtil.GetNewDocNo(ref doc, "TDF"), SqlUtil.sErrMsg);
            Assert.Equal("T" + DateTime.Today.ToString("yyMM") + "00001", doc);

            // For a dated source, the counter lives in a `sourceAutoNo` row holding the current
            // yyMM. After one increase it stands at 1, so `GetCtrlNo` returns 2.
            Assert.True(SqlUtil.IncreaseSourceCtrlNo("TDF"), SqlUtil.sErrMsg);
            DataRow[] row = MasterAdapter.ds.Tables[MasterTBName.sourceAutoNo].Select("source = 'TDF'");
            Assert.Equal(1, Convert.ToInt32(row[0]["ctrl_no"]));
            Assert.Equal(DateTime.Today.ToString("yyMM"), row[0]["format"]);
            int ctrlNo = 0;
            Assert.True(SqlUtil.GetCtrlNo("HQ", "TDF", "yyMM", ref ctrlNo));
            Assert.Equal(2, ctrlNo);
        }

        [Fact]
        public void NewDocNoPastTheWidthIsRefused()
        {
            // An 8-character prefix in a width of 8 leaves no room for digits, so the number is
            // refused with this message.
            AddSource("TWD", "ABCDEFGH", "", 8);
            string doc = "";
            Assert.False(SqlUtil.GetNewDocNo(ref doc, "TWD"));
            Assert.Equal("Document No exceed max width 8 been set.", SqlUtil.sErrMsg);
        }

        [Fact]
        public void ChkDocNoPrimarySkipsANumberInUse()
        {
            // SK in a width of 6 leaves 4 digits, giving SK0001. That number is already in CBBoth,
            // so `ChkDocNoPrimary` reports it is not free, returns SK0002 and moves the Source
            // counter to 2.
            AddSource("TSK", "SK", "", 6);
            DbFixture.Sql("INSERT INTO CBBoth (branch, source, doc_no) VALUES ('HQ', 'TSK', 'SK0001')");
            string doc = "", newDoc = "";
            bool isPrimary = true;
            Assert.True(SqlUtil.GetNewDocNo(ref doc, "TSK"));
            Assert.Equal("SK0001", doc);

            Assert.True(SqlUtil.ChkDocNoPrimary("HQ", "TSK", doc, "", "CB", ref newDoc, ref isPrimary));
            Assert.False(isPrimary);
            Assert.Equal("SK0002", newDoc);
            Assert.Equal(2, MasterAdapter.ds.Tables[MasterTBName.Source].Select("code = 'TSK'")[0]["ctrl_no"]);

            // The same case for a dated source. D + yyMM + 4 digits fills the width of 9.
            AddSource("TSD", "D", "yyMM", 9);
            string dated = "D" + DateTime.Today.ToString("yyMM") + "0001";
            DbFixture.Sql("INSERT INTO CBBoth (branch, source, doc_no) VALUES ('HQ', 'TSD', '" + dated + "')");
            Assert.True(SqlUtil.GetNewDocNo(ref doc, "TSD"));
            Assert.Equal(dated, doc);
            Assert.True(SqlUtil.ChkDocNoPrimary("HQ", "TSD", doc, "", "CB", ref newDoc, ref isPrimary));
            Assert.Equal("D" + DateTime.Today.ToString("yyMM") + "0002", newDoc);
        }
    }
}
