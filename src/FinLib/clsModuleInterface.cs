/*
 * Connects an outside caller to the finance library. OpenDatabase points three shared ceSqlMethod
 * connections at one server, each with a different database, and loads system values for a branch.
 * ReceivedCash then records a cash receipt, and any linked invoice, through those connections.
 * OpenDatabase has to succeed first, because ReceivedCash runs its transactions on
 * ceSqlMethod.sqlFinance. Both methods report trouble through the instance field errMsg and a
 * false return.
 */
using System;
using System.Data.SqlClient;
using ra.ce.common;
using ra.ce.fin.finLib;
using ra.ce.fin.blLib;

namespace ra.ce.fin.finLib
{
    public class clsModuleInterface
    {
        public String errMsg = "";

        public clsModuleInterface()
        {
        }

        /// <summary>
        /// Opens the finance, finance master and work master connections in that order with the
        /// same server and credentials. It stops at the first one that fails and copies that
        /// connection's error. It then sets the branch and runs SetSystemValue.Start, whose failure
        /// only records errMsg, so a true result can come with a non-empty errMsg.
        /// </summary>
        public Boolean OpenDatabase(String server, String user, String pwd, 
                                String finDb, String finMasterDb, 
                                String workMasterDb, String branch)
        {
            Boolean flag = false;
            try
            {
                ceSqlMethod.sqlFinance.SqlServerName = server;
                ceSqlMethod.sqlFinance.SqlDatabaseName = finDb;
                ceSqlMethod.sqlFinance.SqlUserName = user;
                ceSqlMethod.sqlFinance.SqlUserPass = pwd;
                if (!ceSqlMethod.sqlFinance.OpenSqlConnection())
                {
                    errMsg = ceSqlMethod.sqlFinance.GetErrorMsg;
                    return flag;                   
                }

                ceSqlMethod.sqlMaster.SqlServerName = server;
                ceSqlMethod.sqlMaster.SqlDatabaseName = finMasterDb;
                ceSqlMethod.sqlMaster.SqlUserName = user;
                ceSqlMethod.sqlMaster.SqlUserPass = pwd;
                if (!ceSqlMethod.sqlMaster.OpenSqlConnection())
                {
                    errMsg = ceSqlMethod.sqlMaster.GetErrorMsg;
                    return flag;
                }

                ceSqlMethod.sqlWorkRef.SqlServerName = server;
                ceSqlMethod.sqlWorkRef.SqlDatabaseName = workMasterDb;
                ceSqlMethod.sqlWorkRef.SqlUserName = user;
                ceSqlMethod.sqlWorkRef.SqlUserPass = pwd;
                if (!ceSqlMethod.sqlWorkRef.OpenSqlConnection())
                {
                    errMsg = ceSqlMethod.sqlWorkRef.GetErrorMsg;
                    return flag;
                }

                Profile.pBranch = branch;
                if (!SetSystemValue.Start()) errMsg = SetSystemValue.errMsg;

                flag = true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Source + "\n" + ex.Message;
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// When the receipt has invoices, only the first one is inserted, saved in its own
        /// committed transaction and then posted, and invSource and invDoc return its source and
        /// number. If posting fails, the receipt becomes type "O", its remark notes the invoice
        /// number, and the invoice is removed, so the cash document is saved without that link.
        /// Because the invoice is committed first, a later failure leaves it saved.
        /// </summary>
        public Boolean ReceivedCash(ref ReceiptInfo receipt, 
                                ref String invSource, ref String invDoc)
        {
            Boolean flag = false; Boolean bPosted = false;
            String remark = "";

            try
            {
                clsInsertBL clsInsertBL = new clsInsertBL();

                BLPosting blPosting = new BLPosting();

                if (receipt.payment.invoices.Count > 0)
                {
                    if (!clsInsertBL.Start(receipt.payment.invoices.GetItm(0)))
                    {
                        errMsg = clsInsertBL.errMsg;
                        return flag;
                    }
                    receipt.payment.invoices.GetItm(0).
                            document.source = clsInsertBL.invSource;
                    receipt.payment.invoices.GetItm(0).
                        document.docNo = clsInsertBL.invDoc;
                    invSource = clsInsertBL.invSource;
                    invDoc = clsInsertBL.invDoc;
                    remark = receipt.payment.invoices.GetItm(0).document.remark;

                    ceSqlMethod.sqlFinance.BeginTrans();
                    // On failure this rolls back and returns false without setting errMsg itself.
                    if (!clsInsertBL.UpdateAll())
                    {
                        ceSqlMethod.sqlFinance.RollbackTrans();
                        return flag;
                    }
                    ceSqlMethod.sqlFinance.CommitTrans();

                    if (!blPosting.Start(receipt.document.branch,
                                        clsInsertBL.invSource,
                                        clsInsertBL.invDoc, false))
                    {
                        receipt.document.remark = remark + 
                                "\nPay For Invoice: " + clsInsertBL.invDoc;
                        receipt.payment.trxType = "O";
                        receipt.payment.invoices.RemoveAt(0);
                    }
                    else bPosted = true;

                }

                clsInsertCB clsInsertCB = new clsInsertCB();
                if (!clsInsertCB.Start(receipt))
                {
                    errMsg = clsInsertCB.errMsg;
                    return flag;
                }
                receipt.document.source = clsInsertCB.docSource;
                receipt.document.docNo = clsInsertCB.docNo;

                // The posting-table update, run only when posting succeeded, and the cash document
                // update share one transaction, so either both commit or both roll back.
                ceSqlMethod.sqlFinance.BeginTrans();
                if (bPosted)
                {
                    if (!blPosting.UpdatePostingTb())
                    {
                        ceSqlMethod.sqlFinance.RollbackTrans();
                        return flag;
                    }
                }

                if (!clsInsertCB.UpdateAll())
                {
                    ceSqlMethod.sqlFinance.RollbackTrans();
                    return flag;
                }

                ceSqlMethod.sqlFinance.CommitTrans();

                flag = true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Source + "\n" + ex.Message;
                flag = false;
            }

            return flag;
        }
    }
}
