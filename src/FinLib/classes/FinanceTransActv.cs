/*
 * Records document activity in finance tables, one row per document. SaveTransActivities stamps
 * who created or posted a document and when. SaveMatchDocActivities logs matching and unmatching
 * of notes to invoices. Each save path turns a DataRow into a field object and stamps the server
 * time fetched through the ServerDateTime procedure. It then runs a COUNT query to choose between
 * INSERT and UPDATE, and executes that statement. The data classes carry values between those
 * steps, and TransActv_Tables holds the table names passed in as DBTableName.
 */
using System;
using System.Data;
using System.Windows.Forms;

using System.Data.SqlClient;
using ra.ce.common;
using ra.ce.common.ceSqlMethod;

namespace ra.ce.fin.finLib
{
	public class FinanceTransActv
	{
		private System.Data.DataSet DBDataset = new DataSet();
		public FinanceTransActv()
		{
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil
		/// becomes O''Neil. Null is returned unchanged, and C# concatenation then adds it as an
		/// empty string.
		/// </summary>
		private static string SqlStr(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Returns false if the fields could not be built or the statement failed, after showing an
		/// error. lCreateDoc is tested before lPostDoc, so it wins when both are set. If neither is
		/// set, sql stays empty, nothing is written and the method still returns true.
		/// </summary>
		public bool SaveTransActivities(DataRow dr, string ModuleID, string DBTableName, bool lCreateDoc,
			bool lPostDoc)
		{
			bool ret = false;		
			string sql = "";
			TransActv_Fields Fields = UpdateDataRowToFields(dr, ModuleID, lCreateDoc, lPostDoc);
			if (Fields == null) return ret;

			string oper = CheckTransActvDataExits(Fields, DBTableName)?"EDIT":"NEW";
			if (oper == "NEW")
			{
				if (lCreateDoc)
				{
					sql = @"INSERT INTO " + DBTableName + " (branch, source, doc_no, batch_no, fr_module, " +
					@" created_date, created_by) VALUES " +
					@" ('" + SqlStr(Profile.pBranch) + @"','" + SqlStr(Fields.source) + @"','" +
					SqlStr(Fields.doc_no) + @"','" + SqlStr(Fields.batch_no) + @"', " +
					@" '" + SqlStr(Fields.fr_module) + "', '" + 
					Fields.created_date.ToString("dd/MMM/yyyy hh:mm:ss tt") + @"', '" +
					SqlStr(Fields.created_by) + @"') ";
				}
				else if (lPostDoc)
				{
					// A new row written at posting time takes created_date from the row's
					// trx_date, date only, and created_by from the row, not from Fields.
					sql = @"INSERT INTO " + DBTableName + " (branch, source, doc_no, batch_no, fr_module, " +
						@" created_date, created_by, posted_date, posted_by) VALUES " +
						@" ('" + SqlStr(Profile.pBranch) + @"','" + SqlStr(Fields.source) + @"','" +
						SqlStr(Fields.doc_no) + @"','" + SqlStr(Fields.batch_no) + @"', " +
						@" '" + SqlStr(Fields.fr_module) + @"', '" +
						ConvertUtil.ConvertObjToDateTime(dr["trx_date"]).ToString("dd/MMM/yyyy") + @"', " +
						@" '" + SqlStr(dr["created_by"].ToString()) + @"', '"+
						Fields.posted_date.ToString("dd/MMM/yyyy hh:mm:ss tt") + @"', '" +
						SqlStr(Fields.posted_by) + @"') ";
				}
			}
			else if (oper == "EDIT")
			{
				if (lCreateDoc)
				{
					// An existing row has only the created or the posted pair overwritten, so the
					// other pair recorded earlier is kept.
					sql = @"UPDATE " + DBTableName +
						" SET Created_date ='" + Fields.created_date.ToString("dd/MMM/yyyy hh:mm:ss tt") +
						"', created_by='" + SqlStr(Fields.created_by) +
						"'  WHERE doc_no ='" + SqlStr(Fields.doc_no) +
						"' and source ='" + SqlStr(Fields.source) +
						"'  and batch_no ='" + SqlStr(Fields.batch_no) +
						"' and branch='" + SqlStr(Profile.pBranch) +
						"'  and fr_module='" + SqlStr(Fields.fr_module) +
						"' ";
				}
				else if (lPostDoc)
				{
					sql = @"UPDATE " + DBTableName +
						" SET posted_date ='" + Fields.posted_date.ToString("dd/MMM/yyyy hh:mm:ss tt") +
						"', posted_by='" + SqlStr(Fields.posted_by) +
						"'  WHERE doc_no ='" + SqlStr(Fields.doc_no) +
						"' and source ='" + SqlStr(Fields.source) +
						"'  and batch_no ='" + SqlStr(Fields.batch_no) +
						"' and branch='" + SqlStr(Profile.pBranch) +
						"'  and fr_module='" + SqlStr(Fields.fr_module) +
						"' ";
				}
			}

			if (sql !="")
			{
				if (!sqlFinance.ExecuteNonQuery(sql))
				{
					StdMsgBox.UpdateError(DBTableName, sqlFinance.GetErrorMsg);
					return ret;
				}
			}
			ret = true;
			return ret;
		}
		
		/// <summary>
		/// Fills key columns from the row, trimmed, and then the server time. Returns null if the
		/// ServerDateTime call fails, and SaveTransActivities treats that as a failed save.
		/// </summary>
		public TransActv_Fields UpdateDataRowToFields(DataRow dr, string ModuleID, 
			bool lCreateDoc, bool lPostDoc)
		{
			TransActv_Fields ret = InitTransActvFields();
			ret.doc_no = dr["doc_no"].ToString().Trim();
			ret.source = dr["source"].ToString().Trim();
			ret.batch_no = dr["batch_no"].ToString().Trim();
			ret.fr_module = ModuleID;

			string SPName = "ServerDateTime";
			if (!sqlFinance.OpenTableWithSP_Params(sqlFinance.SqlDatabaseName, SPName, SPName, ref DBDataset))
			{
				StdMsgBox.GeneralErr(sqlFinance.GetErrorMsg, "UpdateCreatedDocInfo");						
				return null;
			}
			if (lCreateDoc)
			{
				ret.created_by = Profile.pUserName;
				// If the procedure returns no rows, the date keeps the default from
				// InitTransActvFields.
				if (DBDataset.Tables[SPName].Rows.Count>0)
				{
					ret.created_date = ConvertUtil.ConvertObjToDateTime(DBDataset.Tables[SPName].Rows[0]["ServerDate"]);
				}
			}
			else if (lPostDoc)
			{
				ret.posted_by = Profile.pUserName;
				if (DBDataset.Tables[SPName].Rows.Count>0)
				{
					ret.posted_date = ConvertUtil.ConvertObjToDateTime(DBDataset.Tables[SPName].Rows[0]["ServerDate"]);
				}
			}
			return ret;
		}
		/// <summary>
		/// Returns true when a row already exists for the same doc_no, source, batch_no, branch and
		/// fr_module. The code reads a false result from ChkPrimary as meaning such a row was
		/// found.
		/// </summary>
		private bool CheckTransActvDataExits(TransActv_Fields Fields, string DBTableName)
		{
			bool ret = false;
			string sql = @"SELECT COUNT(doc_no) FROM " + DBTableName +								
				" WHERE doc_no ='" + SqlStr(Fields.doc_no) +
				"' and source ='" + SqlStr(Fields.source) +
				"'  and batch_no ='" + SqlStr(Fields.batch_no) +
				"' and branch='" + SqlStr(Profile.pBranch) +
				"' and fr_module='" + SqlStr(Fields.fr_module) +		
				"' ";
			if (!sqlFinance.ChkPrimary(sql))
			{
				ret=true;
			}
			else
			{
				ret=false;
			}
			return ret;
		}

		/// <summary>
		/// Gives every string an empty value rather than null, and both dates a default. The
		/// literal 1/1/1900 reads the same whether the culture puts day or month first.
		/// </summary>
		public TransActv_Fields InitTransActvFields()
		{
			TransActv_Fields ret = new TransActv_Fields();
			ret.batch_no = "";
			ret.doc_no = "";
			ret.source = "";
			ret.fr_module = "";
			ret.created_date = Convert.ToDateTime("1/1/1900");
			ret.created_by = "";
			ret.posted_date = Convert.ToDateTime("1/1/1900");
			ret.posted_by = "";
			return ret;
		}

		/// <summary>
		/// Follows the same build, check, write and report sequence as SaveTransActivities, with
		/// the same return values. The insert always runs when no matching row is found, whatever
		/// the two flags are.
		/// </summary>
		public bool SaveMatchDocActivities(DataRow dr, string ModuleID, string DBTableName, 
			bool lMatchDoc, bool lRemoveDoc)
		{
			bool ret = false;		
			string sql = "";
			MatchDocActv_Fields Fields = UpdateMatchDataRowToFields(dr, ModuleID, lMatchDoc, lRemoveDoc);
			if (Fields == null) return ret;

			string oper = CheckMatchActvDataExits(Fields, DBTableName)?"EDIT":"NEW";
			if (oper == "NEW")
			{
				sql = @"INSERT INTO " + DBTableName + 
					" (branch, inv_source, inv_doc, note_source, note_doc, " +
					@" note_doc_date, doc_type, match_by, activities_date, activities) VALUES " +
					@" ('" + SqlStr(Profile.pBranch) + @"','" + SqlStr(Fields.inv_source) + @"','" +
					SqlStr(Fields.inv_doc) + @"','" + SqlStr(Fields.note_source) + @"', " +
					@" '" + SqlStr(Fields.note_doc) + "', '" + 
					Fields.note_doc_date.ToString("dd/MMM/yyyy") + @"','" +
					SqlStr(Fields.doc_type) + @"','" +
					SqlStr(Fields.match_by) + @"',  '" +
					Fields.activities_date.ToString("dd/MMM/yyyy hh:mm:ss tt") + @"','" +
					SqlStr(Fields.activities) + @"')";
			}
			else if (oper == "EDIT")
			{
				// The update locates the row by invoice, note and branch only, although the
				// existence check also compares activities_date and activities.
				sql = @"UPDATE " + DBTableName +
						" SET activities_date ='" + Fields.activities_date.ToString("dd/MMM/yyyy hh:mm:ss tt") +
						"', activities='" + SqlStr(Fields.activities) +
						"'  WHERE inv_source ='" + SqlStr(Fields.inv_source) +
						"' and inv_doc ='" + SqlStr(Fields.inv_doc) +
						"'  and note_source ='" + SqlStr(Fields.note_source) +
						"' and note_doc='" + SqlStr(Fields.note_doc) +
						"' and branch='" + SqlStr(Profile.pBranch) +
						"' ";
			}

			if (sql !="")
			{
				if (!sqlFinance.ExecuteNonQuery(sql))
				{
					StdMsgBox.UpdateError(DBTableName, sqlFinance.GetErrorMsg);
					return ret;
				}
			}
			ret = true;
			return ret;
		}

		/// <summary>
		/// match_by is always the current user name. activities_date is server time when
		/// ServerDateTime returns a row. activities is MATCHDOC, or UNMATCH, and stays empty if
		/// neither flag is set.
		/// </summary>
		public MatchDocActv_Fields UpdateMatchDataRowToFields(DataRow dr, string ModuleID, 
			bool lMatchDoc, bool lRemoveDoc)
		{
			MatchDocActv_Fields ret = InitMatchDocActvFields();
			ret.inv_doc = dr["inv_doc"].ToString().Trim();
			ret.inv_source = dr["inv_source"].ToString().Trim();
			ret.note_source = dr["note_source"].ToString().Trim();
			ret.note_doc = dr["note_doc"].ToString().Trim();
			ret.note_doc_date = ConvertUtil.ConvertObjToDateTime(dr["note_doc_date"]);
			ret.doc_type = dr["doc_type"].ToString().Trim();
			ret.match_by = Profile.pUserName;
			string SPName = "ServerDateTime";
			if (!sqlFinance.OpenTableWithSP_Params(sqlFinance.SqlDatabaseName, SPName, SPName, ref DBDataset))
			{
				StdMsgBox.GeneralErr(sqlFinance.GetErrorMsg, "UpdateMatchDataRowToFields");						
				return null;
			}
			if (DBDataset.Tables[SPName].Rows.Count>0)
			{
				ret.activities_date = ConvertUtil.ConvertObjToDateTime(DBDataset.Tables[SPName].Rows[0]["ServerDate"]);
			}
			if (lMatchDoc)
			{
				ret.activities = "MATCHDOC";
			}
			else if (lRemoveDoc)
			{
				ret.activities = "UNMATCH";
			}
			return ret;
		}
		/// <summary>
		/// The key here includes activities_date and activities as well as the invoice, note and
		/// branch columns. The date is compared using the same 12-hour AM/PM text format used when
		/// it is written.
		/// </summary>
		private bool CheckMatchActvDataExits(MatchDocActv_Fields Fields, string DBTableName)
		{
			bool ret = false;
			string sql = @"SELECT COUNT(inv_doc) FROM " + DBTableName +								
				" WHERE inv_doc ='" + SqlStr(Fields.inv_doc) +
				"' and inv_source ='" + SqlStr(Fields.inv_source) +
				"'  and note_source ='" + SqlStr(Fields.note_source) +
				"' and branch='" + SqlStr(Profile.pBranch) +
				"' and  note_doc='" + SqlStr(Fields.note_doc) +
				"' and activities_date='" + Fields.activities_date.ToString("dd/MMM/yyyy hh:mm:ss tt") +
				"'  and activities='" + SqlStr(Fields.activities) +
				"' ";
			if (!sqlFinance.ChkPrimary(sql))
			{
				ret=true;
			}
			else
			{
				ret=false;
			}
			return ret;
		}

		/// <summary>
		/// branch is filled from Profile.pBranch, but the SQL in SaveMatchDocActivities reads
		/// Profile.pBranch directly rather than this field.
		/// </summary>
		public MatchDocActv_Fields InitMatchDocActvFields()
		{
			MatchDocActv_Fields ret = new MatchDocActv_Fields();
			ret.branch = Profile.pBranch;
			ret.inv_source = "";
			ret.inv_doc = "";
			ret.note_source = "";
			ret.note_doc = "";
			ret.note_doc_date = Convert.ToDateTime("1/1/1900");
			ret.doc_type = "";
			ret.activities_date = Convert.ToDateTime("1/1/1900");
			ret.match_by = "";
			ret.activities = "";
			return ret;
		}
	}
	/// <summary>
	/// Carries the key and create/post stamps of one document between UpdateDataRowToFields and the
	/// SQL built in SaveTransActivities.
	/// </summary>
	public class TransActv_Fields
	{
		public string doc_no;
		public string batch_no;
		public string source;
		public string fr_module;
		public DateTime created_date;
		public string created_by;
		public DateTime posted_date;
		public string posted_by;

		public TransActv_Fields()
		{
		}
	}
	/// <summary>
	/// Carries one match or unmatch entry between UpdateMatchDataRowToFields and the SQL built in
	/// SaveMatchDocActivities.
	/// </summary>
	public class MatchDocActv_Fields
	{
		public string branch;
		public string inv_source;
		public string inv_doc;
		public string note_source;
		public string note_doc;
		public DateTime note_doc_date;
		public string doc_type;
		public string match_by;
		public DateTime activities_date;
		public string activities;

		public MatchDocActv_Fields()
		{
		}
	}
	/// <summary>
	/// Holds the table names intended as the DBTableName argument of the save methods.
	/// </summary>
	public class TransActv_Tables
	{
		public static string InvArActivities = "InvArActivities";
		public static string CBActivities = "CBActivities";
		public static string APActivities = "APActivities";
		public static string GLActivities = "GLActivities";
		public static string InvArMatchActv = "InvArMatchActv";

		public TransActv_Tables(){}
	}
}
