/*
 * Holds static settings for date, phone and amount formats, currency, and default cash book and
 * billing sources, all filled from the SysSetting row of Profile.pBranch. SetSystemValue.Start
 * needs pBranch set and sqlFinance connected. Until it succeeds, every setting keeps its empty or
 * false initial value, so grid amount columns, for example, get no format.
 */
using System;
using System.Data;
using ra.ce.common.ceSqlMethod;
using ra.ce.fin.finMasterLib;

namespace ra.ce.common
{
	public class SystemSetting
	{
		public static string DateFormat = "";
		public static string TelFormat = "";
		public static string FaxFormat = "";
	}

	public class FinancialSetting
	{
		public static string sDefaultCurr = "";
		public static string AmountFormat = "";
		public static string RateFormat = "";
		public static bool bSingleCurr = false;
	}

	public class SetSystemValue
	{
		public static string errMsg = "";

		/// <summary>Loads the branch's settings (Profile.pBranch) from the SysSetting table.</summary>
		public static bool Start()
		{
			try
			{
				DataSet ds = new DataSet();
				string sql = "Select * From SysSetting Where branch = '" + Profile.pBranch.Replace("'", "''") + "'";
				if (!sqlFinance.OpenTable("SysSetting", sql, ref ds))
				{
					errMsg = sqlFinance.GetErrorMsg;
					return false;
				}
				// A branch without a row fails and leaves every setting as it was.
				if (ds.Tables["SysSetting"].Rows.Count == 0)
				{
					errMsg = "No system setting for branch " + Profile.pBranch;
					return false;
				}
				// If the branch has several rows, only the first is read.
				DataRow dr = ds.Tables["SysSetting"].Rows[0];

				// Columns are copied one by one. A column missing from SysSetting throws
				// ArgumentException, which is caught below, and any settings already assigned keep
				// their new values.
				SystemSetting.DateFormat = dr["date_format"].ToString();
				SystemSetting.TelFormat = dr["tel_format"].ToString();
				SystemSetting.FaxFormat = dr["fax_format"].ToString();

				FinancialSetting.sDefaultCurr = dr["default_curr"].ToString();
				FinancialSetting.AmountFormat = dr["amount_format"].ToString();
				FinancialSetting.RateFormat = dr["rate_format"].ToString();
				FinancialSetting.bSingleCurr = ConvertUtil.ConvertObjToBool(dr["single_curr"]);

				DefaultCB.RCInvSource = dr["rc_inv_source"].ToString();
				DefaultCB.RCOpenSource = dr["rc_open_source"].ToString();
				DefaultCB.RCMiscSource = dr["rc_misc_source"].ToString();
				DefaultCB.PVInvSource = dr["pv_inv_source"].ToString();
				DefaultCB.PVOpenSource = dr["pv_open_source"].ToString();
				DefaultCB.PVMiscSource = dr["pv_misc_source"].ToString();
				DefaultCB.CBOverpaid = ConvertUtil.ConvertObjToBool(dr["cb_overpaid"]);

				DefaultBL.ImpSource = dr["imp_source"].ToString();
				DefaultBL.ExpSource = dr["exp_source"].ToString();
				DefaultBL.MsSource = dr["ms_source"].ToString();
				DefaultBL.SvrTax = dr["svr_tax"].ToString();
				return true;
			}
			catch (Exception ex)
			{
				errMsg = ex.Source + "\n" + ex.Message;
				return false;
			}
		}
	}
}
