/*
 * Builds one invoice, described by an InvInfo object graph, into new rows of five tables held in a
 * DataSet, and later writes them to the database. clsInsertBL.Start runs a fixed chain of stages:
 * it calls the MasterOpenTb helpers, fills defaults into the caller's object, validates fields and
 * codes, and settles the document number. It then opens empty InvArBoth, InvHdr, InvItm, InvJob
 * and InvJobCont tables and adds the rows. Each stage returns false with errMsg set, and the first
 * false stops the chain. After a true result the caller invokes UpdateAll, which passes
 * sqlFinance.GetTransaction to every adapter and updates each table, and then FreeTrans on the
 * same adapters.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;

using ra.ce.common;
using ra.ce.fin.arLib;
using ra.ce.fin.blLib;
using ra.ce.common.ceSqlMethod;
using ra.ce.fin.finMasterLib;

namespace ra.ce.fin.finLib
{
    /// <summary>
    /// Keeps state for one run. ds collects the rows and doc is the invoice being inserted.
    /// bCompleted, bMultiCurr and dTotalTax are set during the checks and the item save, then read
    /// when the header row is filled. Start does not reset them; they get their starting values
    /// only when the instance is created.
    /// </summary>
    public class clsInsertBL
    {
        /// <summary>
        /// Filled only after Start succeeds. They hold the final source and document number, which
        /// can differ from what the caller passed because GetNewSourceDoc or ChkPrimary may assign
        /// or replace them.
        /// </summary>
        public string invSource = "";
        public string invDoc = "";

        DataSet ds   = new DataSet();
        InvInfo doc = new InvInfo();
        /// <summary>
        /// Starts true. ChkMandatory clears it when the term code, the items or the total fall
        /// short. SaveInvHdr then writes it to the completed column, so these gaps do not fail the
        /// insert.
        /// </summary>
        bool bCompleted = true;
        /// <summary>
        /// Set by ChkMustMandatory when the currency of any item with a code differs from the
        /// header currency, and written to InvHdr.multi_curr. Nothing here sets it back to false.
        /// </summary>
        bool bMultiCurr = false;
        /// <summary>
        /// SaveInvItm adds each item's tax here after converting it to the header currency. The
        /// total becomes the extra tax line and InvHdr.tax, which is why SaveInvItm must run before
        /// SaveInvHdr.
        /// </summary>
        double dTotalTax = 0;

        /// <summary>
        /// Holds the message of the first failing stage. A caught exception gives its Source and
        /// Message joined by a newline.
        /// </summary>
        public string errMsg = "";

        #region overall
        public clsInsertBL()
        {
        }

        /// <summary>
        /// Returns true only when every stage succeeds. The first stage that returns false stops
        /// the chain and leaves errMsg as that stage set it. Rows are only added to ds here;
        /// nothing reaches the database until UpdateAll.
        /// </summary>
        public bool Start(InvInfo invInfo)
        {
            bool bRes = false;

            #region try
            try
            {
                // InvInfo is a class, so doc refers to the caller's object and is not a copy.
                // Defaults filled in and a replaced docNo are therefore visible to the caller as
                // well.
                doc = invInfo;

                if (!OpenMasterTb()) return bRes;
                // Defaults run before ChkMustMandatory. The empty-source and empty-currency checks
                // there only trip when defaulting itself left the value empty.
                if (!SetDefaultCode()) return bRes;
                if (!ChkMustMandatory()) return bRes;
                if (!ChkMandatory()) return bRes;
                if (!ChkValidCode()) return bRes;
                // ChkPrimary may change docNo. It must come before OpenBLTb and InsertBL, which
                // stamp docNo into every row.
                if (!ChkPrimary()) return bRes;
                if (!OpenBLTb()) return bRes;
                if (!InsertBL()) return bRes;

                // Read back after the chain because the stages may have assigned or replaced
                // source and docNo.
                invSource = doc.document.source;
                invDoc = doc.document.docNo;
                bRes = true;

            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }
        #endregion

        #region 1. general define
        /// <summary>
        /// Calls six MasterOpenTb helpers in a fixed order, four of them with the invoice branch.
        /// The first false copies MasterOpenTb.errMsg and stops. Start runs this ahead of the
        /// checks that use MasterValidCode, MasterGetOthers and MasterGetDescr with the same
        /// branch.
        /// </summary>
        bool OpenMasterTb()
        {
            bool bRes = false;

            #region try
            try
            {
                if (!MasterOpenTb.Customer(doc.document.branch))
                {
                    errMsg = MasterOpenTb.errMsg; return bRes;
                }

                if (!MasterOpenTb.SaleCode(doc.document.branch))
                {
                    errMsg = MasterOpenTb.errMsg; return bRes;
                }

                if (!MasterOpenTb.Currency())
                {
                    errMsg = MasterOpenTb.errMsg; return bRes;
                }

                if (!MasterOpenTb.Source(doc.document.branch))
                {
                    errMsg = MasterOpenTb.errMsg; return bRes;
                }

                if (!MasterOpenTb.CreditTerms())
                {
                    errMsg = MasterOpenTb.errMsg; return bRes;
                }

                if (!MasterOpenTb.SourceAutoNo(doc.document.branch))
                {
                    errMsg = MasterOpenTb.errMsg; return bRes;
                }

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }
        #endregion

        #region 2. check
        /// <summary>
        /// Hard checks that reject the invoice. Header source, docNo and currency must be
        /// non-empty. Every item with a non-empty code needs a nonzero amount and a currency. Items
        /// with an empty code are skipped entirely, so they neither fail here nor set bMultiCurr.
        /// </summary>
        bool ChkMustMandatory()
        {
            bool bRes = false;

            #region try
            try
            {
                if (doc.document.source == "")
                {
                    errMsg = "Source is mandatory."; return bRes;
                }
                if (doc.document.docNo == "")
                {
                    errMsg = "Document No is mandatory."; return bRes;
                }
                if (doc.amount.curr == "")
                {
                    errMsg = "Currency is mandatory."; return bRes;
                }

                foreach (ItmInfo itm in doc.items)
                {
                    if (itm.code == "") continue;

                    // Only exactly zero is rejected; negative amounts pass.
                    if (itm.amount.amt == 0)
                    {
                        errMsg = "Item amount is cannot be 0.";
                        return bRes;
                    }
                    if (itm.amount.curr == "")
                    {
                        errMsg = "Item currency is mandatory."; return bRes;
                    }

                    // Example: header currency A with one coded item in currency B sets bMultiCurr
                    // to true.
                    if (doc.amount.curr != itm.amount.curr) bMultiCurr = true;
                }

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Fills gaps in the caller's objects. A missing source calls GetNewSourceDoc. A missing
        /// header, item or container currency becomes FinancialSetting.sDefaultCurr with rate 1. An
        /// empty container subJob becomes "00", and an empty term code is looked up for the
        /// customer. A rate becomes 1 only where the currency was empty; an explicit currency keeps
        /// whatever rate the caller gave.
        /// </summary>
        bool SetDefaultCode()
        {
            bool bRes = false;

            #region try
            try
            {
                if (doc.document.source == "")
                {
                    // docNo is generated only together with a new source. A caller-given source
                    // with an empty docNo is left for ChkMustMandatory to reject.
                    if (!GetNewSourceDoc()) return bRes;
                }
                if (doc.amount.curr == "")
                {
                    doc.amount.curr = FinancialSetting.sDefaultCurr;
                    doc.amount.rate = 1;
                }
                foreach (ItmInfo itm in doc.items)
                {
                    if (itm.amount.curr == "")
                    {
                        itm.amount.curr = FinancialSetting.sDefaultCurr;
                        itm.amount.rate = 1;
                    }

                    foreach (ContainerInfo ct in itm.containers)
                    {
                        if (ct.chgr.curr == "")
                        {
                            ct.chgr.curr = FinancialSetting.sDefaultCurr;
                            ct.chgr.rate = 1;
                        }
                        if (ct.subJob == "") ct.subJob = "00";
                    }
                }

                // If this lookup also returns empty, ChkMandatory marks the invoice incomplete and
                // ChkValidCode skips the term check.
                if (doc.customer.termCode == "")
                    doc.customer.termCode = MasterGetOthers.CustomerCreditTerm(
                        doc.document.branch, doc.customer.custCode);

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Picks the source from DefaultBL by invType, then has SqlUtil.GetNewDocNo fill docNo by
        /// reference for that source. For an invType other than IM, EX or MS, including the InvInfo
        /// default, the source keeps its earlier value when GetNewDocNo is called.
        /// </summary>
        bool GetNewSourceDoc()
        {
            bool bRes = false;

            #region try
            try
            {
                if (doc.invType == "IM")
                    doc.document.source = DefaultBL.ImpSource;
                else if (doc.invType == "EX")
                    doc.document.source = DefaultBL.ExpSource;
                else if (doc.invType == "MS")
                    doc.document.source = DefaultBL.MsSource;

                if (!SqlUtil.GetNewDocNo(ref doc.document.docNo,
                    doc.document.source))
                {
                    errMsg = SqlUtil.sErrMsg; return bRes;
                }

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Soft checks: bad data never makes this return false, it only clears bCompleted. The
        /// invoice counts as incomplete when it has no term code or no items. It also counts as
        /// incomplete when the item amounts, converted to the header currency, differ from the
        /// header amount at two decimals.
        /// </summary>
        bool ChkMandatory()
        {
            bool bRes = false;
            double tempAmt = 0;

            #region try
            try
            {
                if (doc.customer.termCode == "") bCompleted = false;

                if (doc.items.Count == 0) bCompleted = false;

                // Every item counts here, including those with an empty code. Items in the header
                // currency add as is; the others convert as amt times item rate divided by header
                // rate. Example: header A at rate 1 with amount 100, item A of 60 and item B of 10
                // at rate 4 give 60 + 40 = 100, so bCompleted stays true.
                foreach (ItmInfo itm in doc.items)
                    tempAmt += (itm.amount.curr == doc.amount.curr ? itm.amount.amt : itm.amount.amt * itm.amount.rate / doc.amount.rate);

                // Both sides are rounded to two decimals first, so a sum of 99.999 matches a
                // header amount of 100.00.
                if (Math.Round(tempAmt, 2) != Math.Round(doc.amount.amt, 2))
                    bCompleted = false;

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Validates codes through MasterValidCode for the branch. Source (with "BL"), customer and
        /// term code are checked only when non-empty. Sale code and currency are checked for every
        /// item, including items with an empty code that ChkMustMandatory skipped. The first
        /// rejection copies MasterValidCode.errMsg and stops.
        /// </summary>
        bool ChkValidCode()
        {
            bool bRes = false;

            #region try
            try
            {
                if (doc.document.source != "")
                {
                    if (!MasterValidCode.Source(doc.document.branch, doc.document.source,"BL"))
                    {
                        errMsg = MasterValidCode.errMsg; return bRes;
                    }
                }

                if (doc.customer.custCode != "")
                {
                    if (!MasterValidCode.Customer(doc.document.branch, doc.customer.custCode))
                    {
                        errMsg = MasterValidCode.errMsg; return bRes;
                    }
                }

                if (doc.customer.termCode != "")
                {
                    if (!MasterValidCode.CreditTerms(doc.customer.termCode))
                    {
                        errMsg = MasterValidCode.errMsg; return bRes;
                    }
                }

                foreach (ItmInfo itm in doc.items)
                {
                    if (!MasterValidCode.SaleCode(doc.document.branch,
                                itm.code))
                    {
                        errMsg = MasterValidCode.errMsg; return bRes;
                    }

                    if (!MasterValidCode.Currency(doc.document.branch,
                                     itm.amount.curr))
                    {
                        errMsg = MasterValidCode.errMsg; return bRes;
                    }
                }

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Asks SqlUtil.ChkDocNoPrimary about this branch, source and docNo, receiving sNDoc and
        /// bPass by reference. When bPass is false, a non-empty sNDoc replaces docNo. An empty
        /// sNDoc fails the insert with "Document No Exist.".
        /// </summary>
        bool ChkPrimary()
        {
            bool bRes = false;
            string sNDoc = "";
            bool bPass = false;

            #region try
            try
            {
                if (!SqlUtil.ChkDocNoPrimary(doc.document.branch, doc.document.source,
                     doc.document.docNo, "", "BL", ref sNDoc, ref bPass))
                {
                    errMsg = SqlUtil.sErrMsg; return bRes;
                }

                if (!bPass)
                {
                    if (sNDoc == "")
                    {
                        errMsg = "Document No Exist.";
                        return bRes;
                    }

                    doc.document.docNo = sNDoc;
                }

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }
        #endregion

        #region 3. Open Transaction
        /// <summary>
        /// Registers the five target tables in ds, calling each table's adapter setup right before
        /// its OpenTable. Each SELECT ends in where 1 = 0, which matches no row, so each table gets
        /// the listed columns and no data. The Save methods then add new rows only, and UpdateAll
        /// later passes those tables to UpdateTable.
        /// </summary>
        bool OpenBLTb()
        {
            bool bRes = false;
            string sSql = "";

            #region try
            try
            {
                // These column lists must cover every column the Save methods assign. Setting a
                // DataRow column that the table lacks throws, and the catch of that Save method
                // turns it into errMsg.
                sSql = "Select " +
                    " branch, doc_no, batch_no, trx_type, inv_type, doc_type, cust_code, trx_date," +
                    " doc_date, curr, rate, amount, note_amt, paid_amt, ref_no, approved, " +
                    " printed, full_paid_on, paid, statistic, is_draft, inv_is_draft, is_dispute," +
                    " fr_module, bil_posted, ar_posted, cancel, status, preprint_no, is_cms, " +
                    " source " +
                    " from InvArBoth where 1 = 0";

                ARAdapter.SetInvArBothAdapter();
                if (!sqlFinance.OpenTable("InvArBoth", sSql,
                    ref ds, ref ARAdapter.adInvArBoth))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                sSql = "Select branch, source, doc_no, batch_no, inv_type, doc_type, bill_type," +
                       " cust_code, salesman_code, trx_date, doc_date, term_code, job_related, multi_curr, " +
                       " curr, rate, amount, tax, ref_no, ref_date, remark, extra_descr, approved, " +
                       " approved_date, approved_by, cancel, created_by, completed" +
                       " from InvHdr where 1 = 0";

                BLAdapter.SetInvHdrAdapter();
                if (!sqlFinance.OpenTable("InvHdr", sSql,
                    ref ds, ref BLAdapter.adInvHdr))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                sSql = "Select branch, source, doc_no, line_no, batch_no, inv_type, sales_code, sales_descr," +
                    " remark, curr, rate, tax_amt, amount, qty" +
                    " from InvItm where 1 = 0";

                BLAdapter.SetInvItmAdapter();
                if (!sqlFinance.OpenTable("InvItm", sSql,
                    ref ds, ref BLAdapter.adInvItm))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                sSql = "Select branch, source, doc_no, job_no, sub_job" +
                       " from InvJob where 1 = 0";

                BLAdapter.SetInvJobAdapter();
                if (!sqlFinance.OpenTable("InvJob", sSql,
                    ref ds, ref BLAdapter.adInvJob))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                sSql = "Select " +
                    " branch, source, doc_no, job_no, sub_job, line_no, sales_code, cont_no, descr," +
                    " cont_size, curr, rate, amount, in_mode, out_mode, date_in, date_out, " +
                    " free_days, in_date, in_from, out_to, port, out_date" +
                    " from InvJobCont where 1 = 0";

                
                BLAdapter.SetInvJobContAd();
                if (!sqlFinance.OpenTable("InvJobCont", sSql,
                    ref ds, ref BLAdapter.adInvJobCont))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }
        #endregion

        #region 4. insert
        /// <summary>
        /// Fills the DataSet in this order. SaveInvItm must come before SaveInvHdr because it
        /// accumulates the dTotalTax that the header's tax column reads. Rows added before a later
        /// failure stay in ds.
        /// </summary>
        bool InsertBL()
        {
            bool bRes = false;

            #region try
            try
            {
                if (!SaveInvItm()) return bRes;
                if(!SaveInvJob()) return bRes;
                if (!SaveInvHdr()) return bRes;
                if (!SaveInvArBoth()) return bRes;

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Adds one InvJob row per entry in doc.jobs, keyed by the invoice branch, source and
        /// docNo. Container rows are built from each item's containers in SaveInvItm, not here.
        /// </summary>
        bool SaveInvJob()
        {
            bool bRes = false;
            DataRow dr = null;

            #region try
            try
            {
                foreach (JobInfo jb in doc.jobs)
                {
                    dr = ds.Tables["InvJob"].NewRow();
                    dr["branch"] = doc.document.branch;
                    dr["source"] = doc.document.source;
                    dr["doc_no"] = doc.document.docNo;
                    dr["job_no"] = jb.jobNo;
                    dr["sub_job"] = jb.subJob;
                    ds.Tables["InvJob"].Rows.Add(dr);
                }

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                // This message is prefixed with the method name, unlike the messages of the other
                // stages.
                errMsg = "SaveInvJob\n" + err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Adds an InvItm row for every item, with the tax from SqlUtil.CalcTax. For each of the
        /// item's containers it also adds an InvJobCont row sharing the item's line number and
        /// sales code. It tracks the highest lineNo so an extra tax line can follow all items.
        /// </summary>
        bool SaveInvItm()
        {
            bool bRes = false;
            DataRow dr = null;
            DataRow drCont = null;
            double dTax = 0;
            int iMaxLn = 0;

            #region try
            try
            {
                foreach (ItmInfo itm in doc.items)
                {
                    // lineNo comes from the caller and is stored unchanged; only its maximum
                    // matters, for the tax line.
                    if (iMaxLn < itm.lineNo) iMaxLn = itm.lineNo;
                    dTax = 0;

                    dr = ds.Tables["InvItm"].NewRow();
                    dr["branch"]     = doc.document.branch;
                    dr["source"]     = doc.document.source;
                    dr["doc_no"]     = doc.document.docNo;
                    dr["line_no"]    = itm.lineNo;
                    dr["batch_no"]   = doc.document.batchNo;
                    dr["inv_type"]   = doc.invType;
                    dr["sales_code"] = itm.code;

                    // An item with a code but no description gets the description looked up from
                    // its sale code. The container rows below make the same choice.
                    if (itm.code != "" && itm.descr == "")
                        dr["sales_descr"] = MasterGetDescr.SaleCode(doc.document.branch, itm.code);
                    else
                        dr["sales_descr"] = itm.descr;

                    dr["curr"] = itm.amount.curr;
                    dr["rate"] = itm.amount.rate;
                    dr["amount"] = itm.amount.amt;

                    // dTax is filled by reference and is in the item's own currency.
                    if (!SqlUtil.CalcTax(doc.document.branch,itm.code, itm.amount.amt, ref dTax))
                    {
                        errMsg = SqlUtil.sErrMsg; return bRes;
                    }

                    // Converted the same way as the total in ChkMandatory. Example: tax 2 on an
                    // item in B at rate 4 with header rate 1 adds 8; in the header currency it
                    // adds 2.
                    dTotalTax = dTotalTax + (itm.amount.curr == doc.amount.curr ? dTax : dTax * itm.amount.rate / doc.amount.rate);
                    dr["tax_amt"] = dTax;

                    // A quantity of 0 is stored as 1.
                    dr["qty"] = (itm.quantity.qty == 0 ? 1 : itm.quantity.qty);

                    dr["remark"] = itm.remark;

                    ds.Tables["InvItm"].Rows.Add(dr);

                    // Container rows take job and subJob from the container itself; SetDefaultCode
                    // already turned an empty subJob into "00".
                    foreach (ContainerInfo ct in itm.containers)
                    {
                        drCont = ds.Tables["InvJobCont"].NewRow();
                        drCont["branch"] = doc.document.branch;
                        drCont["source"] = doc.document.source;
                        drCont["doc_no"] = doc.document.docNo;
                        drCont["job_no"] = ct.jobNo;
                        drCont["sub_job"] = ct.subJob;
                        drCont["line_no"] = itm.lineNo;
                        drCont["sales_code"] = itm.code;

                        if (itm.code != "" && itm.descr == "")
                            drCont["descr"] = MasterGetDescr.SaleCode(doc.document.branch, itm.code);
                        else
                            drCont["descr"] = itm.descr;

                        drCont["cont_no"] = ct.contNo;
                        drCont["cont_size"] = ct.contSize;
                        drCont["curr"] = ct.chgr.curr;
                        drCont["rate"] = ct.chgr.rate;
                        drCont["amount"] = ct.chgr.amt;

                        ds.Tables["InvJobCont"].Rows.Add(drCont);                       
                    }
                }

                // When any tax accrued, one extra line carries the whole tax in the header
                // currency under the service tax sales code, with tax_amt 0. Without a configured
                // code the save fails instead.
                if (dTotalTax != 0)
                {
                    if (DefaultBL.SvrTax == "")
                    {
                        errMsg = "Please set the service tax code in account first.";
                        return bRes;
                    }

                    dr = ds.Tables["InvItm"].NewRow();
                    dr["branch"]     = doc.document.branch;
                    dr["source"]     = doc.document.source;
                    dr["doc_no"]     = doc.document.docNo;
                    dr["line_no"]    = iMaxLn + 1;
                    dr["batch_no"]   = doc.document.batchNo;
                    dr["inv_type"]   = doc.invType;
                    dr["sales_code"] = DefaultBL.SvrTax;
                    dr["sales_descr"] = MasterGetDescr.SaleCode(doc.document.branch, 
                        DefaultBL.SvrTax);
                    dr["curr"] = doc.amount.curr;
                    dr["rate"] = doc.amount.rate;
                    dr["amount"] = dTotalTax;
                    dr["tax_amt"] = 0;
                    dr["qty"] = 1;
                    dr["remark"] = "";

                    ds.Tables["InvItm"].Rows.Add(dr);                    
                }
                
                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Adds the single InvHdr row. It combines the caller's data with the flags worked out
        /// earlier: bMultiCurr, dTotalTax and bCompleted.
        /// </summary>
        bool SaveInvHdr()
        {
            bool bRes = false;
            DataRow dr = null;

            #region try
            try
            {
                dr = ds.Tables["InvHdr"].NewRow();

                dr["branch"] = doc.document.branch;
                dr["source"] = doc.document.source;
                dr["doc_no"] = doc.document.docNo;

                // A source that needs no approval is stamped approved now, by the creator.
                // Otherwise approved is 0, approved_by is empty and approved_date is DBNull.
                if (!SqlUtil.SourceNeedApproved(doc.document.source))
                {
                    dr["approved"] = 1;
                    dr["approved_date"] = DateTime.Now;
                    dr["approved_by"] = doc.document.createdBy;
                }
                else
                {
                    dr["approved"] = 0;
                    dr["approved_by"] = "";
                    dr["approved_date"] = System.DBNull.Value;
                }

                dr["cancel"] = 0;
                dr["created_by"] = doc.document.createdBy;

                dr["batch_no"] = doc.document.batchNo;
                dr["inv_type"] = doc.invType;
                dr["doc_type"] = doc.document.docType;
                dr["bill_type"] = "";
                dr["cust_code"] = doc.customer.custCode;
                dr["salesman_code"] = "";
                dr["trx_date"] = ConvertUtil.ConvertObjToDateTime(doc.document.trxDate);
                dr["doc_date"] = ConvertUtil.ConvertObjToDateTime(doc.document.docDate);
                dr["term_code"] = doc.customer.termCode;

                // job_related follows whether doc.jobs has entries, not DocInfo.jobRelated.
                if (doc.jobs.Count > 0)
                    dr["job_related"] = 1;
                else
                    dr["job_related"] = 0;

                dr["multi_curr"] = bMultiCurr;
                dr["curr"] = doc.amount.curr;
                dr["rate"] = doc.amount.rate;
                dr["amount"] = doc.amount.amt;
                dr["tax"] = dTotalTax;
                dr["ref_no"] = doc.reference.refNo;

                // An empty refDate leaves ref_date unassigned, so it keeps the column's default.
                // SaveInvArBoth treats fullPaidOn the same way.
                if(doc.reference.refDate != "")
                    dr["ref_date"] = ConvertUtil.ConvertObjToDateTime(doc.reference.refDate);

                dr["remark"] = doc.document.remark;
                dr["extra_descr"] = doc.extraRemark;               

                dr["completed"] = bCompleted;

                ds.Tables["InvHdr"].Rows.Add(dr);

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }

        /// <summary>
        /// Adds the single InvArBoth row. Unlike the header, trx_type takes doc.document.docType,
        /// while doc_type comes from SqlUtil.GetDocType for the source.
        /// </summary>
        bool SaveInvArBoth()
        {
            bool bRes = false;
            DataRow dr = null;

            #region try
            try
            {
                dr = ds.Tables["InvArBoth"].NewRow();

                dr["branch"] = doc.document.branch;
                dr["source"] = doc.document.source;
                dr["doc_no"] = doc.document.docNo;
                dr["ref_no"] = doc.reference.refNo;

                dr["trx_type"] = doc.document.docType;

                dr["paid_amt"] = doc.paidAmt.amt;
                dr["printed"] = 0;
                // Set to 1 whenever doc.jobs has entries, matching job_related in the header.
                dr["is_cms"] = doc.jobs.Count > 0 ? 1 : 0;

                // paid is 1 only when amount and paidAmt are exactly equal as doubles; any partial
                // payment gives 0.
                if (doc.amount.amt == doc.paidAmt.amt) dr["paid"] = 1; else dr["paid"] = 0;
                dr["statistic"] = doc.document.bStatistic;
                dr["fr_module"] = doc.document.frModule;
                dr["bil_posted"] = 0;
                dr["ar_posted"] = 0;

                bool bIsDraft = false;
                // bIsDraft comes back by reference from SqlUtil.CustIsmthlyBill for the customer.
                // It drives both is_draft and status, which is "D" when true and "A" otherwise.
                if (!SqlUtil.CustIsmthlyBill(doc.document.branch, doc.customer.custCode,
                    ref bIsDraft))
                {
                    errMsg = SqlUtil.sErrMsg; return bRes;
                }
                dr["is_draft"] = bIsDraft;

                if (bIsDraft)  dr["status"] = "D"; else dr["status"] = "A";
                dr["is_dispute"] = 0;

                // Same approval test as SaveInvHdr, stored here as a boolean.
                dr["approved"] = !SqlUtil.SourceNeedApproved(doc.document.source);

                dr["batch_no"] = doc.document.batchNo;
                dr["inv_type"] = doc.invType;
                dr["doc_type"] = SqlUtil.GetDocType(doc.document.source);
                dr["cust_code"] = doc.customer.custCode;
                dr["trx_date"] = ConvertUtil.ConvertObjToDateTime(doc.document.trxDate);
                dr["doc_date"] = ConvertUtil.ConvertObjToDateTime(doc.document.docDate);
                dr["curr"] = doc.amount.curr;
                dr["rate"] = doc.amount.rate;
                dr["amount"] = doc.amount.amt;
                dr["cancel"] = 0;
                dr["preprint_no"] = doc.document.preprintedNo;
                dr["note_amt"] = 0;

                if (doc.fullPaidOn != "")
                    dr["full_paid_on"] = ConvertUtil.ConvertObjToDateTime(doc.fullPaidOn);

                ds.Tables["InvArBoth"].Rows.Add(dr);

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }
        #endregion

        #region 5. update
        /// <summary>
        /// Meant to run after Start returns true, since it writes the tables OpenBLTb registered.
        /// It passes sqlFinance.GetTransaction to ComSqlUtil.SetTrans for the five invoice adapters
        /// and the master source adapters. It then calls UpdateTable per table in a fixed order and
        /// stops at the first failure, copying sqlFinance.GetErrorMsg.
        /// </summary>
        public bool UpdateAll()
        {
            bool bRes = false;

            #region try
            try
            {
                // 1. set trans
                ComSqlUtil.SetTrans(ref ARAdapter.adInvArBoth, sqlFinance.GetTransaction, true, false, false);
                ComSqlUtil.SetTrans(ref BLAdapter.adInvHdr,		sqlFinance.GetTransaction, true, false, false);
                ComSqlUtil.SetTrans(ref BLAdapter.adInvItm,		sqlFinance.GetTransaction, true, false, false);
                ComSqlUtil.SetTrans(ref BLAdapter.adInvJob,		sqlFinance.GetTransaction, true, false, false);
                ComSqlUtil.SetTrans(ref BLAdapter.adInvJobCont, sqlFinance.GetTransaction, true, false, false);
                ComSqlUtil.SetTrans(ref MasterAdapter.adSource, sqlFinance.GetTransaction, false, true, false);
                // adSourceAutoNo gets the transaction only when it exists. Its table is updated
                // only when MasterAdapter.ds contains it, and FreeTrans keeps the same null check.
                if(MasterAdapter.adSourceAutoNo != null)
                    ComSqlUtil.SetTrans(ref MasterAdapter.adSourceAutoNo, 
                    sqlFinance.GetTransaction, true, true, false);

                // 2. update
                if (!sqlFinance.UpdateTable("InvItm", ref BLAdapter.adInvItm, ref ds))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                if (!sqlFinance.UpdateTable("InvHdr", ref BLAdapter.adInvHdr, ref ds))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                if (!sqlFinance.UpdateTable("InvArBoth", ref ARAdapter.adInvArBoth, ref ds))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                if (!sqlFinance.UpdateTable("InvJob", ref BLAdapter.adInvJob, ref ds))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                if (!sqlFinance.UpdateTable("InvJobCont", ref BLAdapter.adInvJobCont, ref ds))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                // Source and its auto-number table live in MasterAdapter.ds, not in this class's
                // ds, but are written in the same pass as the invoice tables.
                if (!sqlFinance.UpdateTable(MasterTBName.Source,
                    ref MasterAdapter.adSource, ref MasterAdapter.ds))
                {
                    errMsg = sqlFinance.GetErrorMsg; return bRes;
                }

                if (MasterAdapter.ds.Tables.Contains(MasterTBName.sourceAutoNo))
                {
                    if (!sqlFinance.UpdateTable(MasterTBName.sourceAutoNo,
                        ref MasterAdapter.adSourceAutoNo, ref MasterAdapter.ds))
                    {
                        errMsg = sqlFinance.GetErrorMsg; return bRes;
                    }
                }

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                // Returns false after an exception, like the stage failures above.
                errMsg = err.Source + "\n" + err.Message;
                return bRes;
            }
            #endregion

            return bRes;
        }
        #endregion

        #region FreeTrans
        /// <summary>
        /// Calls ComSqlUtil.FreeTrans on the same adapters UpdateAll set, guarding adSourceAutoNo
        /// against null the same way.
        /// </summary>
        public bool FreeTrans()
        {
            bool bRes = false;

            #region try
            try
            {
                ComSqlUtil.FreeTrans(ref BLAdapter.adInvItm);
                ComSqlUtil.FreeTrans(ref BLAdapter.adInvHdr);
                ComSqlUtil.FreeTrans(ref ARAdapter.adInvArBoth);
                ComSqlUtil.FreeTrans(ref BLAdapter.adInvJob);
                ComSqlUtil.FreeTrans(ref BLAdapter.adInvJobCont);
                ComSqlUtil.FreeTrans(ref MasterAdapter.adSource);
                if (MasterAdapter.adSourceAutoNo != null)
                    ComSqlUtil.FreeTrans(ref MasterAdapter.adSourceAutoNo);

                bRes = true;
            }
            #endregion

            #region catch
            catch (Exception err)
            {
                errMsg = err.Source + "\n" + err.Message;
                bRes = false;
            }
            #endregion

            return bRes;
        }
        #endregion
    }


    /// <summary>
    /// Caller-built description of one invoice; clsInsertBL reads it and also rewrites some of its
    /// fields.
    /// </summary>
    public class InvInfo
    {
        /// <summary>
        /// The default "I" is not one of the IM, EX or MS codes that GetNewSourceDoc maps to a
        /// source.
        /// </summary>
        public string invType = "I";
        
        public string billType = "";
        public string extraRemark = "";
        /// <summary>
        /// Date held as text. Empty leaves full_paid_on unset; otherwise ConvertUtil turns it into
        /// a DateTime.
        /// </summary>
        public string fullPaidOn = "";

        public DocInfo document = new DocInfo();
        public RefInfo reference = new RefInfo();
        public CustomerInfo customer = new CustomerInfo();

        public AmountInfo amount = new AmountInfo();
        /// <summary>
        /// Compared with amount to set the paid flag in InvArBoth, and stored as paid_amt.
        /// </summary>
        public AmountInfo paidAmt = new AmountInfo();

        public ItmInfoList items = new ItmInfoList();
        /// <summary>
        /// Any entry here makes job_related and is_cms 1 in the stored rows.
        /// </summary>
        public JobInfoList jobs = new JobInfoList();

        public InvInfoList tightDocuments = new InvInfoList();
    }

    public class CustomerInfo
    {
        public string custCode = "";
        public string salesmanCode = "";
        public string termCode = "";
    }

    public class BankInfo
    {
        public string bankCode = "";
        public string acctNo = "";
    }

    public class RefInfo
    {
        public string refNo = "";
        public string refDate = "";
    }
    
    public class MeasureInfo
    {
        public int qty = 0;
        public string measurement = "";
    }

    /// <summary>
    /// One invoice line. An empty code makes ChkMustMandatory skip it, yet it is still validated,
    /// totalled and saved.
    /// </summary>
    public class ItmInfo
    {
        public int lineNo = 0;
        public string code = "";
        public string descr = "";
        public string remark = "";
        public MeasureInfo quantity = new MeasureInfo();
        public AmountInfo amount = new AmountInfo();
        /// <summary>
        /// Each container here becomes an InvJobCont row carrying this item's lineNo and code.
        /// </summary>
        public ContainerInfoList containers = new ContainerInfoList();
    }

    /// <summary>
    /// Typed wrapper over CollectionBase. Add accepts only InvInfo, and GetItm casts back, throwing
    /// for an index outside 0 to Count - 1.
    /// </summary>
    public class InvInfoList : CollectionBase 
    {
        public void Add(InvInfo itm)
        {
            List.Add(itm);
        }

        public InvInfo GetItm(int index)
        {
            return (InvInfo)List[index];
        }
    }

    /// <summary>
    /// clsInsertBL enumerates this list with foreach, casting each element to ItmInfo.
    /// </summary>
    public class ItmInfoList : CollectionBase 
    {
        public void Add (ItmInfo itm)
        {
            List.Add(itm);
        }
    }

    public class ReceiptInfo
    {
        public DocInfo document = new DocInfo();
        public CustomerInfo customer = new CustomerInfo();
        public PaymentInfo payment = new PaymentInfo();

        public JobInfoList jobs = new JobInfoList();
    }

    public class PaymentInfo
    {
        public string trxType = "";
        public string payType = "";
        
        public BankInfo comBank = new BankInfo();
        public BankInfo custBank = new BankInfo();

        public AmountInfo amount = new AmountInfo();
        public ChequeInfo cheque = new ChequeInfo();

        public InvInfoList invoices = new InvInfoList();
        public ItmInfoList glItems = new ItmInfoList();        
    }

    public class ChequeInfo
    {
        public string chequeNo = "";
        public string chequeDate = "";
        public string bankSlip = "";
    }

    /// <summary>
    /// rate stays 0 unless set. SetDefaultCode sets it to 1 only together with a default currency,
    /// and the cross-currency conversions in clsInsertBL divide by the header rate.
    /// </summary>
    public class AmountInfo
    {
        public string curr = "";
        public double rate = 0;
        public double amt = 0;
    }

    /// <summary>
    /// Dates are kept as text and converted by ConvertUtil when the rows are built.
    /// </summary>
    public class DocInfo
    {
        public string branch = "";
        public string source = "";
        public string docNo = "";
        public string batchNo = "999";
        public string docType = "";
        public string docDate = "";
        public string trxDate = "";
        public bool jobRelated = false;
        public string remark = "";
        public string createdBy = "";
        public string frModule = "";
        /// <summary>
        /// Copied as is to the statistic column of InvArBoth.
        /// </summary>
        public bool bStatistic = true;
        public string preprintedNo = "";
    }

    /// <summary>
    /// subJob defaults to "00", the same value SetDefaultCode gives containers with an empty
    /// subJob.
    /// </summary>
    public class JobInfo
    {
        public string jobNo = "";
        public string subJob = "00";
        public ContainerInfoList containers = new ContainerInfoList();
    }

    /// <summary>
    /// chgr holds the container charge written to InvJobCont; jobNo and subJob tie that row to a
    /// job.
    /// </summary>
    public class ContainerInfo
    {
        public string jobNo = "";
        public string subJob = "";
        public string contNo = "";
        public string contSize = "";
        public AmountInfo chgr = new AmountInfo();
    }

    public class ContainerInfoList : CollectionBase 
    {
        public void Add(ContainerInfo itm)
        {
            List.Add(itm);
        }
    }

    public class JobInfoList : CollectionBase 
    {
        public void Add(JobInfo itm)
        {
            List.Add(itm);
        }
    }
}
