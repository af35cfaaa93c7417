/*
 * Keeps a branch's master tables in one shared DataSet, MasterAdapter.ds, and answers code checks
 * and lookups from it. MasterOpenTb fills it: branch tables come from sqlFinance filtered by
 * branch, and CreditTerms, Currency and Financial come from sqlMaster unfiltered. Vendor, Source,
 * SourceAutoNo, Chart and BankDetail keep their adapter in a MasterAdapter field, while the other
 * tables use one that is then dropped. MasterValidCode and MasterGetOthers open a table only when
 * ds lacks it and then filter in memory. MasterGetDescr never opens a table, so its table must
 * already be loaded.
 */
using System;
using System.Data;
using Npgsql;
using ra.ce.common.ceSqlMethod;

namespace ra.ce.fin.finMasterLib
{
	/// <summary>The master tables in memory, and the adapters that save them.</summary>
	public class MasterAdapter
	{
		/// <summary>
		/// Shared by every master method. A table stays until OpenTable clears and refills it under
		/// the same name.
		/// </summary>
		public static DataSet ds = new DataSet();

		public static NpgsqlDataAdapter adSource;
		public static NpgsqlDataAdapter adSourceAutoNo;
		public static NpgsqlDataAdapter adCustAcct;
		/// <summary>
		/// The only adapter created at start-up; the others stay null until their Set method or
		/// opener runs.
		/// </summary>
		public static NpgsqlDataAdapter adGeneral = new NpgsqlDataAdapter();
		public static NpgsqlDataAdapter adChart;
		public static NpgsqlDataAdapter adVendor;
		public static NpgsqlDataAdapter adBankDetail;
		public static NpgsqlDataAdapter adTrader;

		public static void SetSourceAutoNoAd() { adSourceAutoNo = new NpgsqlDataAdapter(); }
		public static void SetChartAdapter() { adChart = new NpgsqlDataAdapter(); }
		public static void SetVendorAdapter() { adVendor = new NpgsqlDataAdapter(); }
		public static void SetBankDetailAdapter() { adBankDetail = new NpgsqlDataAdapter(); }
		public static void SetCustAcctAd() { adCustAcct = new NpgsqlDataAdapter(); }
		public static void SetTraderAd() { adTrader = new NpgsqlDataAdapter(); }
	}

	/// <summary>
	/// These are DataTable names within ds, not always the SQL table name: Customer holds rows from
	/// CustAcct.
	/// </summary>
	public class MasterTBName
	{
		public static string Source = "Source";
		public static string sourceAutoNo = "SourceAutoNo";
		public static string Customer = "Customer";
		public static string CustomerCont = "CustCont";
		public static string Chart = "Chart";
		public static string Vendor = "Vendor";
		public static string BankDetail = "BankDetail";
		public static string Bank = "Bank";
		public static string SaleCode = "SaleCode";
		public static string Financial = "Financial";
		public static string Trader = "Trader";
	}

	/// <summary>Loads master tables into MasterAdapter.ds: the branch's from the finance database, the shared ones from the finance master.</summary>
	public class MasterOpenTb
	{
		public static string errMsg = "";

		/// <summary>
		/// Quote("A'B") gives 'A''B'. Both SQL and DataTable.Select filters read a doubled quote
		/// inside a literal as one quote, so Quote serves both.
		/// </summary>
		internal static string Quote(string value)
		{
			return "'" + value.Replace("'", "''") + "'";
		}

		/// <summary>
		/// OpenTable clears a table already in ds before filling it, so rows loaded earlier for
		/// another branch are dropped. On failure, errMsg gets the sqlFinance message.
		/// </summary>
		internal static bool Open(string table, string sql, ref NpgsqlDataAdapter adapter)
		{
			if (sqlFinance.OpenTable(table, sql, ref MasterAdapter.ds, ref adapter)) return true;
			errMsg = sqlFinance.GetErrorMsg;
			return false;
		}

		private static bool Open(string table, string sql)
		{
			NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
			return Open(table, sql, ref adapter);
		}

		/// <summary>
		/// Reads over the sqlMaster connection, and no adapter is kept for these tables.
		/// </summary>
		private static bool OpenMaster(string table, string sql)
		{
			if (sqlMaster.OpenTable(table, sql, ref MasterAdapter.ds)) return true;
			errMsg = sqlMaster.GetErrorMsg;
			return false;
		}

		public static bool Bank(string branch)
		{
			return Open(MasterTBName.Bank, "Select * From Bank Where branch = " + Quote(branch));
		}

		// A customer of the branch is its account in CustAcct.
		public static bool Customer(string branch)
		{
			return Open(MasterTBName.Customer, "Select * From CustAcct Where branch = " + Quote(branch));
		}

		public static bool Vendor(string branch)
		{
			// A new adapter for each fill, so adVendor always belongs to the latest Vendor rows.
			MasterAdapter.SetVendorAdapter();
			return Open(MasterTBName.Vendor, "Select * From Vendor Where branch = " + Quote(branch), ref MasterAdapter.adVendor);
		}

		public static bool SaleCode(string branch)
		{
			return Open(MasterTBName.SaleCode, "Select * From SaleCode Where branch = " + Quote(branch));
		}

		public static bool Source(string branch)
		{
			MasterAdapter.adSource = new NpgsqlDataAdapter();
			return Open(MasterTBName.Source, "Select * From Source Where branch = " + Quote(branch), ref MasterAdapter.adSource);
		}

		public static bool SourceAutoNo(string branch)
		{
			MasterAdapter.SetSourceAutoNoAd();
			return Open(MasterTBName.sourceAutoNo, "Select * From SourceAutoNo Where branch = " + Quote(branch), ref MasterAdapter.adSourceAutoNo);
		}

		/// <summary>
		/// Filtered by document and module as well as branch, so each call replaces CustCont with
		/// one document's contacts.
		/// </summary>
		public static bool CustCont(string branch, string source, string doc, string module)
		{
			return Open(MasterTBName.CustomerCont, "Select * From CustCont Where branch = " + Quote(branch) + " and source = " + Quote(source)
				+ " and doc_no = " + Quote(doc) + " and fr_module = " + Quote(module));
		}

		public static bool CreditTerms()
		{
			return OpenMaster("CreditTerms", "Select * From CreditTerms");
		}

		public static bool Currency()
		{
			return OpenMaster("Currency", "Select * From Currency");
		}

		public static bool Financial()
		{
			return OpenMaster(MasterTBName.Financial, "Select * From Financial");
		}
	}

	/// <summary>Checks that a code is in its master table, opening the table when MasterAdapter.ds does not hold it yet.</summary>
	public class MasterValidCode
	{
		public static string errMsg = "";

		/// <summary>
		/// The open delegate runs only when ds lacks the table. If Customer was loaded for branch
		/// A, a check for branch B does not reload it: the filter matches nothing, and the result
		/// is false with the invalid-code message.
		/// </summary>
		private static bool Exists(string table, Func<bool> open, string filter, string invalid)
		{
			if (!MasterAdapter.ds.Tables.Contains(table) && !open())
			{
				errMsg = MasterOpenTb.errMsg;
				return false;
			}
			// Any matching row counts, so duplicate codes also pass.
			if (MasterAdapter.ds.Tables[table].Select(filter).Length > 0) return true;
			errMsg = invalid;
			return false;
		}

		private static string Key(string branch, string code)
		{
			return "branch = " + MasterOpenTb.Quote(branch) + " and code = " + MasterOpenTb.Quote(code);
		}

		public static bool Source(string branch, string code, string module)
		{
			// The module filter makes a code valid for one module and invalid for another.
			return Exists(MasterTBName.Source, () => MasterOpenTb.Source(branch),
				Key(branch, code) + " and module = " + MasterOpenTb.Quote(module), "Invalid " + module + " source code " + code + ".");
		}

		public static bool Bank(string branch, string code)
		{
			return Exists(MasterTBName.Bank, () => MasterOpenTb.Bank(branch), Key(branch, code), "Invalid bank code " + code + ".");
		}

		public static bool Customer(string branch, string code)
		{
			return Exists(MasterTBName.Customer, () => MasterOpenTb.Customer(branch), Key(branch, code), "Invalid customer code " + code + ".");
		}

		public static bool CreditTerms(string code)
		{
			// CreditTerms and Currency come from the unfiltered master tables, so only the code is
			// matched.
			return Exists("CreditTerms", MasterOpenTb.CreditTerms, "code = " + MasterOpenTb.Quote(code), "Invalid credit terms code " + code + ".");
		}

		public static bool Chart(string branch, string code, string module, string type)
		{
			// Runs only when Chart is not loaded yet. It sets a new adChart before the fill, so
			// that field holds the adapter that read the rows.
			Func<bool> open = () =>
			{
				MasterAdapter.SetChartAdapter();
				return MasterOpenTb.Open(MasterTBName.Chart, "Select * From Chart Where branch = " + MasterOpenTb.Quote(branch), ref MasterAdapter.adChart);
			};
			return Exists(MasterTBName.Chart, open, Key(branch, code), "Invalid GL code " + code + ".");
		}

		public static bool Currency(string branch, string curr)
		{
			return Exists("Currency", MasterOpenTb.Currency, "code = " + MasterOpenTb.Quote(curr), "Invalid currency code " + curr + ".");
		}

		public static bool SaleCode(string branch, string code)
		{
			return Exists(MasterTBName.SaleCode, () => MasterOpenTb.SaleCode(branch), Key(branch, code), "Invalid sale code " + code + ".");
		}
	}

	public class MasterGetOthers
	{
		public static string errMsg = "";

		/// <summary>The bank's account number from BankDetail.</summary>
		public static bool BankAcct(string branch, string bank, ref string acctNo)
		{
			if (!MasterAdapter.ds.Tables.Contains(MasterTBName.BankDetail))
			{
				MasterAdapter.SetBankDetailAdapter();
				if (!MasterOpenTb.Open(MasterTBName.BankDetail, "Select * From BankDetail Where branch = " + MasterOpenTb.Quote(branch), ref MasterAdapter.adBankDetail))
				{
					errMsg = MasterOpenTb.errMsg;
					return false;
				}
			}
			DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.BankDetail].Select("branch = " + MasterOpenTb.Quote(branch) + " and code = " + MasterOpenTb.Quote(bank));
			// When no row exists for the bank, the method fails with a message and leaves acctNo
			// unchanged.
			if (dr.Length == 0)
			{
				errMsg = "No account for bank " + bank + ".";
				return false;
			}
			acctNo = dr[0]["acct_no"].ToString();
			return true;
		}

		/// <summary>The customer's credit terms code, or "" when the customer has none.</summary>
		public static string CustomerCreditTerm(string branch, string cust)
		{
			// An open failure also returns "", the same as a customer without terms, and puts the
			// reason in errMsg.
			if (!MasterAdapter.ds.Tables.Contains(MasterTBName.Customer) && !MasterOpenTb.Customer(branch))
			{
				errMsg = MasterOpenTb.errMsg;
				return "";
			}
			DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.Customer].Select("branch = " + MasterOpenTb.Quote(branch) + " and code = " + MasterOpenTb.Quote(cust));
			return dr.Length > 0 ? dr[0]["terms_code"].ToString() : "";
		}
	}

	public class MasterGetDescr
	{
		public static string SaleCode(string branch, string code)
		{
			// Reads ds directly, so the SaleCode table must already be loaded, for example by
			// MasterValidCode.SaleCode. An unknown code gives "".
			DataRow[] dr = MasterAdapter.ds.Tables[MasterTBName.SaleCode].Select("branch = " + MasterOpenTb.Quote(branch) + " and code = " + MasterOpenTb.Quote(code));
			return dr.Length > 0 ? dr[0]["descr"].ToString() : "";
		}
	}

	/// <summary>The branch's default cash book sources, loaded by SetSystemValue.Start.</summary>
	public class DefaultCB
	{
		public static string RCInvSource = "";
		public static string RCOpenSource = "";
		public static string RCMiscSource = "";
		public static string PVInvSource = "";
		public static string PVOpenSource = "";
		public static string PVMiscSource = "";
		public static bool CBOverpaid = false;
	}

	/// <summary>The branch's default billing sources and service tax code, loaded by SetSystemValue.Start.</summary>
	public class DefaultBL
	{
		public static string ImpSource = "";
		public static string ExpSource = "";
		public static string MsSource = "";
		public static string SvrTax = "";
	}
}
