/*
 * Reads the connection settings and user from the application settings, then opens the databases.
 * If that fails it prints `module.errMsg` and stops. It builds a misc invoice and a cash receipt
 * that carries the invoice and pays it in full, then calls `ReceivedCash`. That call saves both
 * documents and fills in the invoice's source and number and the receipt's `document`. It prints
 * those numbers with the amount in words, then opens the document lookup and the customer detail
 * dialog for the saved receipt.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using ra.ce.common;
using ra.ce.fin.finLib;

namespace ra.ce.fin.finLib.Example
{
    /// <summary>Uses FinLib as the product does: opens the databases, receives cash for a new invoice, opens the two dialogs.</summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            NameValueCollection config = ConfigurationManager.AppSettings;
            // This must be set before `SetDocument` runs, because `SetDocument` copies
            // `Profile.pUserName` into each document's `createdBy`.
            Profile.pUserName = config["User"];
            clsModuleInterface module = new clsModuleInterface();
            if (!module.OpenDatabase(config["Server"], config["User"], config["Password"], config["FinanceDb"],
                                     config["FinanceMasterDb"], config["WorkMasterDb"], config["Branch"]))
            {
                Console.WriteLine("OpenDatabase: " + module.errMsg);
                return;
            }

            InvInfo invoice = new InvInfo { invType = "MS" };
            SetDocument(invoice.document, config["Branch"], "BL");
            invoice.customer.custCode = "C001";
            // The invoice total and the paid amount are both 1250.50, the sum of the two item
            // lines (1000 + 250.50), so the invoice is fully paid.
            invoice.amount.amt = invoice.paidAmt.amt = 1250.50;
            invoice.items.Add(new ItmInfo { lineNo = 1, code = "FRT", amount = { amt = 1000 } });
            invoice.items.Add(new ItmInfo { lineNo = 2, code = "HDL", amount = { amt = 250.50 } });

            ReceiptInfo receipt = new ReceiptInfo();
            SetDocument(receipt.document, config["Branch"], "CB");
            receipt.document.docType = "R";
            receipt.customer.custCode = "C001";
            receipt.payment.trxType = "I";
            receipt.payment.payType = "C";
            receipt.payment.comBank.bankCode = "MBB";
            // The receipt amount is copied from the invoice's paid amount so the payment covers
            // the invoice exactly.
            receipt.payment.amount.amt = invoice.paidAmt.amt;
            receipt.payment.invoices.Add(invoice);

            // These are filled through `ref`: `invSource` and `invDoc` by `ReceivedCash`, and
            // `words` by `CovNumToWord`.
            string invSource = "", invDoc = "", words = "";
            if (!module.ReceivedCash(ref receipt, ref invSource, ref invDoc))
            {
                Console.WriteLine("ReceivedCash: " + module.errMsg);
                return;
            }
            // The currency comes from `FinancialSetting.sDefaultCurr`, which `OpenDatabase` has
            // already loaded for the branch.
            FinUtil.CovNumToWord(receipt.payment.amount.amt, ref words, FinancialSetting.sDefaultCurr);
            Console.WriteLine("Invoice: " + invSource + " " + invDoc);
            Console.WriteLine("Receipt: " + receipt.document.source + " " + receipt.document.docNo);
            Console.WriteLine("Amount:  " + words);

            // The dialog is modal. After it closes, `bSelected` tells whether a row was picked and
            // `sSelected` holds that row's values.
            frmULookupDoc lookup = new frmULookupDoc("BL");
            lookup.ShowDialog();
            Console.WriteLine(lookup.bSelected ? "Picked:  " + string.Join(" | ", lookup.sSelected) : "Picked:  nothing");
            // The branch, source and number passed here are the ones `ReceivedCash` wrote back
            // into the receipt.
            new frmCustDt(receipt.document.branch, receipt.document.source, receipt.document.docNo, receipt.customer.custCode, "CB").ShowDialog();
        }

        /// <summary>
        /// Fills the fields shared by both documents. Both dates are today's, written as yyyy-MM-dd
        /// text.
        /// </summary>
        static void SetDocument(DocInfo document, string branch, string module)
        {
            document.branch = branch;
            document.docDate = document.trxDate = DateTime.Today.ToString("yyyy-MM-dd");
            document.frModule = module;
            document.createdBy = Profile.pUserName;
        }
    }
}
