/*
 * Posting a bill to AR takes two calls on one BLPosting. Start loads the bill's InvArBoth and
 * InvHdr rows by branch, source and document number, checks them, and sets bil_posted in memory.
 * UpdatePostingTb then writes that row through the same adapter inside the current sqlFinance
 * transaction, and the caller commits or rolls back. BLAdapter only holds static bill-table
 * adapters, which its Set methods replace.
 */
using System;
using System.Data;
using Npgsql;
using ra.ce.common;
using ra.ce.common.ceSqlMethod;
using ra.ce.fin.finLib;

namespace ra.ce.fin.blLib
{
	/// <summary>The adapters that save bills.</summary>
	public class BLAdapter
	{
		public static NpgsqlDataAdapter adInvHdr;
		public static NpgsqlDataAdapter adInvItm;
		public static NpgsqlDataAdapter adInvJob;
		public static NpgsqlDataAdapter adInvJobCont;

		public static void SetInvHdrAdapter() { adInvHdr = new NpgsqlDataAdapter(); }
		public static void SetInvItmAdapter() { adInvItm = new NpgsqlDataAdapter(); }
		public static void SetInvJobAdapter() { adInvJob = new NpgsqlDataAdapter(); }
		public static void SetInvJobContAd() { adInvJobCont = new NpgsqlDataAdapter(); }
	}

	/// <summary>Posts a bill to AR: its InvArBoth row gets bil_posted = 1.</summary>
	public class BLPosting
	{
		public string errMsg = "";

		private DataSet ds = new DataSet();
		/// <summary>
		/// Kept between the two calls because the command builder in UpdatePostingTb builds the
		/// update from the select this adapter ran in Start.
		/// </summary>
		private NpgsqlDataAdapter adInvArBoth = new NpgsqlDataAdapter();

		/// <summary>Marks the bill posted, not yet saved; refuses one that is missing, posted, incomplete or in a closed period.</summary>
		public bool Start(string branch, string source, string docNo, bool bShowMsg)
		{
			try
			{
				string sWhere = " Where branch = '" + branch.Replace("'", "''") + "' and source = '" + source.Replace("'", "''")
					+ "' and doc_no = '" + docNo.Replace("'", "''") + "'";
				// The checks run in order, and the first failure sets errMsg: open error, missing
				// bill, already posted, incomplete, then closed period. A null bil_posted counts
				// as unposted.
				if (!sqlFinance.OpenTable("InvArBoth", "Select * From InvArBoth" + sWhere, ref ds, ref adInvArBoth)
					|| !sqlFinance.OpenTable("InvHdr", "Select * From InvHdr" + sWhere, ref ds))
					errMsg = sqlFinance.GetErrorMsg;
				else if (ds.Tables["InvArBoth"].Rows.Count == 0)
					errMsg = "Bill " + docNo + " does not exist.";
				else if (ConvertUtil.ConvertObjToBool(ds.Tables["InvArBoth"].Rows[0]["bil_posted"]))
					errMsg = "Bill " + docNo + " has been posted.";
				else if (!FinUtil.ChkComplete(ds.Tables["InvHdr"], "BL", branch, source, docNo))
					errMsg = "Bill " + docNo + " is not completed.";
				else if (SqlUtil.IsPeriodClose("BL", ConvertUtil.ConvertObjToDateTime(ds.Tables["InvArBoth"].Rows[0]["doc_date"])))
					errMsg = SqlUtil.sErrMsg;
				else
				{
					ds.Tables["InvArBoth"].Rows[0]["bil_posted"] = 1;
					return true;
				}
			}
			catch (Exception ex)
			{
				errMsg = ex.Source + "\n" + ex.Message;
			}
			if (bShowMsg) StdMsgBox.GeneralErr(errMsg, "BLPosting");
			return false;
		}

		/// <summary>Saves what Start marked, in the open sqlFinance transaction.</summary>
		public bool UpdatePostingTb()
		{
			// When nothing changed, as when Start failed or was never called, this counts as
			// success.
			if (!ds.HasChanges()) return true;
			// Only an update command is built, since Start changes one existing row and never adds
			// or deletes one.
			ComSqlUtil.SetTrans(ref adInvArBoth, sqlFinance.GetTransaction, false, true, false);
			if (!sqlFinance.UpdateTable("InvArBoth", ref adInvArBoth, ref ds))
			{
				errMsg = sqlFinance.GetErrorMsg;
				return false;
			}
			return true;
		}
	}
}
