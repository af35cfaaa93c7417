/*
 * Checks the general finance helpers in FinUtil and FinFixArray: spelling amounts in words,
 * counting days between months, summing amounts at exchange rates, checking completion flags,
 * collecting closing messages, and filling fixed combo boxes. Most tests build DataTables or
 * WinForms controls in memory, and the class sits in the "db" collection alongside SqlUtilTests.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ra.ce.fin.finLib;
using Xunit;

namespace FinLib.Tests
{
    [Collection("db")]
    public class UtilTests
    {
        /// <summary>
        /// Runs both CovNumToWord overloads and checks that the currency version is the plain
        /// wording with "Ringgit " in front, so each case below tests both overloads.
        /// </summary>
        static string Words(double amount)
        {
            string words = "", withCurrency = "";
            Assert.True(FinUtil.CovNumToWord(amount, ref words));
            Assert.True(FinUtil.CovNumToWord(amount, ref withCurrency, "Ringgit"));
            Assert.Equal("Ringgit " + words, withCurrency);
            return words;
        }

        [Fact]
        public void CovNumToWordSpellsUnitsTeensTensHundredsGroupsAndCents()
        {
            Assert.Equal("Seven Only", Words(7));
            Assert.Equal("Fifteen Only", Words(15));
            Assert.Equal("Forty Only", Words(40));
            // Cents are spelled separately after "and". An amount made only of cents, such as
            // 0.01, uses the singular "Cent".
            Assert.Equal("One Hundred Twenty Three and Forty Five Cents Only", Words(123.45));
            Assert.Equal("Two Thousand  and Five Hundred  Only", Words(2500));
            Assert.Equal("One Million Only", Words(1000000));
            Assert.Equal("One Billion Only", Words(1000000000));
            Assert.Equal("Three Million Four Thousand and Ten Cents Only", Words(3004000.10));
            Assert.Equal("One Cent Only", Words(0.01));
        }

        [Fact]
        public void MonthDateCountsTheDaysBetweenMonths()
        {
            // The expected values match adding whole month lengths from the start month up to the
            // month before the end month: Sep 30 + Oct 31 + Nov 30 = 91. Two dates in the same
            // month give 1.
            Assert.Equal(1, FinUtil.getMonthDate("2026-12-01", "2026-12-31"));
            Assert.Equal(91, FinUtil.getMonthDate("2026-09-15", "2026-12-01"));
            Assert.Equal(61 + 31, FinUtil.getMonthDate("2025-11-15", "2026-02-01"));
            Assert.Equal(361, FinUtil.getDays(12));
            Assert.Equal(0, FinUtil.getDays(0));
        }

        [Fact]
        public void CalculateAmountSumsItemsAtTheirRates()
        {
            DataTable items = new DataTable();
            items.Columns.Add("rate", typeof(double));
            items.Columns.Add("amount", typeof(double));
            items.Rows.Add(4.2, 10);
            items.Rows.Add(2.1, 1234.5);
            double total = 0;
            // Each amount is scaled by its rate over the given rate: 10 × 4.2 / 2.1 = 20, plus
            // 1234.5 × 2.1 / 2.1 = 1234.5. Type "C" returns the same total negated.
            Assert.True(FinUtil.calculateAmount(items, ref total, 2.1, "I"));
            Assert.Equal(20 + 1234.5, total, 6);
            Assert.True(FinUtil.calculateAmount(items, ref total, 2.1, "C"));
            Assert.Equal(-1254.5, total, 6);

            UltraGrid grid = new UltraGrid { DataSource = items };
            // The grid overload skips the added row with a null amount, so the total stays
            // −1254.5.
            items.Rows.Add(1, DBNull.Value);
            Assert.True(FinUtil.calculateAmount(ref grid, ref total, 2.1, "C"));
            Assert.Equal(-1254.5, total, 6);
        }

        [Fact]
        public void ChkCompleteAndClosingMessages()
        {
            DataTable hdr = new DataTable();
            foreach (string column in new[] { "branch", "source", "doc_no" }) hdr.Columns.Add(column);
            hdr.Columns.Add("completed", typeof(short));
            hdr.Rows.Add("HQ", "BMS", "D1", 0);
            hdr.Rows.Add("HQ", "BMS", "D2", 1);
            // ChkComplete reads the completed flag of the row matching branch, source and document
            // number.
            Assert.False(FinUtil.ChkComplete(hdr, "BL", "HQ", "BMS", "D1"));
            Assert.True(FinUtil.ChkComplete(hdr, "BL", "HQ", "BMS", "D2"));

            ClosingErrMsgLst list = new ClosingErrMsgLst();
            // Each stored message becomes an entry in the list, with fields source, doc_no and
            // Descr.
            Assert.True(FinUtil.StoreClosingErrMsg("BMS", "D1", "Not posted", ref list));
            Assert.Equal("BMS D1 Not posted", list.Item(0).source + " " + list.Item(0).doc_no + " " + list.Item(0).Descr);
        }

        [Fact]
        public void FixArraysFillTheirComboBoxes()
        {
            var setters = new (Action<ComboBox> set, int rows, string first)[]
            {
                (c => FinFixArray.SetGLAcctTypeCbo(ref c), 4, "PL Profit & Loss"),
                (c => FinFixArray.SetGLGroupRptTypeCbo(ref c), 3, "RnE Summary of Monthly Revenue & Expenditure Budget"),
                (c => FinFixArray.SetDbCrCbo(ref c), 3, "D Db"),
                (c => FinFixArray.SetBankAcctTypeCbo(ref c), 3, "C Current Account"),
                (c => FinFixArray.SetBankTypeCbo(ref c), 2, "I Internal"),
                (c => FinFixArray.SetAcctTypeCbo(ref c), 3, "PL Profit & Loss"),
            };
            foreach (var setter in setters)
            {
                // A BindingContext is given because a combo box not placed on a form has none, and
                // SelectedValue on a data-bound combo needs one.
                ComboBox cbo = new ComboBox { BindingContext = new BindingContext() };
                setter.set(cbo);
                Assert.Equal(setter.rows, cbo.Items.Count);
                // The expected text joins the selected value code with the displayed text of the
                // first entry.
                Assert.Equal(setter.first, cbo.SelectedValue + " " + cbo.Text);
            }

            ComboBox byDate = new ComboBox();
            // SetByDate fills the combo with plain strings, so it needs no binding context.
            FinFixArray.SetByDate(ref byDate);
            Assert.Equal(new object[] { "Trx Date", "Doc Date" }, byDate.Items.Cast<object>());

            // SetTraderType fills a table in the shared FinFixArray dataset instead of a control.
            // The test expects 8 rows, the last with code "ms".
            FinFixArray.SetTraderType();
            Assert.Equal(8, FinFixArray.ds.Tables[FinFixArray.TraderTypeTb].Rows.Count);
            Assert.Equal("ms", FinFixArray.ds.Tables[FinFixArray.TraderTypeTb].Rows[7]["code"]);
        }
    }
}
