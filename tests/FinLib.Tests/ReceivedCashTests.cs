/*
 * Provides builders for items, documents, invoices and receipts that the other test classes reuse.
 * The tests run `ReceivedCash` end to end and check `BLPosting`'s refusals. The fixture is shared,
 * so the customer balance is compared before and after the call rather than against a fixed value.
 */
using System;
using ra.ce.fin.blLib;
using ra.ce.fin.finLib;
using Xunit;

namespace FinLib.Tests
{
    [Collection("db")]
    public class ReceivedCashTests
    {
        public static ItmInfo Item(int lineNo, string code, double amt)
        {
            ItmInfo itm = new ItmInfo { lineNo = lineNo, code = code };
            itm.amount.amt = amt;
            return itm;
        }

        /// <summary>
        /// Returns the same `DocInfo` it was given, so the caller can keep setting fields on it, as
        /// `Receipt` does with `docType`.
        /// </summary>
        public static DocInfo Doc(DocInfo doc, string module)
        {
            doc.branch = "HQ";
            doc.docDate = doc.trxDate = DateTime.Today.ToString("yyyy-MM-dd");
            doc.frModule = module;
            doc.createdBy = "tester";
            return doc;
        }

        /// <summary>A misc invoice of FRT 100 and HDL 50 (taxed) for C001, of the given amount.</summary>
        public static InvInfo Invoice(double amount)
        {
            InvInfo inv = new InvInfo { invType = "MS" };
            Doc(inv.document, "BL");
            inv.customer.custCode = "C001";
            inv.amount.amt = amount;
            inv.paidAmt.amt = amount;
            inv.items.Add(Item(1, "FRT", 100));
            inv.items.Add(Item(2, "HDL", 50));
            return inv;
        }

        public static ReceiptInfo Receipt(string trxType, double amount)
        {
            ReceiptInfo receipt = new ReceiptInfo();
            Doc(receipt.document, "CB").docType = "R";
            receipt.customer.custCode = "C001";
            receipt.payment.trxType = trxType;
            receipt.payment.payType = "C";
            receipt.payment.comBank.bankCode = "MBB";
            receipt.payment.amount.amt = amount;
            return receipt;
        }

        [Fact]
        public void ReceivedCashSavesPostsAndPaysANewInvoice()
        {
            // Reads the balance first because earlier tests may already have changed it.
            double totalOut = Convert.ToDouble(DbFixture.Scalar("Select total_out From CustAcct Where branch = 'HQ' and code = 'C001'"));
            ReceiptInfo receipt = Receipt("I", 150);
            receipt.payment.invoices.Add(Invoice(150));
            string invSource = "", invDoc = "";

            Assert.True(new clsModuleInterface().ReceivedCash(ref receipt, ref invSource, ref invDoc));

            Assert.Equal("BMS", invSource);
            Assert.StartsWith("MS", invDoc);
            string inv = " Where branch = 'HQ' and source = 'BMS' and doc_no = '" + invDoc + "'";
            Assert.Equal(1, Convert.ToInt32(DbFixture.Scalar("Select bil_posted From InvArBoth" + inv)));
            Assert.Equal(1, Convert.ToInt32(DbFixture.Scalar("Select completed From InvHdr" + inv)));
            Assert.Equal(3, DbFixture.Query("Select * From InvItm" + inv).Rows.Count);

            Assert.Equal("RCI", receipt.document.source);
            string rc = " Where branch = 'HQ' and source = 'RCI' and doc_no = '" + receipt.document.docNo + "'";
            Assert.Equal("I", DbFixture.Scalar("Select trx_type From CBBoth" + rc));
            Assert.Equal("5140-1234", DbFixture.Scalar("Select acct_no From CBHdr" + rc));
            Assert.Equal(invDoc, DbFixture.Scalar("Select inv_doc From CBItm" + rc));
            Assert.Equal(totalOut + 150, Convert.ToDouble(DbFixture.Scalar("Select total_out From CustAcct Where branch = 'HQ' and code = 'C001'")));
        }

        [Fact]
        public void ReceivedCashLeavesAnIncompleteInvoiceUnpostedAndSavesAnOpenReceipt()
        {
            // A receipt of 200 against items totalling 150 leaves the invoice unposted. The
            // receipt is saved under RCO as type O, and its remark names the invoice.
            ReceiptInfo receipt = Receipt("I", 200);
            receipt.payment.invoices.Add(Invoice(200));
            string invSource = "", invDoc = "";

            Assert.True(new clsModuleInterface().ReceivedCash(ref receipt, ref invSource, ref invDoc));

            Assert.Equal(0, Convert.ToInt32(DbFixture.Scalar("Select bil_posted From InvArBoth Where source = 'BMS' and doc_no = '" + invDoc + "'")));
            Assert.Equal("RCO", receipt.document.source);
            string rc = " Where branch = 'HQ' and source = 'RCO' and doc_no = '" + receipt.document.docNo + "'";
            Assert.Equal("O", DbFixture.Scalar("Select trx_type From CBBoth" + rc));
            Assert.EndsWith("Pay For Invoice: " + invDoc, (string)DbFixture.Scalar("Select remark From CBHdr" + rc));
        }

        [Fact]
        public void BLPostingRefusesAMissingAPostedAndAClosedPeriodBill()
        {
            // Three bills that must each be refused. NONE does not exist, POSTED1 is already
            // posted, and CLOSED1 is dated in a period whose BL module is closed.
            DbFixture.Sql("INSERT INTO InvArBoth (branch, source, doc_no, doc_date, bil_posted) VALUES ('HQ', 'BMS', 'POSTED1', current_date, 1), ('HQ', 'BMS', 'CLOSED1', '2019-03-01', 0)");
            DbFixture.Sql("INSERT INTO InvHdr (branch, source, doc_no, completed) VALUES ('HQ', 'BMS', 'CLOSED1', 1)");
            DbFixture.Sql("INSERT INTO Period (branch, std_date, end_date, closed_BL) VALUES ('HQ', '2019-01-01', '2019-12-31', 1)");
            BLPosting posting = new BLPosting();

            Assert.False(posting.Start("HQ", "BMS", "NONE", false));
            Assert.Equal("Bill NONE does not exist.", posting.errMsg);
            Assert.False(posting.Start("HQ", "BMS", "POSTED1", false));
            Assert.Equal("Bill POSTED1 has been posted.", posting.errMsg);
            Assert.False(posting.Start("HQ", "BMS", "CLOSED1", false));
            Assert.StartsWith("This transaction period has been closed.", posting.errMsg);
            // `UpdatePostingTb` still returns true after the refused `Start` calls.
            Assert.True(posting.UpdatePostingTb());
        }
    }
}
