/*
 * Holds session values, conversions, row lookup, month bounds and message boxes shared across the
 * program. ConvertUtil treats null, DBNull and blank or whitespace-only text as empty, which gives
 * false, 0 or DateTime.MinValue. Any other value goes to Convert or Parse, which throw on text
 * they cannot read.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace ra.ce.common
{
	/// <summary>The signed-in user's session.</summary>
	public class Profile
	{
		public static string pBranch = "";
		public static string pUserName = "";
		public static bool bConsolidate = false;
	}

	/// <summary>Conversions that take DBNull and empty values as false, 0 or an empty date.</summary>
	public class ConvertUtil
	{
		private static bool IsEmpty(object obj)
		{
			return obj == null || obj == DBNull.Value || obj.ToString().Trim() == "";
		}

		public static bool ConvertObjToBool(object obj)
		{
			if (IsEmpty(obj)) return false;
			if (obj is bool) return (bool)obj;
			return ConvertObjToDouble(obj) != 0;
		}

		public static DateTime ConvertObjToDateTime(object obj)
		{
			return IsEmpty(obj) ? DateTime.MinValue : Convert.ToDateTime(obj);
		}

		public static double ConvertObjToDouble(object obj)
		{
			return IsEmpty(obj) ? 0 : Convert.ToDouble(obj);
		}

		public static int ConvertObjToInt(object obj)
		{
			return IsEmpty(obj) ? 0 : Convert.ToInt32(obj);
		}

		public static double ConvertStrToDouble(string str)
		{
			// NumberStyles.Any accepts signs, group separators and currency symbols of the current
			// culture. Under an English culture, "1,234.50" gives 1234.5.
			return IsEmpty(str) ? 0 : double.Parse(str, NumberStyles.Any);
		}

		public static int ConvertStrToInt(string str)
		{
			// Decimal text parses only when its fraction is zero: "12.0" gives 12, while "12.5"
			// throws.
			return IsEmpty(str) ? 0 : int.Parse(str, NumberStyles.Any);
		}
	}

	public class DataUtil
	{
		public static string errMsg = "";

		/// <summary>The first row that matches the filter, or null when none does; false only when the search fails.</summary>
		public static bool FindRec(ref DataRow dr, DataTable table, string filter)
		{
			try
			{
				DataRow[] rows = table.Select(filter);
				// A search that finds nothing still returns true with dr null, so a caller must
				// test dr as well as the result.
				dr = rows.Length > 0 ? rows[0] : null;
				return true;
			}
			catch (Exception ex)
			{
				errMsg = ex.Source + "\n" + ex.Message;
				return false;
			}
		}

		public static bool FindRec(ref DataRow dr, DataSet ds, string table, string filter)
		{
			// A table name not in ds gives a null table, so Select throws in the inner try and
			// this returns false with errMsg set.
			return FindRec(ref dr, ds.Tables[table], filter);
		}
	}

	public class CommonUtil
	{
		public static DateTime GetFirstDay(DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1);
		}

		public static DateTime GetLastDay(DateTime date)
		{
			// Going through the next month's first day handles month length: for April it gives
			// day 30, and for February of a leap year day 29.
			return GetFirstDay(date).AddMonths(1).AddDays(-1);
		}
	}

	/// <summary>The product's standard message boxes.</summary>
	public class StdMsgBox
	{
		public static void GeneralErr(string msg, string title)
		{
			// Every helper below goes through here, and the box is modal, so the caller waits
			// until the user closes it.
			MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void GeneralInformation(string msg, string title)
		{
			MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static void OpenTableErr(string msg, string table)
		{
			GeneralErr("Unable to open " + table + ".\n" + msg, table);
		}

		public static void PrimaryKeyExist(string field)
		{
			GeneralErr(field + " already exists.", field);
		}

		public static void UpdateError(string table, string msg)
		{
			GeneralErr("Unable to update " + table + ".\n" + msg, table);
		}
	}
}
