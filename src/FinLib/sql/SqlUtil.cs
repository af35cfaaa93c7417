/*
 * Static helpers for the finance modules: period-closed checks, document-number generation, master
 * lookups for accounts, tax and banks, outstanding-amount totals and print-flag updates. Most
 * methods read master tables cached in the shared MasterAdapter.ds. When a table is absent, they
 * load it through MasterOpenTb or sqlFinance.OpenTable before filtering it. Failures are reported
 * by the return value plus a message in the static sErrMsg, so callers read sErrMsg right after a
 * failed call. Numbering is split across several methods: GetNewDocNo builds a candidate,
 * GetCtrlNo reads date-keyed counters, IncreaseSourceCtrlNo advances counters in the cached rows,
 * and ChkDocNoPrimary and the four-argument GetNewDocNo loop until the database has no document
 * with the candidate number. Counter changes are made only in the dataset; no method here saves
 * them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Windows.Forms;

using ra.ce.fin.finMasterLib;
using ra.ce.common;
using ra.ce.common.ceSqlMethod;

namespace ra.ce.fin.finLib
{
	/// <summary>
	/// Summary description for SqlUtil.
	/// </summary>
	public class SqlUtil
	{
		
		/// <summary>
		/// One message slot shared by every method and every caller. Each failure path overwrites
		/// it, and success paths leave the previous text in place, so it only means something right
		/// after a call has reported failure (or after IsPeriodClose returned true).
		/// </summary>
		public static string sErrMsg = "";

		/// <summary>
		/// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
		/// becomes O''Neil; a null value becomes an empty string.
		/// </summary>
		private static string SqlLiteral(string value)
		{
			return value == null ? "" : value.Replace("'", "''");
		}

		/// <summary>
		/// Returns true when a save must be blocked. That happens when a Period row for the current
		/// branch spans docDate and has the module's closed flag set, when the count query fails,
		/// or when an exception is thrown. It returns false only when the query succeeded and
		/// counted zero rows.
		/// </summary>
		public static bool IsPeriodClose(string sModule, DateTime docDate)
		{
			// Starts as true so that the exception path also reports the period as closed.
			bool flag = true;
			try
			{
				// The date is written as dd/MMM/yyyy in the current culture, e.g. the fifth of
				// March becomes 05/Mar/ plus the four-digit year. The same text is used for both
				// bounds, so the row must satisfy std_date <= date <= end_date.
				string sqlPer = "Select count(*) From Period where std_date <= '" + docDate.ToString("dd/MMM/yyyy") + "' and end_date >= '" + docDate.ToString("dd/MMM/yyyy")
                  + "' and branch='" + Profile.pBranch + "' and ";
				
				// Each of the five module codes (AR, AP, CB, GL, BL) appends its own closed_XX = 1
				// condition to complete the WHERE clause that ends in "and ".
				switch (sModule)
				{
					case "AR":
						sqlPer = sqlPer + "closed_AR = 1";
						break;
					case "AP":
						sqlPer = sqlPer + "closed_AP = 1";
						break;
					case "CB":
						sqlPer = sqlPer + "closed_CB = 1";
						break;
					case "GL":
						sqlPer = sqlPer + "closed_GL = 1";
						break;
					case "BL":
						sqlPer = sqlPer + "closed_BL = 1";
						break;
				}
				int RecCount = 0;

				// A failed query counts as closed, so the caller refuses the save instead of
				// writing into a period whose state is unknown.
				if (!sqlFinance.ExecuteScalarNumRec(sqlPer, ref RecCount))
				{
					sErrMsg = sqlFinance.GetErrorMsg;
					return true;
				}
				// Any matching row means the module is closed for that date; more than one row
				// gives the same result.
				if (RecCount > 0)
				{
					sErrMsg = "This transaction period has been closed. You cannot save any record within these period." ;
                    return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				sErrMsg = ex.Source + "\n" + ex.Message;
				flag = true;
			}
			return flag;
		}

        /// <summary>
        /// Same logic as the DateTime overload, but docDate is inserted exactly as given, with only
        /// its quotes doubled. Its text must therefore be a date format the database accepts when
        /// comparing against std_date and end_date.
        /// </summary>
        public static bool IsPeriodClose(string sModule, string docDate)
        {
            bool flag = true;
            try
            {
                string sqlPer = "Select count(*) From Period where std_date <= '" + SqlLiteral(docDate) + "' and end_date >= '" + SqlLiteral(docDate)
                  + "' and branch='" + Profile.pBranch + "' and ";

                switch (sModule)
                {
                    case "AR":
                        sqlPer = sqlPer + "closed_AR = 1";
                        break;
                    case "AP":
                        sqlPer = sqlPer + "closed_AP = 1";
                        break;
                    case "CB":
                        sqlPer = sqlPer + "closed_CB = 1";
                        break;
                    case "GL":
                        sqlPer = sqlPer + "closed_GL = 1";
                        break;
                    case "BL":
                        sqlPer = sqlPer + "closed_BL = 1";
                        break;
                }
                int RecCount = 0;

                // Query failure and a positive count both return true with a message, matching the
                // DateTime overload.
                if (!sqlFinance.ExecuteScalarNumRec(sqlPer, ref RecCount))
                {
                    sErrMsg = sqlFinance.GetErrorMsg;
                    return true;
                }
                if (RecCount > 0)
                {
                    sErrMsg = "This transaction period has been closed. You cannot save any record within these period.";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// This function is used to check for an auto increment document no 
        /// </summary>
        /// <param name="code">Source Code to check against the source master file</param>
        /// <returns></returns>
        public static bool IsSourceAuto(string code)
        {
            // Looks up the Source row for this code and the current branch (Profile.pBranch) in
            // the cached table and returns its auto_no flag. bool.Parse requires the column text
            // to be True or False. A missing table, no matching row and an exception all give
            // false; only the exception path sets sErrMsg.
            bool rc = false;

            try
            {
                // The table is not loaded here; if it has not been opened yet, the source is
                // simply treated as not auto-numbered.
                if (MasterAdapter.ds.Tables.Contains(MasterTBName.Source) == true)
                {
                    // Only the first matching row is used if several share the code and branch.
                    DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Source].Select("code='" + code + "' AND branch='" + ra.ce.common.Profile.pBranch + "'");
                    if (dr.Length > 0)
                        rc = bool.Parse(dr[0]["auto_no"].ToString());
                    else
                        rc = false;
                }
                else
                    rc = false;

            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                rc = false;

            }


            return rc;

        } // end of IsSourceAuto

        /// <summary>
        /// Advances the document counter for a source in memory. Without a date_format, the counter
        /// is ctrl_no on the Source row itself. With a date_format, it is ctrl_no on a sourceAutoNo
        /// row keyed by today's year, the source and today's date rendered in that format. Returns
        /// true when the counter moved or when the source is not auto-numbered. Returns false when
        /// the code is not found, FindRec fails or an exception occurs.
        /// </summary>
        public static bool IncreaseSourceCtrlNo(string sourceCode)
        {
            // Holds true on success, despite its name, and is the value returned.
            bool bErr = false;
            DataRow drSrcAuto = null;			

            try
            {
                // Matched on code alone, without branch, so the first Source row with this code
                // from any cached branch is the one advanced.
                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Source].Select("code='" + sourceCode + "'");
                if (dr.Length > 0)
                {
                    // A source without auto numbering has no counter to move, and this counts as
                    // success.
                    if (!bool.Parse(dr[0]["auto_no"].ToString()))
                        return true;
                    else
                    {
                        string FormatDate = dr[0]["date_format"].ToString();
                        // An empty date_format means one running counter on the Source row;
                        // int.Parse throws (and is caught) if ctrl_no is not a whole number.
                        if (FormatDate == "")
                            dr[0]["ctrl_no"] = int.Parse(dr[0]["ctrl_no"].ToString()) + 1;
                        else
                        {
                            // The SourceAutoNo rows are loaded by GetCtrlNo, which GetNewDocNo
                            // calls before this whenever the source has a date format.
                            DataTable table = MasterAdapter.ds.Tables[MasterTBName.sourceAutoNo];
                            // Builds the same year/source/format key as GetCtrlNo. If the two
                            // filters ever differ, the counter read and the counter advanced would
                            // be different rows. Branch is not part of the filter.
                            if(! DataUtil.FindRec(ref drSrcAuto, table, "year1 = " + System.DateTime.Today.Year.ToString() + 
                                  " and source = '" + sourceCode + "' and format = '" + System.DateTime.Today.ToString(FormatDate) + "'"))
                            {
                                sErrMsg = DataUtil.errMsg;
                                return bErr;
                            }
                            // First number for this key. A new row starts at 1 and is added to the
                            // cached table as an Added row. Its pending change then stops
                            // GetCtrlNo from reloading the table and discarding it.
                            if (drSrcAuto == null)
                            {
                                drSrcAuto = MasterAdapter.ds.Tables[MasterTBName.sourceAutoNo].NewRow();
                                drSrcAuto["branch"] = Profile.pBranch;
                                drSrcAuto["year1"] = System.DateTime.Today.Year;
                                drSrcAuto["source"] = sourceCode;
                                drSrcAuto["format"] = System.DateTime.Today.ToString(FormatDate);
                                drSrcAuto["ctrl_no"] = 1;								
                                MasterAdapter.ds.Tables[MasterTBName.sourceAutoNo].Rows.Add(drSrcAuto);
                            }
                            else
                                // If any record exist for the this key ( year, source, format)
                                drSrcAuto["ctrl_no"] = ConvertUtil.ConvertObjToInt(drSrcAuto["ctrl_no"]) + 1;
                        }
                    }
                    bErr = true;
                }
                else
                    bErr = false;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                bErr = false;
            }

            return bErr;
        } // end of IncreaseSourceCtrlNo
        /// <summary>
        /// Returns through ctrlNo the next counter for today's date-format key without changing
        /// anything. A stored ctrl_no of 41 gives 42, and no row for the key gives 1. The method
        /// returns false if the table cannot be opened, FindRec fails or an exception occurs.
        /// </summary>
        public static bool GetCtrlNo(string branch,string sourceCode, string dateFormat, ref int ctrlNo)
        {
            bool bErr = false;
            string sqlSrcAuto = "";
            DataRow drSrcAuto = null;
		
            try	
            {
                // Numbers taken and not yet saved stay: the table is read again only when it holds none.
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.sourceAutoNo) || MasterAdapter.ds.Tables[MasterTBName.sourceAutoNo].GetChanges() == null)
                {
                    // The adapter is prepared first because OpenTable fills the SourceAutoNo table
                    // through MasterAdapter.adSourceAutoNo. Only rows for the given branch are
                    // read.
                    MasterAdapter.SetSourceAutoNoAd();
                    sqlSrcAuto="Select  branch, year1, source, format, ctrl_no from SourceAutoNo where branch = '" + SqlLiteral(branch) +"'";

                    if(!sqlFinance.OpenTable("SourceAutoNo",sqlSrcAuto,ref MasterAdapter.ds, ref MasterAdapter.adSourceAutoNo))
                    {
                        sErrMsg = sqlFinance.GetErrorMsg;
                        return bErr;
                    }
                }
			
                DataTable table = MasterAdapter.ds.Tables[MasterTBName.sourceAutoNo];

                // The filter omits branch and relies on the table holding only one branch's rows,
                // which is how it was loaded above.
                if(!DataUtil.FindRec(ref drSrcAuto, table, "year1 = " + System.DateTime.Today.Year.ToString() +
                    " and source = '" + sourceCode + "' and format = '" + System.DateTime.Today.ToString(dateFormat) + "'"))
                {
                    sErrMsg = DataUtil.errMsg;
                    return bErr;
                }
				
                if(drSrcAuto==null)
                    ctrlNo = 0;
                else 
                    ctrlNo = ConvertUtil.ConvertObjToInt(drSrcAuto["ctrl_no"]);
                
                // Both the no-row case and the found case add one here, so the result is always at
                // least 1 when the stored counters are not negative.
                ctrlNo = ctrlNo + 1;
                bErr = true;

            }
            catch(Exception ex)
            {
                sErrMsg = "GetCtrlNo\n" + ex.Source + "\n" + ex.Message;
                bErr = false;
            }
            return bErr;
        }

        /// <summary>
        /// Builds the next document number for a source as prefix, then today's date in date_format
        /// (if any), then the counter padded with zeros. Example: prefix INV, date_format yyMM,
        /// max_width 12 and counter 42 give 3+4+2=9, which is within 12. The counter is padded to
        /// 12-3-4=5 as 00042, giving INV + yyMM + 00042. The stored counter is not advanced here;
        /// IncreaseSourceCtrlNo does that.
        /// </summary>
        public static bool GetNewDocNo(ref string str, string sourceCode)
        {
            bool bErr = false;
            string prefix = "", dateFormat = "", aCtrlNo = "";
            int ctrlNo = 0, maxWidth = 0;
		
            try
            {
                // Matched on code and the current branch; GetNewDocNo1 matches on code only.
                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Source].Select("code='" + sourceCode + "' and branch='" + Profile.pBranch + "'");
                if (dr.Length > 0)
                {
                    // If document number not set auto increment
                    if (!bool.Parse(dr[0]["auto_no"].ToString()))
                        return true;
                    prefix = dr[0]["prefix"].ToString();
                    dateFormat = dr[0]["date_format"].ToString();
                    // max_width must parse as an integer, otherwise the exception path returns
                    // false.
                    maxWidth = int.Parse(dr[0]["max_width"].ToString());
                    if (dateFormat != "")
                    {
                        // With a date format, the counter comes from the date-keyed SourceAutoNo
                        // rows for the current branch rather than from the Source row.
                        if (!GetCtrlNo(Profile.pBranch, sourceCode, dateFormat, ref ctrlNo))
                            return bErr;
                    }
                    else
                        ctrlNo = int.Parse(dr[0]["ctrl_no"].ToString()) + 1;
                    aCtrlNo = ctrlNo.ToString();
                    // Widths are counted from the length of the date_format pattern text, so yyMM
                    // counts as 4 characters.
                    if (prefix.Length + dateFormat.Length + ctrlNo.ToString().Length > maxWidth)
                    {
                        sErrMsg = "Document No exceed max width " + maxWidth.ToString() + " been set.";
                        return false;
                    }
                    // PadLeft only adds zeros and never shortens, so the check above is what keeps
                    // the number within max_width.
                    if (dateFormat.Length > 0)
                        str = prefix + System.DateTime.Today.ToString(dateFormat) + aCtrlNo.PadLeft(maxWidth - prefix.Length - dateFormat.Length, '0');
                    else
                        str = prefix + aCtrlNo.PadLeft(maxWidth - prefix.Length - dateFormat.Length, '0');

                    bErr = true;
                }
                else
                    bErr = false;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                bErr = false;
            }

            return bErr;
        } // end of GetNewDocNo

        /// <summary>
        /// Builds a number with the same layout as GetNewDocNo, but always takes the counter from
        /// the Source row's ctrl_no, even when a date_format is set (the date text is still
        /// inserted). It also looks up the source by code alone, without branch.
        /// </summary>
        public static bool GetNewDocNo1(ref string str, string sourceCode)
        {
            bool bErr = false;
            string prefix = "", dateFormat = "", aCtrlNo = "";
            int ctrlNo = 0, maxWidth = 0;

            try
            {
                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Source].Select("code='" + sourceCode + "'");
                if (dr.Length > 0)
                {
                    // If document number not set auto increment
                    if (!bool.Parse(dr[0]["auto_no"].ToString()))
                        return true;
                    prefix = dr[0]["prefix"].ToString();
                    dateFormat = dr[0]["date_format"].ToString();
                    maxWidth = int.Parse(dr[0]["max_width"].ToString());
                    // Next number is the stored value plus one, e.g. ctrl_no 9 gives 10, padded to
                    // the width left after prefix and date pattern.
                    ctrlNo = int.Parse(dr[0]["ctrl_no"].ToString()) + 1;
                    aCtrlNo = ctrlNo.ToString();
                    if (prefix.Length + dateFormat.Length + ctrlNo.ToString().Length > maxWidth)
                    {
                        sErrMsg = "Document No exceed max width " + maxWidth.ToString() + " been set.";
                        return false;
                    }
                    if (dateFormat.Length > 0)
                        str = prefix + System.DateTime.Today.ToString(dateFormat) + aCtrlNo.PadLeft(maxWidth - prefix.Length - dateFormat.Length, '0');
                    else
                        str = prefix + aCtrlNo.PadLeft(maxWidth - prefix.Length - dateFormat.Length, '0');

                    bErr = true;
                }
                else
                    bErr = false;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                bErr = false;
            }

            return bErr;
        } // end of GetNewDocNo1

        /// <summary>
        ///  Check document no for primary. If document no is primary then return isPrimary as true else isPrimary as false.
        ///  If the document is not primary, system will replace the newDocNo with next No.
        /// </summary>
        /// <param name="branch">branch code</param>
        /// <param name="Source">Source Code</param>
        /// <param name="DocNo">Document No</param>
        /// <param name="vendor">Vendor Code</param>
        /// <param name="Module">Module</param>
        /// <param name="NewDocNo">New Document No for replacement</param>
        /// <param name="isPrimary">Prmiary</param>
        /// <returns></returns>
        public static bool ChkDocNoPrimary(string branch,string Source, string DocNo, string vendor, string Module, ref string NewDocNo, ref bool isPrimary)
        {
            // Checks whether DocNo is free in the table for the module. BL and AR use InvArBoth,
            // CB uses CBBoth, PJ and RJ use AdjHdr with type P or R, AP uses DMAPBoth, and GL and
            // AM use HGLHdr. The method returns true when the check finished and reports through
            // isPrimary whether DocNo itself was free. NewDocNo is set only when a different free
            // number replaced it.
            bool flag = false;
            string checkPrim = "";

            try
            {
                // This first query is used only on the path for sources without auto numbering;
                // the loop below rebuilds it for each candidate.
                switch (Module)
                {
                    case "BL":
                        checkPrim = "Select count(*) From InvArBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                             "' and doc_no ='" + SqlLiteral(DocNo) + "'";
                        break;
                    case "CB":
                        checkPrim = "Select count(*) From CBBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                             "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                        break;
                    case "AR":
                        checkPrim = "Select count(*) From InvArBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                         "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                        break;
                    case "PJ":
                        checkPrim = "Select count(*) From AdjHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                         "' and doc_no ='" + SqlLiteral(DocNo) + "' and type = 'P'";

                        break;
                    case "RJ":
                        checkPrim = "Select count(*) From AdjHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                         "' and doc_no ='" + SqlLiteral(DocNo) + "' and type = 'R'";

                        break;
                    case "AP":
                        checkPrim = "Select count(*) From DMAPBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                         "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                        break;
                    case "GL":
                        checkPrim = "Select count(*) From HGLHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                             "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                        break;
                    case "AM":
                        checkPrim = "Select count(*) From HGLHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                        "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                        break;

                }

                // For a source without auto numbering (or one not found in the cached Source
                // table), the user's number is checked once. ChkPrimary returning true is read as
                // "no document holds this number".
                if (!SqlUtil.IsSourceAuto(Source))
                {
                    if (!sqlFinance.ChkPrimary(checkPrim))
                    {
                        // If document no not primary and primary key restriction been set.

                        StdMsgBox.PrimaryKeyExist("Document No");
                        // The number is taken: the user is told through a message box, and the
                        // call still returns true so the caller can act on isPrimary.
                        isPrimary = false;
                        flag = true;
                    }
                    else
                    {
                        isPrimary = true;
                        flag = true;
                    }
                }
                else
                {
                    // For auto-numbered sources, the loop keeps trying numbers until one is free.
                    // There is no limit on the number of passes; it stops only on a free number or
                    // a failure.
                    bool exit = false;
                    string nextDocNo = DocNo;
                    while (!exit)
                    {
                        switch (Module)
                        {
                            case "BL":
                                checkPrim = "Select count(*) From InvArBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                     "' and doc_no ='" + SqlLiteral(nextDocNo) + "'";
                                break;
                            case "CB":
                                checkPrim = "Select count(*) From CBBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                     "' and doc_no ='" + SqlLiteral(nextDocNo) + "'";

                                break;
                            case "AR":
                                checkPrim = "Select count(*) From InvArBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                 "' and doc_no ='" + SqlLiteral(nextDocNo) + "'";

                                break;
                            case "RJ":
                                checkPrim = "Select count(*) From AdjHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                 "' and doc_no ='" + SqlLiteral(nextDocNo) + "' and type = 'R'";

                                break;
                            case "PJ":
                                checkPrim = "Select count(*) From AdjHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                 "' and doc_no ='" + SqlLiteral(nextDocNo) + "' and type = 'P'";

                                break;
                            case "AP":
                                checkPrim = "Select count(*) From DMAPBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                 "' and doc_no ='" + SqlLiteral(nextDocNo) + "'";

                                break;
                            case "GL":
                                checkPrim = "Select count(*) From HGLHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                     "' and doc_no ='" + SqlLiteral(nextDocNo) + "'";

                                break;
                            case "AM":
                                checkPrim = "Select count(*) From HGLHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                "' and doc_no ='" + SqlLiteral(nextDocNo) + "'";

                                break;

                        }

                        // The counter is advanced on every pass, including the pass where the
                        // candidate is free, so it ends equal to the number in use. Example: with
                        // a stored counter of 41, DocNo is built from 42. The first pass stores
                        // 42; if 42 is taken, GetNewDocNo builds 43. The second pass stores 43,
                        // and if 43 is free the loop exits.
                        if (!IncreaseSourceCtrlNo(Source))
                            return flag;

                        if (!sqlFinance.ChkPrimary(checkPrim))
                        {
                            // GetNewDocNo reads the counter just advanced above, so each new
                            // candidate is one higher than the last.
                            if (!GetNewDocNo(ref nextDocNo, Source))
                                return flag;
                        }
                        else
                        {
                            exit = true;
                            break;
                        }
                    }
                    // Same text means the first candidate was free; otherwise the replacement goes
                    // back through NewDocNo.
                    if (nextDocNo.Equals(DocNo))
                        isPrimary = true;
                    else
                    {
                        isPrimary = false;
                        NewDocNo = nextDocNo;
                    }
                    flag = true;
                }

            }
            catch (Exception ex)
            {
                // Errors here are shown in a message box rather than placed in sErrMsg.
                StdMsgBox.GeneralErr(ex.Source + "\n" + ex.Message, "ChkDocNoPrimary");
                flag = false;
            }
            return flag;

        } //end ChkDocNoPrimary

        /// <summary>
        /// This function is to get an auto increment document no
        /// </summary>
        /// <param name="branch">Branch Code</param>
        /// <param name="Source">Source Code</param>
        /// <param name="DocNo">Document No for return</param>
        /// <param name="Module">Indicates which module the document belongs</param>
        /// <returns>true if auto increment document no set successful</returns>
        public static bool GetNewDocNo(string branch, string Source, ref string DocNo, string Module)
        {
            // Generates a free document number for an auto-numbered source. It builds a candidate
            // with GetNewDocNo, then repeats the pass of advancing the counter and testing the
            // number until no document in the module's table has it. On success DocNo holds that
            // number, and the cached counter has been advanced to match it.
            bool flag = false;
            string checkPrim = "";

            try
            {
                // Unlike the two-argument GetNewDocNo, which returns true silently for such
                // sources, this overload refuses them with a message.
                if (!IsSourceAuto(Source))
                {
                    sErrMsg = "Source is not set to auto increment document no.";
                    return flag;
                }
                bool exit = false;
                // The first candidate is built before the loop because the loop only tests and
                // replaces an existing number.
                if (!GetNewDocNo(ref DocNo, Source))
                    return flag;

                while (!exit)
                {
                    // Table choice matches ChkDocNoPrimary for the seven module codes listed here.
                    switch (Module)
                    {
                        case "BL":
                            checkPrim = "Select count(*) From InvArBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                 "' and doc_no ='" + SqlLiteral(DocNo) + "'";
                            break;
                        case "CB":
                            checkPrim = "Select count(*) From CBBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                 "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                            break;
                        case "AR":
                            checkPrim = "Select count(*) From InvArBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                             "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                            break;
                        case "RJ":
                            checkPrim = "Select count(*) From AdjHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                             "' and doc_no ='" + SqlLiteral(DocNo) + "' and type = 'R'";

                            break;
                        case "PJ":
                            checkPrim = "Select count(*) From AdjHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                             "' and doc_no ='" + SqlLiteral(DocNo) + "' and type = 'P'";

                            break;
                        case "AP":
                            checkPrim = "Select count(*) From DMAPBoth Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                             "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                            break;
                        case "GL":
                            checkPrim = "Select count(*) From HGLHdr Where branch='" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(Source) +
                                 "' and doc_no ='" + SqlLiteral(DocNo) + "'";

                            break;

                    }

                    // Advancing before the check keeps the stored counter equal to the candidate
                    // being tested, as in ChkDocNoPrimary.
                    if (!IncreaseSourceCtrlNo(Source))
                        return flag;

                    if (!sqlFinance.ChkPrimary(checkPrim))
                    {
                        if (!GetNewDocNo(ref DocNo, Source))
                            return flag;
                    }
                    else
                    {
                        // A free number ends the loop; the break leaves at once, so setting exit
                        // is not what stops it.
                        exit = true;
                        break;
                    }
                }
                flag = true;
            }
            catch (Exception ex)
            {
                StdMsgBox.GeneralErr(ex.Source + "\n" + ex.Message, "GetNewDocNo"); 
                flag = false;
            }
            return flag;

        } //end GetNewDocNo

        // This function is to retrieve document type from source 
        public static string GetDocType(string SourceCode)
        {
            // Returns D or C for sources with doc_ctrl set, taken from the first character of
            // doc_type: D stays D and any other letter gives C. Sources without doc_ctrl give I.
            // An unknown source gives an empty string. An empty doc_type makes Substring throw,
            // which is caught, leaves the result empty and sets sErrMsg.
            string rc = "";
            try
            {
                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Source].Select("code='" + SourceCode + "'");
                if (dr.Length > 0)
                {
                    if (bool.Parse(dr[0]["doc_ctrl"].ToString()))
                        if (dr[0]["doc_type"].ToString().Substring(0, 1) == "D")
                            rc = "D";
                        else
                            rc = "C";
                    else
                        rc = "I";
                }
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
            }
            return rc;
        }

        // This function is used to check whether Account transaction need to be approved or not
        public static bool SourceNeedApproved(string SourceCode)
        {
            // Returns the source's approve flag. An unknown source or a parse failure gives false;
            // only the failure sets sErrMsg.
            bool rc = false;
            try
            {
                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Source].Select("code='" + SourceCode + "'");
                if (dr.Length > 0)
                {
                    if (bool.Parse(dr[0]["approve"].ToString()))
                        rc = true;
                    else
                        rc = false;
                }
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
            }
            return rc;
        }

        /// <summary>
        /// Check whether Sales Code has tax or not
        /// </summary>
        /// <param name="SalesCode"></param>
        /// <returns></returns>
        public static bool IsSaleTax(ref double dTax, string SalesCode)
        {
            // Returns the sales code's any_tax flag. When the rate is above zero, it also sets
            // dTax as a fraction. Rounding to two places happens on the percentage before
            // dividing, e.g. 6.456 becomes 6.46 and then 0.0646. dTax is left unchanged when there
            // is no tax or the rate is zero.
            bool rc = false;
            try
            {
                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.SaleCode].Select("code='" + SalesCode + "'");
                if (dr.Length > 0)
                {
                    if (bool.Parse(dr[0]["any_tax"].ToString()))
                    {
                        rc = true;
                        if (double.Parse(dr[0]["tax_rate"].ToString()) > 0)
                            dTax = Math.Round(double.Parse(dr[0]["tax_rate"].ToString()), 2) / 100;
                    }
                    else
                        rc = false;
                }
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
            }
            return rc;
        }

        /// <summary>
        /// Retrieve the Customer GL code.
        /// </summary>
        /// <param name="CustCode">Customer Code</param>
        /// <param name="GLCode">Retrieve Gl Code</param>
        /// <param name="GLDesc">Retrieve GL Code Descrption</param>
        /// <returns></returns>
        public static bool GetCustAcctInfo(string CustCode, ref string GLCode, ref string GLDesc)
        {
            // Finds the customer's control account and its chart description. The Customer table
            // is loaded for the current branch if absent. The result is GetChartDesc's result, so
            // GLCode is set even when the chart lookup then fails.
            bool rc = false;
            try
            {
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.Customer))
                {
                    if (!MasterOpenTb.Customer(Profile.pBranch))
                    {
                        sErrMsg = MasterOpenTb.errMsg;
                        return rc;
                    }
                }

                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Customer].Select("code='" + CustCode + "'");
                if (dr.Length > 0)
                {
                    GLCode = dr[0]["ctrl_acct"].ToString();
                    rc = GetChartDesc(GLCode, ref GLDesc);
                }
                else
                    sErrMsg = "Invalid Customer Code " + CustCode;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                rc = false;
            }
            return rc;
        }
        /// <summary>
        /// Sets GLDesc from the Chart row with this code. The chart for the current branch is
        /// loaded only when the table is missing from the dataset; an already cached table is not
        /// refreshed here. An unknown code returns false with a message.
        /// </summary>
        public static bool GetChartDesc(string GLCode, ref string GLDesc)
        {
            bool rc = false;
            try
            {
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.Chart))
                {
                    MasterAdapter.SetChartAdapter();
                    string sqlCaption = "Select * from Chart where branch = '" + Profile.pBranch + "'";
                    if (!sqlFinance.OpenTable(MasterTBName.Chart, sqlCaption, ref MasterAdapter.ds, ref MasterAdapter.adChart))
                    {
                        sErrMsg = sqlFinance.GetErrorMsg;
                        return rc;
                    }
                }

                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Chart].Select("code='" + GLCode + "'");
                if (dr.Length > 0)
                {
                    GLDesc = dr[0]["descr"].ToString();
                    rc = true;
                }
                else
                    sErrMsg = "Invalid GL Code " + GLCode;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                rc = false;
            }
            return rc;
        }
        public static bool GetVendorAcctInfo(string VendorCode, ref string GLCode, ref string GLDesc)
        {
            // Same pattern as GetCustAcctInfo for vendors. If absent, the Vendor table is loaded
            // for the current branch directly through its adapter and OpenTable.
            bool rc = false;
            try
            {
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.Vendor))
                {
                    MasterAdapter.SetVendorAdapter();
                    string sqlCaption = "Select * from Vendor where branch = '" + Profile.pBranch + "'";
                    if (!sqlFinance.OpenTable(MasterTBName.Vendor, sqlCaption, ref MasterAdapter.ds, ref MasterAdapter.adVendor))
                    {
                        sErrMsg = sqlFinance.GetErrorMsg;
                        return rc;
                    }
                }

                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Vendor].Select("code='" + VendorCode + "'");
                if (dr.Length > 0)
                {
                    GLCode = dr[0]["ctrl_acct"].ToString();
                    rc = GetChartDesc(GLCode, ref GLDesc);
                }
                else
                    sErrMsg = "Invalid Vendor Code " + VendorCode;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                rc = false;
            }
            return rc;
        }

        public static bool GetBankAcctInfo(string BankCode, string AcctNo, ref string GLCode, ref string GLDesc)
        {
            // The bank row must match both the bank code and the account number. A miss reports
            // only the bank code in the message.
            bool rc = false;
            try
            {
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.BankDetail))
                {
                    MasterAdapter.SetBankDetailAdapter();
                    string sqlCaption = "Select * from BankDetail where branch = '" + Profile.pBranch + "'";
                    if (!sqlFinance.OpenTable(MasterTBName.BankDetail, sqlCaption, ref MasterAdapter.ds, ref MasterAdapter.adBankDetail))
                    {
                        sErrMsg = sqlFinance.GetErrorMsg;
                        return rc;
                    }
                }

                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.BankDetail].Select("code='" + BankCode + "' and acct_no = '" + AcctNo + "'");
                if (dr.Length > 0)
                {
                    GLCode = dr[0]["ctrl_acct"].ToString();
                    rc = GetChartDesc(GLCode, ref GLDesc);
                }
                else
                    sErrMsg = "Invalid Bank Code " + BankCode;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                rc = false;
            }
            return rc;
        }
        public static bool ChkDocExist(string branch,string sql, string source, ref string doc)
        {
            // Returns true only when no document with this branch, source and number exists; an
            // existing document returns false with a message. sql is the start of a statement,
            // such as a select from a table. This method appends the WHERE clause, so sql must not
            // already contain one.
            bool rc = false;
            bool docExist = false;
            try
            {
                string sqlDoc = sql + " where branch = '" + SqlLiteral(branch) + "' and source = '" + SqlLiteral(source) + "' and doc_no = '" + SqlLiteral(doc) + "'";
                if (!sqlFinance.RecordExist(sqlDoc, ref docExist))
                {
                    sErrMsg = sqlFinance.GetErrorMsg;
                    return rc;
                }

                if (docExist)
                {
                    sErrMsg = "Documents No Exist.";
                    return rc;
                }

                rc = true;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                rc = false;
            }

            return rc;
        }
        /// <summary>
        /// Return source title ( For AR Outstanding Printing)
        /// </summary>
        /// <param name="str">title to return</param>
        /// <param name="sourceCode">Source Code</param>
        /// <returns></returns>
        public static bool GetDocTitle(ref string str, string sourceCode)
        {
            // Sets str to the source's doc_title when the title is not empty and returns true.
            // DBNull.Value.ToString() is an empty string, so both conditions test for empty text.
            // A missing source or empty title returns false without setting sErrMsg.
            bool bErr = false;

            try
            {
                DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Source].Select("code='" + sourceCode + "'");
                if (dr.Length > 0)
                {
                    if (dr[0]["doc_title"].ToString() != System.DBNull.Value.ToString() && dr[0]["doc_title"].ToString() != "")
                    {
                        str = dr[0]["doc_title"].ToString();
                        bErr = true;
                    }
                }
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                bErr = false;
            }

            return bErr;
        } // end of GetDocTitle

        /// <summary>
        /// Check whether customer monthly billing enable or not
        /// </summary>
        /// <param name="CustCode">Customer Code</param>
        /// <returns>true if enable billing</returns>
        public static bool CustIsmthlyBill(string branch,string CustCode, ref bool bMthBill)
        {
            // Reports the customer's mthly_bill flag through bMthBill. The Customer table is
            // loaded for the current branch if absent, and if that load fails the method returns
            // false without setting sErrMsg. The lookup is by code only.
            bool bErr = false;

            try
            {
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.Customer))
                {
                    if (!MasterOpenTb.Customer(Profile.pBranch))
                        return bErr;
                }
                DataRow drCust = null;

                if(!DataUtil.FindRec(ref drCust, MasterAdapter.ds.Tables[MasterTBName.Customer], "code = '" + CustCode + "'"))
                {
                    sErrMsg = DataUtil.errMsg;
                    return bErr;
                }

                if(drCust == null)
                {
                    sErrMsg = "Unable to find this customer record in CustomerTb.";
                    return bErr;
                }

                bMthBill = ConvertUtil.ConvertObjToBool(drCust["mthly_bill"]);
                bErr = true;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                bErr = false;
            }
            return bErr;
        }

        /// <summary>
        ///  Check pre-printed cheque no duplicated.
        /// </summary>
        /// <param name="cheqNo">Pre-print cheque no</param>
        /// <param name="bPrim">Primary. If yes return true. Else false</param>
        /// <returns></returns>
        public static bool IsCheckNoPrim(string sBranch, string sBank, string sAcct, string sCheque, string cbSource, string cbDoc, ref bool bPrim)
        {
            // Checks whether a cheque number is already used for the same branch, bank and
            // account. bPrim is true when no row uses it, or when exactly one row does and that
            // row is the current document (same source and doc_no). One other document, or two or
            // more rows, give false. The return value only says whether the query ran.
            bool bErr = false;
            DataSet ds = new DataSet();
            string sqlCb = "";

            try
            {
                // The FV application setting decides whether PayTo_Type is also selected. The
                // result below reads only source and doc_no, so either query gives the same
                // answer.
                if (System.Configuration.ConfigurationSettings.AppSettings["FV"] == "IXVOVAN")
                {
                    sqlCb = "Select branch, source, doc_no, cb_type, batch_no, trx_date, doc_date, trx_type, pay_type, cust_code, bank_code, acct_no, cheque_no, cheque_date, "
                       + " bank_slip, cust_bank, curr, rate, amount, bank_chgr, bank_chgr_code, remark, completed, created_by, bank_recon, stmt_year, stmt_mth, posted, "
                       + " fr_module, preprint_no, printed, status, PayTo_Type "
                       + "from CBBoth where branch = '" + SqlLiteral(sBranch) + "' and bank_code = '" + SqlLiteral(sBank) + "' and acct_no = '" + SqlLiteral(sAcct) + "' and cheque_no = '" + SqlLiteral(sCheque) + "'";
                }
                else
                {
                    sqlCb = "Select branch, source, doc_no, cb_type, batch_no, trx_date, doc_date, trx_type, pay_type, cust_code, bank_code, acct_no, cheque_no, cheque_date, "
                        + " bank_slip, cust_bank, curr, rate, amount, bank_chgr, bank_chgr_code, remark, completed, created_by, bank_recon, stmt_year, stmt_mth, posted, "
                        + " fr_module, preprint_no, printed, status "
                        + "from CBBoth where branch = '" + SqlLiteral(sBranch) + "' and bank_code = '" + SqlLiteral(sBank) + "' and acct_no = '" + SqlLiteral(sAcct) + "' and cheque_no = '" + SqlLiteral(sCheque) + "'";
                }

                // A fresh local DataSet is used, so this query does not touch the shared
                // MasterAdapter.ds.
                if (!sqlFinance.OpenTable("CBBoth", sqlCb, ref ds))
                {
                    sErrMsg = sqlFinance.GetErrorMsg;
                    return bErr;
                }

                // Zero rows means the cheque number is unused in this bank account.
                if (ds.Tables["CBBoth"].Rows.Count == 0)
                {
                    // If no duplicate record exist
                    bPrim = true;
                    bErr = true;
                }
                else
                {
                    // Duplicated record exist, check whether the duplicate record belong to current record.
                    if (ds.Tables["CBBoth"].Rows.Count == 1 && ds.Tables["CBBoth"].Rows[0]["source"].ToString() == cbSource &&
                        ds.Tables["CBBoth"].Rows[0]["doc_no"].ToString() == cbDoc)
                    {
                        bPrim = true;
                        bErr = true;
                    }
                    else
                    {
                        bPrim = false;
                        bErr = true;
                    }
                }
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                bErr = false;
            }
            finally
            {
                ds = null;
            }
            return bErr;
        }

        /// <summary>
        /// Update customer outstanding amount in CustAcct
        /// </summary>
        /// <param name="sBranch">Branch Code for filter</param>
        /// <param name="sCust">Customer Code for filter</param>
        /// <param name="dOldAmt">Old Trx Amount</param>
        /// <param name="dNewAmt">New Trx Amount</param>
        /// <param name="ds">Dataset to reterive after update</param>
        /// <returns></returns>
        public static bool UpdateCustAcctTtlOut(string sBranch, string sCust, double dOldAmt, double dNewAmt, ref DataSet ds)
        {
            bool bErr = false;
            string sqlSrc = "";
            DataSet dsCustAcct = new DataSet();
            DataRow drCust = null;
            
            try
            {
                sqlSrc = "Select branch, code, roc_no, terms_code, ctrl_acct, credit_limit, overdue, open_bf, mthly_bill, add1, add2, add3, add4, cust_ref_code, show_ref, total_out, "
                     + " url, "
                     + " update_on, update_by, used_bill_addr "
                     + "from CustAcct where branch = '"
                     + SqlLiteral(sBranch) + "' and code = '" + SqlLiteral(sCust) + "'";

                // The adapter is prepared before OpenTable so that the caller can later save the
                // changed row through the same adapter.
                MasterAdapter.SetCustAcctAd();

                if (!sqlFinance.OpenTable("CustAcct", sqlSrc, ref ds, ref MasterAdapter.adCustAcct))
                {
                    sErrMsg = "OpenCustAcctTb\n" + sqlFinance.GetErrorMsg;
                    return bErr;
                }

                if (ds.Tables["CustAcct"].Rows.Count > 0)
                {
                    double dTtl = 0;
                    drCust = ds.Tables["CustAcct"].Rows[0];
                    if (drCust != null)
                        dTtl = ConvertUtil.ConvertStrToDouble(drCust["total_out"].ToString());
                    // Removing the old amount before adding the new one lets an edited transaction
                    // replace its earlier effect instead of adding to it twice.
                    drCust["total_out"] = dTtl - dOldAmt + dNewAmt;
                }

                bErr = true;
            }
            catch (Exception ex)
            {
                sErrMsg = "UpdateCustAcctTtlOut\n" + ex.Source + "\n" + ex.Message;
                bErr = false;
            }

            return bErr;
        }

        /// <summary>
        /// update Vendor total outstanding amount in Vendor master
        /// </summary>
        /// <param name="sBranch">Branch Code for filter</param>
        /// <param name="sVen">Vendor Code for filter</param>
        /// <param name="dOldAmt">Old Amt to minus from total amt</param>
        /// <param name="dNewAmt">New Amt to add from total amt</param>
        /// <returns></returns>
        public static bool UpdateVenTtlOut(string sBranch, string sVen, double dOldAmt, double dNewAmt)
        {
            bool bErr = false;
            DataRow dr = null;

            try
            {
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.Vendor))
                {
                    if (!MasterOpenTb.Vendor(sBranch))
                    {
                        sErrMsg = MasterOpenTb.errMsg;
                        return bErr;
                    }
                }

                if (!DataUtil.FindRec(ref dr, MasterAdapter.ds.Tables[MasterTBName.Vendor], "branch = '" + sBranch + "' AND code = '" + sVen + "'"))
                {
                    sErrMsg = DataUtil.errMsg;
                    return bErr;
                }

                if (dr == null)
                {
                    sErrMsg = "Unable to find vendor " + sVen;
                    return bErr;
                }
                // Example: total_out 5000, old amount 800 and new amount 650 give 4850.
                dr["total_out"] = ConvertUtil.ConvertObjToDouble(dr["total_out"]) - dOldAmt + dNewAmt;

                bErr = true;
            }
            catch (Exception ex)
            {
                sErrMsg = "UpdateVendorTtlOut\n" + ex.Source + "\n" + ex.Message;
                bErr = false;
            }

            return bErr;

        }

        /// <summary>
        /// Calculate account receivable outstanding amount for, source ART, ARN, BMO, BMN, FGT and IN
        /// Because their doc_type = 'I'
        /// </summary>
        /// <param name="sBranch">Branch Code for filter</param>
        /// <param name="sCust">Customer Code for filter</param>
        /// <param name="iDays">Days For Aging</param>
        /// <param name="dAmount">AR outstanding amount to return</param>
        /// <returns></returns>
        public static bool CalcAROutstand(string sBranch, string sCust, int iDays, ref double dAmount)
        {
            bool bErr = false;
            DataSet ds = new DataSet();
            DataRow dr = null;
            string sqlSrc = "";
            string srcCode = "", docNo = "";
            DateTime dDate;
            double TtlCNAmt = 0, dNoteAmt = 0, dOpenAmt= 0;

            try
            {
                // GetDocType below needs the cached Source table. If it cannot be loaded, the
                // method returns false without a message.
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.Source))
                {
                    if (!MasterOpenTb.Source(Profile.pBranch))
                        return bErr;
                }
                // Selects rows that are not fully paid (full_paid_on null) where the document is
                // type I, or is another type whose note_amt is zero.
                sqlSrc = "Select  branch, doc_no, batch_no, trx_type, inv_type, doc_type, cust_code, trx_date, doc_date, curr, rate, amount, note_amt, paid_amt, ref_no, approved, "
                   + " printed, full_paid_on, paid, statistic, is_draft, inv_is_draft, is_dispute, fr_module, bil_posted, ar_posted, cancel, status, preprint_no, is_cms, "
                   + " source "
                   + " from InvArBoth WHERE branch = '" + SqlLiteral(sBranch) + "' AND cust_code = '" + SqlLiteral(sCust) + "'"
                   + " AND ((doc_type = 'I') OR (doc_type <> 'I' and note_amt = 0)) "
                   + "AND full_paid_on is null";

                if (!sqlFinance.OpenTable("InvArBoth", sqlSrc, ref ds, ref MasterAdapter.adGeneral))
                {
                    StdMsgBox.GeneralErr(sqlFinance.GetErrorMsg, "InvArBoth");
                    return false;
                }


                for (int i = 0; i < ds.Tables["InvArBoth"].Rows.Count; i++)
                {
                    dr = ds.Tables["InvArBoth"].Rows[i];
                    srcCode = dr["source"].ToString();
                    docNo = dr["doc_no"].ToString();
                    dDate = ConvertUtil.ConvertObjToDateTime(dr["doc_date"]);

                    TtlCNAmt = 0;
                    // For sources whose type is I, only InvArOrgDoc rows with is_open null or zero
                    // are summed; for other sources every related row up to today is summed.
                    if (GetDocType(srcCode).Equals("I"))
                    {
                        // Now get the original amt from
                        sqlSrc = "Select sum(rate * amount) from InvArOrgDoc WHERE branch = '" + SqlLiteral(sBranch) + "'"
                          + " and inv_source = '" + SqlLiteral(srcCode) + "' and inv_doc = '" + SqlLiteral(docNo)
                          + "' and (is_open is null or is_open = 0) and note_doc_date <= '"
                          + DateTime.Today.Date.ToString("dd/MMM/yy") + "'";
                    }
                    else
                    {
                        sqlSrc = "Select sum(rate * amount) from InvArOrgDoc WHERE branch = '" + SqlLiteral(sBranch) + "'"
                                + " and inv_source = '" + SqlLiteral(srcCode) + "' and inv_doc = '" + SqlLiteral(docNo)
                                + "' and note_doc_date <= '"
                                + DateTime.Today.Date.ToString("dd/MMM/yy") + "'";
                    }

                    if (!sqlFinance.ExecuteScalar(sqlSrc, ref TtlCNAmt))
                    {
                        StdMsgBox.GeneralInformation(sqlFinance.GetErrorMsg, "InvArOrgDoc");
                        return bErr;
                    }
                    // The adjusted amount is written only into the local dataset copy of the row
                    // and is never saved.
                    dr["amount"] = ConvertUtil.ConvertObjToDouble(dr["amount"]) + TtlCNAmt;
                    // The row counts only when FinUtil.getMonthDate, given doc_date and today as
                    // text, returns a value no greater than iDays.
                    if (FinUtil.getMonthDate(dDate.ToString(), System.DateTime.Today.ToString()) <= iDays)
                        dAmount = dAmount + ConvertUtil.ConvertStrToDouble(dr["amount"].ToString());
                }

                // If any open apply in other source
                if (!CalcTtlApplyOpen(sBranch, sCust, ref dOpenAmt)) return bErr;

                // If any misc apply
                if (!CalcTtlMisc(sBranch, sCust, ref dNoteAmt)) return bErr;

                dAmount = dAmount - dOpenAmt - dNoteAmt;
                bErr = true;
            }
            catch (Exception ex)
            {
                sErrMsg = "CalcAROutstand\n" + ex.Source + "\n" + ex.Message;
                bErr = false;
            }

            return bErr;
        }


        /// <summary>
        /// This function is to sum up all the open type apply to AR. this include apply cheque ,apply receipt ...etc.
        /// </summary>
        /// <param name="sBranch">Branch Code for filter</param>
        /// <param name="sCust">Customer Code for filter</param>
        /// <param name="dOpenAmt">Accumulated open amount to return</param>
        /// <returns></returns>
        public static bool CalcTtlApplyOpen(string sBranch, string sCust, ref double dOpenAmt)
        {
            // Adds to dOpenAmt the unapplied part of each open-type (trx_type O) cash-book
            // document for the customer. It does not reset dOpenAmt first. For each document, the
            // unapplied part is rate times amount, minus the item amounts times the header rate
            // from both HCBItm and CBItm. Example: rate 1 and amount 1000, with items of 400 and
            // 250, add 350.
            bool bErr = false;
            DataSet ds = new DataSet();
            string srcCode = "", docNo = "";
            DateTime docDate;
            string sqlOpen = "";
            double TtlCBAmt = 0, dGLAmt = 0, dCurrAmt = 0;

            try
            {
                sqlOpen = "SELECT branch,source, doc_no, doc_date, cust_code, rate ,amount FROM CBBoth WHERE branch = '" + SqlLiteral(sBranch) + "'"
                        + " AND cust_code = '" + SqlLiteral(sCust) + "' AND trx_type = 'O'";
                if (!sqlFinance.OpenTable("CBBoth", sqlOpen, ref ds))
                {
                    StdMsgBox.GeneralErr(sqlFinance.GetErrorMsg, "CBBoth");
                    return bErr;
                }

                TtlCBAmt = 0;
                for (int i = 0; i < ds.Tables["CBBoth"].Rows.Count; i++)
                {
                    dGLAmt = 0;
                    dCurrAmt = 0;
                    srcCode = ds.Tables["CBBoth"].Rows[i]["source"].ToString();
                    docNo = ds.Tables["CBBoth"].Rows[i]["doc_no"].ToString();
                    docDate = ConvertUtil.ConvertObjToDateTime(ds.Tables["CBBoth"].Rows[i]["doc_date"]);
                    // Assigned fresh for every document, so nothing from an earlier row is carried
                    // into this one.
                    TtlCBAmt = ConvertUtil.ConvertObjToDouble(ds.Tables["CBBoth"].Rows[i]["rate"]) * ConvertUtil.ConvertObjToDouble(ds.Tables["CBBoth"].Rows[i]["amount"]);

                    // First check whether any local currency had been tighten
                    // and also verify against the transaction is tightened fully in local and forgn.
                    sqlOpen = "SELECT SUM(HCBItm.amount * CBBoth.rate) AS amount FROM HCBItm LEFT OUTER JOIN "
                            + " CBBoth ON HCBItm.branch = CBBoth.branch AND HCBItm.source = CBBoth.source AND "
                            + " HCBItm.doc_no = CBBoth.doc_no WHERE (HCBItm.branch = '" + SqlLiteral(sBranch) + "') AND "
                            + " (HCBItm.source = '" + SqlLiteral(srcCode) + "') AND (HCBItm.doc_no = '" + SqlLiteral(docNo) + "')";

                    // Both item queries join back to CBBoth to apply the header's exchange rate to
                    // each item amount.
                    if (!sqlFinance.ExecuteScalar(sqlOpen, ref dGLAmt))
                    {
                        StdMsgBox.GeneralErr(sqlFinance.GetErrorMsg, "GetTightYTDAmt");
                        return bErr;
                    }

                    sqlOpen = "SELECT SUM(CBItm.amount * CBBoth.rate) AS amount FROM CBItm LEFT OUTER JOIN "
                             + " CBBoth ON CBItm.branch = CBBoth.branch AND CBItm.source = CBBoth.source AND "
                             + " CBItm.doc_no = CBBoth.doc_no WHERE (CBItm.branch = '" + SqlLiteral(sBranch) + "') AND "
                             + " (CBItm.source = '" + SqlLiteral(srcCode) + "') AND (CBItm.doc_no = '" + SqlLiteral(docNo) + "')";

                    if (!sqlFinance.ExecuteScalar(sqlOpen, ref dCurrAmt))
                    {
                        StdMsgBox.GeneralErr(sqlFinance.GetErrorMsg, "GetTightCurrAmt");
                        return bErr;
                    }

                    // Subtracts both item totals, so items in either table reduce the open amount.
                    dOpenAmt = dOpenAmt + (TtlCBAmt - (dGLAmt + dCurrAmt));
                }

                bErr = true;
            }
            catch (Exception ex)
            {
                sErrMsg = "CalcTtlApplyOpen\n" + ex.Source + "\n" + ex.Message;
                bErr = false;
            }
            return bErr;
        }

        /// <summary>
        /// This function used to calculate all the Misc apply to that particular customer
        /// </summary>
        /// <param name="sBranch">Branch Code for filter</param>
        /// <param name="sCust">Customer Code for filter</param>
        /// <param name="dMiscAmt">Misc amount apply in cash book.</param>
        /// <returns></returns>
        public static bool CalcTtlMisc(string sBranch, string sCust, ref double dMiscAmt)
        {
            // Sets dMiscAmt to the sum of rate times amount over misc-type (trx_type M) cash-book
            // rows for the customer. Unlike the other totals, it resets dMiscAmt to zero first.
            bool bErr = false;
            DataSet ds = new DataSet();

            try
            {
                string sqlOpen = "Select Sum(amount * rate) As TtlCBAmt FROM CBBoth WHERE branch = '" + SqlLiteral(sBranch) + "' and cust_code = '"
                   + SqlLiteral(sCust) + "' and trx_type='M'";

                if (!sqlFinance.OpenTable("CBBothMisc", sqlOpen, ref ds, ref MasterAdapter.adGeneral))
                {
                    StdMsgBox.GeneralErr(sqlFinance.GetErrorMsg, "CBBothMisc");
                    return false;
                }

                dMiscAmt = 0;
                // The aggregate query yields a single row, so this loop adds that one total.
                for (int i = 0; i < ds.Tables["CBBothMisc"].Rows.Count; i++)
                    dMiscAmt = dMiscAmt + ConvertUtil.ConvertObjToDouble(ds.Tables["CBBothMisc"].Rows[i]["TtlCBAmt"]);
                bErr = true;
            }
            catch (Exception ex)
            {
                sErrMsg = "CalcTtlMisc\n" + ex.Source + "\n" + ex.Message;
                bErr = false;
            }

            return bErr;
        }

        /// <summary>
        /// Update print data (Printed, PrePrint) for AR and AP
        /// </summary>
        /// <param name="drsHdr">Header to print</param>
        /// <param name="printOpt">true - preprint. Flase - Pprint</param>
        /// <param name="tableName">Table Name to updtae </param>
        /// <returns></returns>
        public static bool UpdatePrintData(DataRow[] drsHdr, bool printOpt, string tableName)
        {
            // When printOpt is true, it copies each header row's printed and preprint_no values to
            // tableName, matched by doc_no, source and branch. Each row is its own UPDATE, and the
            // first failure stops the loop with earlier updates already applied. When printOpt is
            // false, nothing is written and true is returned. tableName is inserted into the
            // statement as given.
            bool bErr = false;

            try
            {
                if (printOpt)
                {
                    string doc = "";
                    string source = "";
                    string branch = "";
                    for (int i = 0; i < drsHdr.Length; i++)
                    {
                        doc = drsHdr[i]["doc_no"].ToString();
                        source = drsHdr[i]["source"].ToString();
                        branch = drsHdr[i]["branch"].ToString();
                        DateTime docDate = ConvertUtil.ConvertObjToDateTime(drsHdr[i]["doc_date"]);
                        string date = docDate.ToString("dd/MMM/yyyy");
                        // printed and preprint_no are converted to integers from their text before
                        // being written.
                        string sql = "update " + tableName + " set printed = " + ConvertUtil.ConvertStrToInt(drsHdr[i]["printed"].ToString()) + " , preprint_no ="
                        + ConvertUtil.ConvertStrToInt(drsHdr[i]["preprint_no"].ToString()) + " WHERE doc_no ='" + SqlLiteral(doc) + "' and source ='" + SqlLiteral(source) + "' and branch ='" + SqlLiteral(branch) + "' ";
                        if (!sqlFinance.ExecuteNonQuery(sql))
                            return false;
                    }
                }


                bErr = true;
            }
            catch (Exception ex)
            {
                StdMsgBox.GeneralErr(ex.Source + "\n" + ex.Message, "UpdatePrintData");
                bErr = false;
            }
            return bErr;
        }

        /// <summary>
        /// This function is used to check whether cheque had exceeded limit of a bank code.
        /// </summary>
        /// <param name="bankCode">Bank Code</param>
        /// <param name="chequeAmt">Due Payable Amount</param>
        /// <param name="exceedLimit">True = exceed, Fals = Not exceeded</param>
        /// <returns></returns>
        public static bool ExceedChequeLimit(string branch, string bankCode, double chequeAmt, ref bool exceedLimit)
        {
            // Sets exceedLimit to true only when the bank has is_limit set and its cheque_limit is
            // below chequeAmt. An amount equal to the limit does not exceed it: with a limit of
            // 5000, 5000 gives false and 5000.01 gives true. The Bank table is loaded for the
            // given branch if absent, and the lookup is by code only.
            bool bErr = false;
            DataRow dr = null;

            try
            {
                
                if (!MasterAdapter.ds.Tables.Contains(MasterTBName.Bank))
                {
                    if (!MasterOpenTb.Bank(branch))
                    {
                        sErrMsg = MasterOpenTb.errMsg;
                        return bErr;
                    }
                }

                if (!DataUtil.FindRec(ref dr, MasterAdapter.ds.Tables[MasterTBName.Bank], "code = '" + bankCode + "'"))
                {
                    sErrMsg = DataUtil.errMsg;
                    return bErr;
                }

                if (dr == null)
                {
                    sErrMsg = "Unable to find the bank " + bankCode;
                    return bErr;
                }

                if (!ConvertUtil.ConvertObjToBool(dr["is_limit"]))
                    exceedLimit = false;
                else
                {
                    if (ConvertUtil.ConvertObjToDouble(dr["cheque_limit"]) < chequeAmt)
                        exceedLimit = true;
                    else
                        exceedLimit = false;
                }

                bErr = true;

            }
            catch (Exception ex)
            {
                sErrMsg = ex.Source + "\n" + ex.Message;
                bErr = false;
                
            }
            return bErr;


        }

        public static bool CalcTax(string branch, string salecode, double amt, ref double tax)
        {
            // Computes tax as amt times tax_rate percent, rounded to two places with Math.Round's
            // default round-half-to-even. Example: 123.45 at 6 gives 7.407, which becomes 7.41.
            // When any_tax is false, tax is left unchanged, not zeroed. The SaleCode table must
            // already be cached; this method does not load it.
            bool bErr = false;
            DataRow dr = null;

            try
            {

                // Matches on both branch and sales code, unlike IsSaleTax, which matches on code
                // alone.
                if (!DataUtil.FindRec(ref dr, MasterAdapter.ds.Tables[MasterTBName.SaleCode], "branch = '" + branch + "' and code = '" + salecode + "'"))
                {
                    sErrMsg = DataUtil.errMsg;
                    return bErr;
                }

                if (dr == null)
                {
                    sErrMsg = "Unable to find the salescode: " + salecode;
                    return bErr;
                }

                if (ConvertUtil.ConvertObjToBool(dr["any_tax"]))
                {
                    tax = amt * (ConvertUtil.ConvertObjToDouble(dr["tax_rate"]) / 100);
                    tax = Math.Round(tax, 2);
                }

                bErr = true;


            }
            catch (Exception ex)
            {
                sErrMsg = "CalcTax\n" + ex.Source + "\n" + ex.Message;
                bErr = false;

            }

            return bErr;

        }

        public static bool GetLastDayInYear(DateTime dDate, ref DateTime endDate)
        {
            // Returns through endDate the end_date of the Financial row whose year1 equals dDate's
            // calendar year, so any date in year N looks up year1 = N. The Financial table is
            // loaded if absent. A missing row returns false with a message naming the year.
            bool bErr = false;
            DataRow dr = null;

            try
            {

                int iYr = dDate.Year;

                if(! MasterAdapter.ds.Tables.Contains(MasterTBName.Financial) )
                {
                    if(! MasterOpenTb.Financial() )
                    {
                        sErrMsg = MasterOpenTb.errMsg;
                        return bErr;
                    }
                }

                // Uses the FindRec overload that takes the dataset and a table name instead of a
                // DataTable.
                if (!DataUtil.FindRec(ref dr, MasterAdapter.ds, MasterTBName.Financial,"year1=" + iYr))
                {
                    sErrMsg = DataUtil.errMsg;
                    return bErr;
                }

                if (dr == null)
                {
                    sErrMsg = "Unable to find financial code for year: " + iYr.ToString();
                    return bErr;
                }

                endDate = ConvertUtil.ConvertObjToDateTime(dr["end_date"]);

                bErr = true;


            }
            catch (Exception ex)
            {
                sErrMsg = "GetLastDayInYear, " + ex.Source + "\n" + ex.Message;
                bErr = false;

            }

            return bErr;
        }

	}
}
