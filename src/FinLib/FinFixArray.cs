/*
 * Builds small fixed code/description lookup tables in one shared static DataSet and binds them to
 * ComboBoxes, with "code" as the value and "descr" as the displayed text. Each Set...Cbo method
 * builds its table on first request and then binds the combo to it. A table is built by
 * Add2DataColumnTb followed by one Set2ColData call per row. Later calls reuse the existing table,
 * so every combo bound to the same name shares one DataTable. A table must exist before rows are
 * added or a combo is bound, because looking up a missing name returns null.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace ra.ce.fin.finLib
{
	/// <summary>
	/// Summary description for FinFixArray.
	/// </summary>
	public class FinFixArray
	{
		/// <summary>
		/// Static for the whole process; tables are only ever added here, never removed or
		/// refilled, so each table's rows are fixed after its first build.
		/// </summary>
		public static DataSet ds = new DataSet();
		static string GLAcctTypeTb = "GLAccType";
		static string DbCrTb="DbCr";
		public static string BankAcctTypeTb = "BankAcctType";
		public static string BankTypeTb = "BankType";
		public static string AcctTypeTb = "AcctType";
        public static string TraderTypeTb = "TraderType";
        public static string GLGroupRptTypeTb = "GLGroupRptTypeTb";

		public FinFixArray()
		{

		}
		/// <summary>
		/// Both columns are untyped and so hold strings. DataSet.Tables.Add throws if a table with
		/// this name already exists, which is why every caller checks Contains first.
		/// </summary>
		public static void Add2DataColumnTb(string TableName)
		{
			DataTable DTable = new DataTable(TableName);
			DTable.Columns.Add("code");
			DTable.Columns.Add("descr");
			ds.Tables.Add(DTable);
		}
		/// <summary>
		/// Rows are written by position, so code lands in column 0 and descr in column 1. The table
		/// must already exist, or the lookup returns null and NewRow throws.
		/// </summary>
		public static void Set2ColData(string code,string descr,string sTableName)
		{
			DataRow dr = ds.Tables[sTableName].NewRow();
			dr[0] = code;
			dr[1] = descr;
			ds.Tables[sTableName].Rows.Add(dr);
			
		}
		/// <summary>
		/// The combo binds directly to the shared table, so every combo bound to the same name
		/// shows the same rows.
		/// </summary>
		public static void SetCBODataSource(ref ComboBox cbo,string TableName)
		{
			cbo.DataSource = ds.Tables[TableName];
			cbo.ValueMember="code";
			cbo.DisplayMember="descr";
		}

		/// <summary>
		/// Has no existence check of its own and relies on SetGLAcctTypeCbo checking Contains
		/// first; a second call would throw on the duplicate table name.
		/// </summary>
		private static void SetGLAcctType()
		{
			Add2DataColumnTb(GLAcctTypeTb);
			Set2ColData("PL","Profit & Loss",GLAcctTypeTb);
			Set2ColData("BSL","Balance Sheet (Left)",GLAcctTypeTb);
			Set2ColData("BSR","Balance Sheet (Right)",GLAcctTypeTb);
			Set2ColData("RE","Retained Earning",GLAcctTypeTb);
		}

        private static void SetGLGroupRptType()
        {
            Add2DataColumnTb(GLGroupRptTypeTb);
            Set2ColData("RnE", "Summary of Monthly Revenue & Expenditure Budget", GLGroupRptTypeTb);
            Set2ColData("GL", "Summary of GL Report", GLGroupRptTypeTb);
            Set2ColData("BS", "Balance Sheet", GLGroupRptTypeTb);
        }


		private static void SetDbCr()
		{
			Add2DataColumnTb(DbCrTb);
			Set2ColData("D","Db",DbCrTb);
			Set2ColData("C","Cr",DbCrTb);
			Set2ColData("B","Both",DbCrTb);
		}

		public static void SetGLAcctTypeCbo(ref ComboBox cbo)
		{
			if(!ds.Tables.Contains(GLAcctTypeTb)) SetGLAcctType();		
			SetCBODataSource(ref cbo,GLAcctTypeTb);
		}

        public static void SetGLGroupRptTypeCbo(ref ComboBox cbo)
        {
            if (!ds.Tables.Contains(GLGroupRptTypeTb)) SetGLGroupRptType();
            SetCBODataSource(ref cbo, GLGroupRptTypeTb);
        }

		/// <summary>
		/// Fills Items with plain strings instead of binding a table, clearing old items first so
		/// repeated calls don't duplicate them; no ValueMember is set, so the selected value is the
		/// text itself.
		/// </summary>
		public static void SetByDate(ref ComboBox cbo)
		{
			cbo.Items.Clear();
			cbo.Items.Add("Trx Date");
			cbo.Items.Add("Doc Date");
		}

		public static void SetDbCrCbo(ref ComboBox cbo)
		{
			if(!ds.Tables.Contains(DbCrTb)) SetDbCr();		
			SetCBODataSource(ref cbo,DbCrTb);
		}

		/// <summary>
		/// Public and guarded by its own Contains check, so it can be called repeatedly, with or
		/// without SetBankAcctTypeCbo.
		/// </summary>
		public static void SetBankAccType()
		{
			if(ds.Tables.Contains(BankAcctTypeTb)) return;
			Add2DataColumnTb(BankAcctTypeTb);
			Set2ColData("C","Current Account",BankAcctTypeTb);
			Set2ColData("S","Saving Account",BankAcctTypeTb);
			Set2ColData("F","Fixed Deposit",BankAcctTypeTb);
		}

        public static void SetTraderType()
        {
            if (ds.Tables.Contains(TraderTypeTb)) return;
            Add2DataColumnTb(TraderTypeTb);
            Set2ColData("sa", "Shipping Agent", TraderTypeTb);
            Set2ColData("fa", "Forwarding Agent", TraderTypeTb);
            Set2ColData("ex", "Exporter", TraderTypeTb);
            Set2ColData("im", "Importer", TraderTypeTb);
            Set2ColData("hr", "Haulier", TraderTypeTb);
            Set2ColData("bo", "Box Operator", TraderTypeTb);
            Set2ColData("ba", "Box Agent", TraderTypeTb);
            // The extra "ms" row is added only when the FV app setting equals "RAN". The key must
            // be present, since a missing key yields null and ToString then throws.
            if (System.Configuration.ConfigurationManager.AppSettings["FV"].ToString() == "RAN")
            {
                Set2ColData("ms", "Misc", TraderTypeTb);
            }
        }

        private static void SetAcctType()
		{
			Add2DataColumnTb(AcctTypeTb);
			Set2ColData("PL","Profit & Loss",AcctTypeTb);
			Set2ColData("BS","Balance Sheet",AcctTypeTb);
			Set2ColData("RE","Retained Earning",AcctTypeTb);
		}
         

		public static void SetBankType()
		{
			if(ds.Tables.Contains(BankTypeTb)) return;
			Add2DataColumnTb(BankTypeTb);
			Set2ColData("I","Internal",BankTypeTb);
			Set2ColData("O","Others",BankTypeTb);
		}

		public static void SetBankAcctTypeCbo(ref ComboBox cbo)
		{
			if(!ds.Tables.Contains(BankAcctTypeTb)) SetBankAccType();		
			SetCBODataSource(ref cbo,BankAcctTypeTb);
		}

		public static void SetBankTypeCbo(ref ComboBox cbo)
		{
			if(!ds.Tables.Contains(BankTypeTb)) SetBankType();		
			SetCBODataSource(ref cbo,BankTypeTb);
		}


		public static void SetAcctTypeCbo(ref ComboBox cbo)
		{
			if(!ds.Tables.Contains(AcctTypeTb)) SetAcctType();		
			SetCBODataSource(ref cbo,AcctTypeTb);
		}

	}
}
