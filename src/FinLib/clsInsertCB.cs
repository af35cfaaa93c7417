/*
 * Validates a cash-book receipt or payment and stages its rows for saving. Start runs the steps in
 * a fixed order: open master tables, fill defaults, check required fields, set the completed flag,
 * validate codes, settle the document number, open empty cash-book tables, then add rows and
 * adjust the customer's outstanding total. The first step that returns false stops the chain and
 * leaves its reason in errMsg. Nothing reaches the database until the caller runs UpdateAll, which
 * gives sqlFinance's transaction to each adapter and writes each table; FreeTrans then releases
 * it. The adapters and the master DataSet live on CBAdapter and MasterAdapter, not on this
 * instance.
 */
using System;
using System.Data;
using ra.ce.common;
using ra.ce.common.ceSqlMethod;
using ra.ce.fin.finMasterLib;
using ra.ce.fin.cbLib;

namespace ra.ce.fin.finLib {
	public class clsInsertCB {
		/// <summary>
		/// Set from the document when Start succeeds, and also earlier by SetDefaultCode when it
		/// generates a new number, so after a later failure these two can still hold the generated
		/// source and number.
		/// </summary>
		public string			docSource				= "";
		public string			docNo					= "";
		/// <summary>
		/// Holds the five cash-book tables opened by OpenCBTb; rows added by the Save methods wait
		/// here until UpdateAll writes them.
		/// </summary>
		private DataSet			ds						= new DataSet();
		private ReceiptInfo	    doc						= new ReceiptInfo();
		/// <summary>
		/// Starts true and is only ever cleared by ChkMandatory, never set back, so once one
		/// document on this instance lacks a bank code, account or cheque number, later documents
		/// started on the same instance are also written as not completed.
		/// </summary>
		private bool			bCompleted				= true;
		/// <summary>
		/// Holds the reason for the last failure: a helper's own message, fixed text from the
		/// checks, or the exception's Source and Message joined by a newline.
		/// </summary>
		public string			errMsg					= "";

		public clsInsertCB() {
		}

		/// <summary>
		/// Returns true only when every step succeeded and rows are staged in ds; the caller must
		/// still call UpdateAll to write them. Any exception escaping a step is caught here and
		/// turned into errMsg.
		/// </summary>
		public bool Start(ReceiptInfo receiptInfo) {
			bool	blnProcessed	= false;

			try {
				doc			= receiptInfo;

				if(!OpenMasterTb())													return blnProcessed;
				// Defaults run before the mandatory checks, so an empty source or currency is
				// filled first and only reported if no default could be set.
				if(!SetDefaultCode())												return blnProcessed;
				if(!ChkMustMandatory())												return blnProcessed;	
				if(!ChkMandatory())													return blnProcessed;
				if(!ChkValidCode())													return blnProcessed;
				if(!ChkPrimary())													return blnProcessed;
				// Tables are opened only after every check passed, so a rejected document leaves
				// ds without cash-book tables.
				if(!OpenCBTb())														return blnProcessed;
				if(!InsertCB())														return blnProcessed;
						
				docSource		= doc.document.source;
				docNo			= doc.document.docNo;
				blnProcessed	= true;	
			}
			catch(Exception err) {
				errMsg		= err.Source + "\n" + err.Message;
				blnProcessed= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Opens the bank, customer, source and source-numbering tables for the document's branch,
		/// plus the credit-terms and currency tables that take no branch, stopping at the first one
		/// that fails and copying MasterOpenTb's message.
		/// </summary>
		private bool OpenMasterTb() {
			bool	blnProcessed	= false;

			try {
				if(!MasterOpenTb.Bank(doc.document.branch)) {
					errMsg				= MasterOpenTb.errMsg;
					return blnProcessed;
				}	
				if(!MasterOpenTb.Customer(doc.document.branch)) {
					errMsg				= MasterOpenTb.errMsg;
					return blnProcessed;
				}	
				if(!MasterOpenTb.CreditTerms()) {
					errMsg				= MasterOpenTb.errMsg;
					return blnProcessed;
				}	
				if(!MasterOpenTb.Currency()) {
					errMsg				= MasterOpenTb.errMsg;
					return blnProcessed;
				}	
				if(!MasterOpenTb.Source(doc.document.branch)) {
					errMsg				= MasterOpenTb.errMsg;
					return blnProcessed;
				}	
				if(!MasterOpenTb.SourceAutoNo(doc.document.branch)) {
					errMsg				= MasterOpenTb.errMsg;
					return blnProcessed;
				}					
	
				blnProcessed			= true;
			}	
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			}
			return blnProcessed;
		}

		private bool ChkMustMandatory() {
			bool	blnProcessed		= false;

			try {
				if(doc.document.source == "") {
					errMsg				= ("Source is mandatory.");
					return blnProcessed;
				}
				if(doc.document.docNo == "") {
					errMsg				= ("Document No is mandatory.");
					return blnProcessed;
				}
				if(doc.payment.amount.curr == "") {
					errMsg				= ("Currency is mandatory.");
					return blnProcessed;
				}
				// Only an amount of exactly 0 is rejected; a negative amount passes.
				if(doc.payment.amount.amt == 0) {
					errMsg				= ("Amount is mandatory.");
					return blnProcessed;
				}
				if((doc.payment.trxType == "I") || (doc.payment.trxType == "O")) {							
					if(doc.customer.custCode == "") {
						errMsg			= ("Customer is mandatory.");
						return blnProcessed;
					}
				}
				// An empty trxType skips the customer check above and is caught here instead.
				if(doc.payment.trxType == "") {
					errMsg				= ("Payment Transaction is mandatory.");
					return blnProcessed;
				}
				if(doc.payment.payType == "") {
					errMsg				= ("Payment Type is mandatory.");
					return blnProcessed;
				}
				if(doc.payment.trxType == "I") {
					if(doc.payment.invoices.Count == 0) {
						errMsg			= ("Invoice is mandatory.");
						return blnProcessed;
					}
				}
				if(doc.payment.trxType == "M") {
					if(doc.payment.glItems.Count == 0) {
						errMsg			= ("Document Items is mandatory.");
						return blnProcessed;
					}
				}

				blnProcessed			= true;
			}
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Fills gaps in the document before it is checked: a new source and number when source is
		/// empty, the default currency at rate 1 when currency is empty, and the company bank's
		/// account when only its bank code is given.
		/// </summary>
		private bool SetDefaultCode() {
			bool	blnProcessed		= false;

			try {
				if (doc.document.source == "") {
					if (!GetNewSourceDoc())												return blnProcessed;
					docSource			= doc.document.source;
					docNo				= doc.document.docNo;
				}
				if(doc.payment.amount.curr == "") {
					// Rate is forced to 1 only together with the default currency; a supplied
					// currency keeps whatever rate came with it.
					doc.payment.amount.curr		= FinancialSetting.sDefaultCurr;
					doc.payment.amount.rate		= 1;
				}

				if(doc.payment.comBank.bankCode != "" && doc.payment.comBank.acctNo == "") {
					string acctNo				= "";

					// The account number comes back through the ref parameter and is copied into
					// the document only on success.
					if(!MasterGetOthers.BankAcct(doc.document.branch, doc.payment.comBank.bankCode, ref acctNo)) {
						errMsg					= MasterGetOthers.errMsg;
						return blnProcessed;
					}	
					else doc.payment.comBank.acctNo				= acctNo;
				}

				blnProcessed				= true;
			}
			catch(Exception err) {
				errMsg						= err.Source + "\n" + err.Message;
				blnProcessed				= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Picks one of six default sources from docType R or P and trxType I, O or M; any other
		/// pair leaves source unchanged. The number is then drawn for whatever source is set and
		/// written into doc.document.docNo through ref. For example docType P with trxType O takes
		/// DefaultCB.PVOpenSource.
		/// </summary>
		private bool GetNewSourceDoc() {
			bool	blnProcessed			= false;
	
			try {
				if(doc.document.docType == "R") {
					if(doc.payment.trxType == "I")			doc.document.source = DefaultCB.RCInvSource;
					else if(doc.payment.trxType == "O")		doc.document.source = DefaultCB.RCOpenSource;
					else if(doc.payment.trxType == "M")		doc.document.source = DefaultCB.RCMiscSource;
				}
				else if(doc.document.docType == "P") {
					if(doc.payment.trxType == "I")			doc.document.source = DefaultCB.PVInvSource;
					else if(doc.payment.trxType == "O")		doc.document.source = DefaultCB.PVOpenSource;
					else if(doc.payment.trxType == "M")		doc.document.source = DefaultCB.PVMiscSource;
				}
				if(!SqlUtil.GetNewDocNo(ref doc.document.docNo, doc.document.source)) {
					errMsg							= SqlUtil.sErrMsg;
					return blnProcessed;
				}
	
				blnProcessed			= true;
			}	
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Never fails on missing data; it only clears bCompleted when the company bank code or
		/// account number is empty, or when payType is Q and no cheque number is given, and the
		/// document is still saved.
		/// </summary>
		private bool ChkMandatory() {
			bool	blnProcessed		= false;
	
			try {
				if(doc.payment.comBank.bankCode == "") bCompleted= false;
				if(doc.payment.comBank.acctNo == "") bCompleted	= false;

				if(doc.payment.payType == "Q") {
					if(doc.payment.cheque.chequeNo == "") bCompleted= false;
				}
				blnProcessed			= true;
			}
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			} 
			return blnProcessed;
		}

		/// <summary>
		/// Validates each code only when it is present, so empty optional codes pass; every GL item
		/// is checked for its chart code under module CB and for its own currency, whatever the
		/// trxType.
		/// </summary>
		private bool ChkValidCode() {
			bool	blnProcessed		= false;
		
			try {
				if(doc.document.source != "") {
					if(!MasterValidCode.Source(doc.document.branch, doc.document.source, "CB")) {
						errMsg			= MasterValidCode.errMsg;		
						return blnProcessed;
					}	
				}
				if(doc.payment.comBank.bankCode != "") {
					if(!MasterValidCode.Bank(doc.document.branch, doc.payment.comBank.bankCode)) {
						errMsg			= MasterValidCode.errMsg;		
						return blnProcessed;
					}	
				}
				if(doc.payment.custBank.bankCode != "") {
					if(!MasterValidCode.Bank(doc.document.branch, doc.payment.custBank.bankCode)) {
						errMsg			= MasterValidCode.errMsg;		
						return blnProcessed;
					}	
				}
				if(doc.customer.custCode != "") {
					if(!MasterValidCode.Customer(doc.document.branch, doc.customer.custCode)) {
						errMsg			= MasterValidCode.errMsg;		
						return blnProcessed;
					}	
				}
				if(doc.customer.termCode != "") {
					if(!MasterValidCode.CreditTerms(doc.customer.termCode)) {
						errMsg			= MasterValidCode.errMsg;		
						return blnProcessed;
					}	
				}
				foreach(ItmInfo itm in doc.payment.glItems) {
					if(!MasterValidCode.Chart(doc.document.branch, itm.code, "CB", "")) {
						errMsg			= MasterValidCode.errMsg;		
						return blnProcessed;
					}
					if(!MasterValidCode.Currency(doc.document.branch, itm.amount.curr)) {
						errMsg			= MasterValidCode.errMsg;		
						return blnProcessed;
					}
				}
				blnProcessed			= true;
			} 
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Asks SqlUtil about the source and number under module CB. When blnExist comes back true
		/// the number is kept; when false, strDoc must be non-empty and replaces the number, and an
		/// empty strDoc fails with the message below.
		/// </summary>
		private bool ChkPrimary() {
			bool	blnProcessed		= false;
			string	strDoc				= "";
			bool	blnExist			= false;
		
			try {
				if(!SqlUtil.ChkDocNoPrimary(doc.document.branch, doc.document.source, doc.document.docNo, "", "CB", ref strDoc, ref blnExist)) {
					errMsg				= SqlUtil.sErrMsg;
					return blnProcessed;
				}
				if(!blnExist) {
					if(strDoc == "") {
						errMsg			= ("Document No Exist.");
						return blnProcessed;
					}
					doc.document.docNo	= strDoc;
				}
				blnProcessed			= true;
			}
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// The 1 = 0 filter makes every select return no rows, so each table gets its columns but
		/// holds only the rows the Save methods add. CBItmGL and CBJob select every column while
		/// the other three select a fixed list, so the Save methods for those three can only fill
		/// the listed columns.
		/// </summary>
		private bool OpenCBTb() {
			bool	blnProcessed		= false;
			string	strSQLQuery			= "";
		
			try {	
				strSQLQuery				= "Select branch, source, doc_no, cb_type, batch_no, trx_date, doc_date, " 	+
					"trx_type, pay_type, cust_code, bank_code, acct_no, cheque_no, cheque_date,  " 									+
					"bank_slip, cust_bank, curr, rate, amount, bank_chgr, bank_chgr_code, remark, completed, created_by, "		+ 
					"bank_recon, stmt_year, stmt_mth, posted,  fr_module, preprint_no, printed, status From CBBoth where 1 = 0";
				CBAdapter.SetCBBothAdapter();
				if(!sqlFinance.OpenTable("CBBoth", strSQLQuery, ref ds, ref CBAdapter.adCBBoth)) {
					errMsg				= sqlFinance.GetErrorMsg;
					return blnProcessed;
				} 
				strSQLQuery				= "Select branch, source, doc_no, cb_type, batch_no, trx_date, doc_date, " 	+
					"trx_type, pay_type, cust_code, bank_code, acct_no, cheque_no, cheque_date,  " 									+
					"bank_slip, cust_bank, curr, rate, amount, bank_chgr, bank_chgr_code, remark, completed, created_by, "		+ 
					"fr_module From CBHdr where 1 = 0";
				CBAdapter.SetCBHdrAdapter();
				if(!sqlFinance.OpenTable("CBHdr", strSQLQuery, ref ds, ref CBAdapter.adCBHdr)) {
					errMsg				= sqlFinance.GetErrorMsg;
					return blnProcessed;
				} 
				strSQLQuery				= "Select branch, source, doc_no, cb_type, batch_no, trx_type, " 				+
					"inv_source, inv_doc, inv_curr, inv_rate, amount, gainloss From CBItm where 1 = 0";
				CBAdapter.SetCBItmAdapter();
				if(!sqlFinance.OpenTable("CBItm", strSQLQuery, ref ds, ref CBAdapter.adCBItm)) {
					errMsg				= sqlFinance.GetErrorMsg;
					return blnProcessed;
				}
				strSQLQuery				= "Select * From CBItmGL where 1 = 0";
				CBAdapter.SetCBItmGLAdapter();
				if(!sqlFinance.OpenTable("CBItmGL", strSQLQuery, ref ds, ref CBAdapter.adCBItmGL)) {
					errMsg				= sqlFinance.GetErrorMsg;
					return blnProcessed;
				} 
				strSQLQuery				= "Select * From CBJob where 1 = 0";
				CBAdapter.SetCBJobAdapter();
				if(!sqlFinance.OpenTable("CBJob", strSQLQuery, ref ds, ref CBAdapter.adCBJob)) {
					errMsg				= sqlFinance.GetErrorMsg;
					return blnProcessed;
				} 

				blnProcessed			= true;
			} 
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Rows are staged in the order job, invoice items, GL items, header, combined record;
		/// UpdateAll writes them in a different order. The customer total is adjusted last with the
		/// base amount, amount times rate, for example 200 at rate 1.5 gives 300, passed after a 0;
		/// this call runs for every trxType with whatever customer code the document holds.
		/// </summary>
		private bool InsertCB() {
			bool					blnProcessed		= false;

			try {
				if(!SaveCBJob())		return blnProcessed;
				if(!SaveCBItm())		return blnProcessed;
				if(!SaveCBItmGL())		return blnProcessed;
				if(!SaveCBHdr())		return blnProcessed;
				if(!SaveCBBoth())		return blnProcessed;
				if(!SqlUtil.UpdateCustAcctTtlOut(doc.document.branch, doc.customer.custCode, 0, doc.payment.amount.amt * doc.payment.amount.rate, ref MasterAdapter.ds)) {
					errMsg				= SqlUtil.sErrMsg;		
					return blnProcessed;
				}

				blnProcessed			= true;
			}	
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Adds one row per job, copying the document keys so each job row links to the same source
		/// and number; with no jobs no rows are added and the step still succeeds.
		/// </summary>
		private bool SaveCBJob() {
			bool		blnProcessed	= false;
			DataRow		row				= null;

			try {
				foreach(JobInfo job in doc.jobs) {
					row							= ds.Tables["CBJob"].NewRow();
					row["branch"]				= doc.document.branch;
					row["source"]				= doc.document.source;
					row["doc_no"]				= doc.document.docNo;
					row["cb_type"]				= doc.document.docType;
					row["batch_no"]				= doc.document.batchNo;
					row["trx_type"]				= doc.payment.trxType;
					row["job_no"]				= job.jobNo;
					row["sub_job"]				= job.subJob;
					ds.Tables["CBJob"].Rows.Add(row);
				}
				blnProcessed					= true;
			}	
			catch(Exception err) {
				errMsg							= err.Source + "\n" + err.Message;
				blnProcessed					= false;
			}
			return blnProcessed;
		}

		private bool SaveCBItm() {
			bool		blnProcessed	= false;
			DataRow		row				= null;

			try {
				if(doc.payment.trxType != "I") return true;

				foreach(InvInfo inv in doc.payment.invoices) {
					row							= ds.Tables["CBItm"].NewRow();
					row["branch"]				= doc.document.branch;
					row["source"]				= doc.document.source;
					row["doc_no"]				= doc.document.docNo;
					row["cb_type"]				= doc.document.docType;
					row["batch_no"]				= doc.document.batchNo;
					row["trx_type"]				= doc.payment.trxType;
					row["inv_source"]			= inv.document.source;
					row["inv_doc"]				= inv.document.docNo;
					row["inv_curr"]				= inv.amount.curr;
					row["inv_rate"]				= inv.amount.rate;
					// The amount written is the paid amount, not the invoice amount, and gainloss
					// is always stored as 0.
					row["amount"]				= inv.paidAmt.amt;
					row["gainloss"]				= 0;
					ds.Tables["CBItm"].Rows.Add(row);
				}
				blnProcessed					= true;
			}	
			catch(Exception err) {
				errMsg							= err.Source + "\n" + err.Message;
				blnProcessed					= false;
			}
			return blnProcessed;
		}

		private bool SaveCBItmGL() {
			bool		blnProcessed	= false;
			DataRow		row				= null;

			try {
				// Only trxType M stages GL rows; UpdateAll likewise writes CBItmGL only for M.
				if(doc.payment.trxType != "M") return true;

				foreach(ItmInfo itm in doc.payment.glItems) {
					row							= ds.Tables["CBItmGL"].NewRow();
					row["source"]				= doc.document.source;
					row["branch"]				= doc.document.branch;
					row["doc_no"]				= doc.document.docNo;
					row["cb_type"]				= doc.document.docType;
					// line_no and seq_no both take the item's line number, and misc_code and
					// gl_code both take its code.
					row["line_no"]				= itm.lineNo;
					row["seq_no"]				= itm.lineNo;
					row["batch_no"]				= doc.document.batchNo;
					row["misc_code"]			= itm.code;
					row["descr"]				= itm.descr;
					row["gl_code"]				= itm.code;
					row["amount"]				= itm.amount.amt;    
					row["fr_module"]			= doc.document.frModule;
					row["curr"]					= itm.amount.curr;
					row["rate"]					= itm.amount.rate;
					ds.Tables["CBItmGL"].Rows.Add(row);
				}
				blnProcessed					= true;
			}	
			catch(Exception err) {
				errMsg							= err.Source + "\n" + err.Message;
				blnProcessed					= false;
			}
			return blnProcessed;
		}
		
		/// <summary>
		/// Builds the single header row from the document; the bank charge fields are fixed at 0
		/// and empty, and completed takes the flag left by ChkMandatory.
		/// </summary>
		private bool SaveCBHdr() {
			bool				blnProcessed	= false;
			DataRow				row				= null;
                                                      
			try {
				row =			ds.Tables["CBHdr"].NewRow();
				row["branch"]				= doc.document.branch;
				row["source"]				= doc.document.source;
				row["doc_no"]				= doc.document.docNo;
				row["cb_type"]				= doc.document.docType;
				row["created_by"]			= doc.document.createdBy;
				row["batch_no"]				= doc.document.batchNo;
				row["trx_date"]				= ConvertUtil.ConvertObjToDateTime(doc.document.trxDate);
				row["doc_date"]				= ConvertUtil.ConvertObjToDateTime(doc.document.docDate);
				row["trx_type"]				= doc.payment.trxType;
				row["pay_type"]				= doc.payment.payType;
				row["cust_code"]			= doc.customer.custCode;
				row["bank_code"]			= doc.payment.comBank.bankCode;
				row["acct_no"]				= doc.payment.comBank.acctNo;
				row["cheque_no"]			= doc.payment.cheque.chequeNo;
				// With no cheque date the column is not assigned and keeps the value NewRow gave
				// it.
				if(doc.payment.cheque.chequeDate != "")			row["cheque_date"]	= ConvertUtil.ConvertObjToDateTime(doc.payment.cheque.chequeDate);
				row["bank_slip"]			= doc.payment.cheque.bankSlip;
				row["cust_bank"]			= doc.payment.custBank.bankCode;
				row["curr"]					= doc.payment.amount.curr;
				row["rate"]					= doc.payment.amount.rate;
				row["amount"]				= doc.payment.amount.amt;
				row["bank_chgr"]			= 0;
				row["bank_chgr_code"]		= "";
				row["remark"]				= doc.document.remark;
				row["completed"]			= bCompleted;
				row["fr_module"]			= doc.document.frModule;
				ds.Tables["CBHdr"].Rows.Add(row);
				blnProcessed				= true;
			}	
			catch(Exception err) {
				errMsg						= err.Source + "\n" + err.Message;
				blnProcessed				= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Builds the combined record with the same values as the header plus bank_recon, posted
		/// and printed set to 0 and an empty preprint_no, so the two rows must be kept in step when
		/// fields change.
		/// </summary>
		private bool SaveCBBoth() {
			bool				blnProcessed	= false;
			DataRow				row				= null;
			
			try {
				row							= ds.Tables["CBBoth"].NewRow();
				row["branch"]				= doc.document.branch;
				row["source"]				= doc.document.source;
				row["doc_no"]				= doc.document.docNo;
				row["cb_type"]				= doc.document.docType;
				row["bank_recon"]			= 0;
				row["posted"]				= 0;
				row["created_by"]			= doc.document.createdBy;
				row["printed"]				= 0;
				row["batch_no"]				= doc.document.batchNo;
				row["trx_date"]				= ConvertUtil.ConvertObjToDateTime(doc.document.trxDate);
				row["doc_date"]				= ConvertUtil.ConvertObjToDateTime(doc.document.docDate);
				row["trx_type"]				= doc.payment.trxType;
				row["pay_type"]				= doc.payment.payType;
				row["cust_code"]			= doc.customer.custCode;
				row["bank_code"]			= doc.payment.comBank.bankCode;
				row["acct_no"]				= doc.payment.comBank.acctNo;
				row["cheque_no"]			= doc.payment.cheque.chequeNo;
				if(doc.payment.cheque.chequeDate != "")			row["cheque_date"]	= ConvertUtil.ConvertObjToDateTime(doc.payment.cheque.chequeDate);
				row["bank_slip"]			= doc.payment.cheque.bankSlip;
				row["cust_bank"]			= doc.payment.custBank.bankCode;
				row["curr"]					= doc.payment.amount.curr;
				row["rate"]					= doc.payment.amount.rate;
				row["amount"]				= doc.payment.amount.amt;
				row["bank_chgr"]			= 0;
				row["bank_chgr_code"]		= "";
				row["remark"]				= doc.document.remark;
				row["completed"]			= bCompleted;
				row["fr_module"]			= doc.document.frModule;
				row["preprint_no"]			= "";
				ds.Tables["CBBoth"].Rows.Add(row);
				blnProcessed				= true;
			}	
			catch(Exception err) {
				errMsg						= err.Source + "\n" + err.Message;
				blnProcessed				= false;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Must follow a successful Start on the same instance, because it writes ds. Every adapter
		/// is first given sqlFinance's transaction, the cash-book and numbering adapters with
		/// different flag sets from the source and customer-account adapters; then the tables are
		/// written one by one and the first failure stops the rest.
		/// </summary>
		public bool UpdateAll() {
			bool				blnProcessed		= false;

			try {
				ComSqlUtil.SetTrans(ref CBAdapter.adCBBoth,		sqlFinance.GetTransaction, true, true, true);
				ComSqlUtil.SetTrans(ref CBAdapter.adCBHdr,		sqlFinance.GetTransaction, true, true, true);
				ComSqlUtil.SetTrans(ref CBAdapter.adCBItm,		sqlFinance.GetTransaction, true, true, true);
				ComSqlUtil.SetTrans(ref CBAdapter.adCBItmGL,		sqlFinance.GetTransaction, true, true, true);
				ComSqlUtil.SetTrans(ref CBAdapter.adCBJob,		sqlFinance.GetTransaction, true, true, true);
				ComSqlUtil.SetTrans(ref MasterAdapter.adSource,	sqlFinance.GetTransaction, false, true, false);
				// The numbering adapter may be null, so it is bound only when present, and further
				// down its table is written only if the master DataSet contains it.
				if(MasterAdapter.adSourceAutoNo != null)
					ComSqlUtil.SetTrans(ref MasterAdapter.adSourceAutoNo,	sqlFinance.GetTransaction, true, true, false);
				ComSqlUtil.SetTrans(ref MasterAdapter.adCustAcct,	sqlFinance.GetTransaction, false, true, false);

				if(!sqlFinance.UpdateTable("CBJob", ref CBAdapter.adCBJob, ref ds)) {
					errMsg					= sqlFinance.GetErrorMsg;
					return blnProcessed;
				}
				// CBItm is written for every type, since it holds no rows unless trxType is I.
				if(!sqlFinance.UpdateTable("CBItm", ref CBAdapter.adCBItm, ref ds)) {
					errMsg					= sqlFinance.GetErrorMsg;
					return blnProcessed;
				}
				if(doc.payment.trxType == "M") {
					if(!sqlFinance.UpdateTable("CBItmGL", ref CBAdapter.adCBItmGL, ref ds)) {
						errMsg					= sqlFinance.GetErrorMsg;
						return blnProcessed;
					}
				}
				if(!sqlFinance.UpdateTable("CBBoth", ref CBAdapter.adCBBoth, ref ds)) {
					errMsg					= sqlFinance.GetErrorMsg;
					return blnProcessed;
				}
				if(!sqlFinance.UpdateTable("CBHdr", ref CBAdapter.adCBHdr, ref ds)) {
					errMsg					= sqlFinance.GetErrorMsg;
					return blnProcessed;
				}
				if(!sqlFinance.UpdateTable(MasterTBName.Source, ref MasterAdapter.adSource, ref MasterAdapter.ds)) {
					errMsg					= sqlFinance.GetErrorMsg;
					return blnProcessed;
				}
				if(MasterAdapter.ds.Tables.Contains(MasterTBName.sourceAutoNo)) {
					if(!sqlFinance.UpdateTable(MasterTBName.sourceAutoNo, ref MasterAdapter.adSourceAutoNo, ref MasterAdapter.ds)) {
						errMsg					= sqlFinance.GetErrorMsg;
						return blnProcessed;
					}
				}
				// Writes the customer total that InsertCB changed in MasterAdapter.ds.
				if(!sqlFinance.UpdateTable("CustAcct", ref MasterAdapter.adCustAcct, ref MasterAdapter.ds)) {
					errMsg					= sqlFinance.GetErrorMsg;
					return blnProcessed;
				}
				blnProcessed			= true;
			}	
			catch(Exception err) {
				// Returns false here after recording the message.
				errMsg = (err.Source + "\n" + err.Message);
				return blnProcessed;
			}
			return blnProcessed;
		}

		/// <summary>
		/// Releases the transaction from each adapter bound in UpdateAll, with the same null guard
		/// on the numbering adapter.
		/// </summary>
		public bool FreeTrans() {
			bool	blnProcessed			= false;

			try {
				ComSqlUtil.FreeTrans(ref CBAdapter.adCBBoth);
				ComSqlUtil.FreeTrans(ref CBAdapter.adCBHdr);
				ComSqlUtil.FreeTrans(ref CBAdapter.adCBItm);
				ComSqlUtil.FreeTrans(ref CBAdapter.adCBItmGL);
				ComSqlUtil.FreeTrans(ref CBAdapter.adCBJob);
				ComSqlUtil.FreeTrans(ref MasterAdapter.adSource);
				if(MasterAdapter.adSourceAutoNo != null) ComSqlUtil.FreeTrans(ref MasterAdapter.adSourceAutoNo);
				ComSqlUtil.FreeTrans(ref MasterAdapter.adCustAcct);
				blnProcessed			= true;
			}	
			catch(Exception err) {
				errMsg					= err.Source + "\n" + err.Message;
				blnProcessed			= false;
			}
			return blnProcessed;
		}

	}
}
