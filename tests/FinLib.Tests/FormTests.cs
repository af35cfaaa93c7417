/*
 * Drives the lookup and customer detail forms against the fixture databases. Each test inserts its
 * own rows with `DbFixture.Sql`, shows the form without any message box appearing, and reads the
 * grid or text boxes. The fixture is shared and rows are never removed, so each test uses its own
 * document numbers (LK, GL-, FD, PO, CD). Its assertions only look at those numbers.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ra.ce.common.ceSqlMethod;
using ra.ce.fin.finLib;
using ra.ce.fin.finMasterLib;
using Xunit;

namespace FinLib.Tests
{
    [Collection("db")]
    public class FormTests
    {
        /// <summary>
        /// Searches child controls at every depth. `Single` fails if the name matches no control or
        /// more than one.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// Looks only at the form's direct children for exactly one grid.
        /// </summary>
        static UltraGrid Grid(Form form) => form.Controls.OfType<UltraGrid>().Single();

        static void Show(Form form)
        {
            // `DoEvents` lets `Load` and any queued messages run while `MessagesOf` is watching,
            // so a message box raised during loading fails the test.
            Assert.Empty(DbFixture.MessagesOf(() => { form.Show(); Application.DoEvents(); }));
        }

        [Fact]
        public void LookupListsTheModuleDocumentsAndReturnsTheDoubleClickedRow()
        {
            // Five rows, each meant to test one filter. LK1 is HQ, dated today and active. LK2 is
            // dated in the past. LK3 has status C. LK4 belongs to branch BR2. ZZ1 is old and does
            // not match "LK". The first listing shows only LK1. Once the date filter is turned off
            // and "LK" is the criterion, LK2 also appears.
            DbFixture.Sql("INSERT INTO CBBoth (branch, source, doc_no, cb_type, cust_code, bank_code, doc_date, trx_type, amount, posted, status) VALUES "
                + "('HQ', 'RCI', 'LK1', 'R', 'C001', 'MBB', current_date, 'I', 10, 0, 'A'), ('HQ', 'RCI', 'LK2', 'R', 'C001', 'MBB', '2020-01-15', 'I', 20, 0, 'A'), "
                + "('HQ', 'RCI', 'LK3', 'R', 'C001', 'MBB', current_date, 'I', 30, 0, 'C'), ('BR2', 'RCI', 'LK4', 'R', 'C001', 'MBB', current_date, 'I', 40, 0, 'A'), "
                + "('HQ', 'RCI', 'ZZ1', 'R', 'C001', 'MBB', '2020-01-15', 'I', 50, 0, 'A')");
            frmULookupDoc lookup = new frmULookupDoc("CBRC");
            Show(lookup);
            UltraGrid grid = Grid(lookup);
            Assert.Equal(new[] { "LK1" }, grid.Rows.Select(r => r.Cells["doc_no"].Text));

            lookup.txtCriteria.Text = "LK";
            Find<CheckBox>(lookup, "chkByDate").Checked = false;
            lookup.butFind.PerformClick();
            Application.DoEvents();
            // The rows are sorted first because the grid's order is not what is being tested.
            Assert.Equal(new[] { "LK1", "LK2" }, grid.Rows.Select(r => r.Cells["doc_no"].Text).OrderBy(d => d));

            // Gets the on-screen rectangle of the first row from the `DataGridView` inside the
            // grid, so the click lands on that row.
            DataGridView view = grid.Controls.OfType<DataGridView>().Single();
            Rectangle cell = view.GetRowDisplayRectangle(0, false);
            // `OnMouseDown` is protected, so it is invoked through reflection. A click count of 2
            // at the row's left middle stands in for a double-click.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, cell.X + 5, cell.Y + cell.Height / 2, 0) });

            // The double-click selects the row and hides the form. `sSelected[0]` is the source,
            // and `sSelected[2]` is the customer name taken from the sample master data.
            Assert.True(lookup.bSelected);
            Assert.Equal("RCI", lookup.sSelected[0]);
            Assert.Equal("Sample Trading Sdn Bhd", lookup.sSelected[2]);
            Assert.False(lookup.Visible);
        }

        [Fact]
        public void GLLookupListsPostedAndUnpostedDocuments()
        {
            // One posted header goes in HGLHdr and one unposted header in GLHdr. The GL lookup
            // lists both, with `posted` showing True or False.
            DbFixture.Sql("INSERT INTO HGLHdr VALUES ('HQ', 'GJ', 'GL-P1', current_date, 'MYR', 1, 100, 'GL')");
            DbFixture.Sql("INSERT INTO GLHdr VALUES ('HQ', 'GJ', 'GL-U1', current_date, 'MYR', 1, 200, 'GL')");
            frmULookupDoc lookup = new frmULookupDoc("GL");
            Show(lookup);
            Assert.Equal(new[] { "GL-P1 True", "GL-U1 False" },
                Grid(lookup).Rows.Select(r => r.Cells["doc_no"].Text + " " + r.Cells["posted"].Value));
            lookup.Close();
        }

        [Fact]
        public void DateFilterListsDocumentsOnTheFromDate()
        {
            // The document is dated on the first of the current month. Both lookups, filtered for
            // C001, must list it, which shows a document dated on the default from date is
            // included.
            DbFixture.Sql("INSERT INTO InvArBoth (branch, source, doc_no, doc_type, cust_code, doc_date, amount, paid_amt, note_amt, fr_module, status) VALUES "
                + "('HQ', 'BMS', 'FD1', 'I', 'C001', date_trunc('month', current_date), 10, 0, 0, 'BL', 'A')");
            foreach (string module in new[] { "BL", "ARORGDOC" })
            {
                frmULookupDoc lookup = new frmULookupDoc(module, "C001", "");
                Show(lookup);
                Assert.Contains("FD1", Grid(lookup).Rows.Select(r => r.Cells["doc_no"].Text));
                lookup.Close();
            }
        }

        [Fact]
        public void POLookupNarrowsByVendor()
        {
            // Two vendors, each with one order. Setting `cboField` to index 1 searches by vendor
            // name, so "Beta" matches only PO2.
            DbFixture.Sql("INSERT INTO Vendor VALUES ('HQ', 'V101', 'Alpha Haulier', '1000', 0), ('HQ', 'V102', 'Beta Shipping', '1000', 0)");
            DbFixture.Sql("INSERT INTO POHdr VALUES ('HQ', 'PO', 'PO1', current_date, 'V101', 10), ('HQ', 'PO', 'PO2', current_date, 'V102', 20)");
            frmULookupDoc lookup = new frmULookupDoc("PO");
            Show(lookup);
            lookup.cboField.SelectedIndex = 1;
            lookup.txtCriteria.Text = "Beta";
            lookup.butFind.PerformClick();
            Assert.Equal(new[] { "PO2" }, Grid(lookup).Rows.Select(r => r.Cells["doc_no"].Text));
            lookup.Close();
        }

        [Fact]
        public void EveryLookupModuleRunsItsQueryAndLaysOutItsGrid()
        {
            // Every lookup code the form accepts, with ARORGDOC tried under "", "C" and "D". Each
            // must show without a message box and bind its grid to the dataset's "list" table.
            string[][] modules = { new[] { "Contra", "" }, new[] { "CVContra", "" }, new[] { "CBRC", "" }, new[] { "CBPV", "" }, new[] { "AR", "" },
                new[] { "ARORGDOC", "" }, new[] { "ARORGDOC", "C" }, new[] { "ARORGDOC", "D" }, new[] { "BL", "" }, new[] { "BL_OpenCN", "" },
                new[] { "GL", "" }, new[] { "JOURNAL", "" }, new[] { "AP", "" }, new[] { "PR", "" }, new[] { "PRApp", "" }, new[] { "PO", "" },
                new[] { "PRDO", "" }, new[] { "MSTGLGROUP", "" } };
            foreach (string[] module in modules)
            {
                frmULookupDoc lookup = new frmULookupDoc(module[0], "C001", module[1]);
                // Each message is prefixed with the module code so a failure names the module that
                // raised it.
                Assert.Empty(DbFixture.MessagesOf(() => lookup.Show()).Select(m => module[0] + ": " + m));
                Assert.Same(lookup.ds.Tables["list"], Grid(lookup).DataSource);
                lookup.Close();
            }
        }

        [Fact]
        public void CustomerDetailShowsAndSavesTheDocumentContact()
        {
            // CD0 sorts before CD1, so the form has to find CD1 by its key rather than by taking
            // the first row.
            DbFixture.Sql("INSERT INTO CustCont (branch, source, doc_no, fr_module, cust_name, addr1, tel) VALUES ('HQ', 'RCI', 'CD1', 'CB', 'Walk-in Customer', '2 Jalan Laut', '603-12345678'), "
                + "('HQ', 'RCI', 'CD0', 'CB', 'Other Customer', '', '')");
            // `frmCustDt` reads from the shared `MasterAdapter.ds`, so the contact table is loaded
            // into it first.
            Assert.True(sqlFinance.OpenTable(MasterTBName.CustomerCont, "Select * From CustCont Order By doc_no", ref MasterAdapter.ds));
            frmCustDt saved = new frmCustDt("HQ", "RCI", "CD1", "C001", "CB");
            Show(saved);
            Assert.Equal("Walk-in Customer", Find<TextBox>(saved, "txtName").Text);
            Assert.Equal("2 Jalan Laut", Find<TextBox>(saved, "txtBillAdd1").Text);
            Find<TextBox>(saved, "txtName").Text = "Walk-in Customer Sdn Bhd";
            // Saving changes the name and leaves the unedited telephone number as it was.
            Find<Button>(saved, "butSave").PerformClick();
            DataTable contacts = MasterAdapter.ds.Tables[MasterTBName.CustomerCont];
            Assert.Equal("Walk-in Customer Sdn Bhd", contacts.Select("doc_no = 'CD1'")[0]["cust_name"]);
            Assert.Equal("603-12345678", contacts.Select("doc_no = 'CD1'")[0]["tel"]);

            // CD2 has no contact yet, so the form opens blank. Saving then adds a row under module
            // CB without any message and closes the form.
            frmCustDt added = new frmCustDt("HQ", "RCI", "CD2", "C001", "CB");
            Show(added);
            Assert.Equal("", Find<TextBox>(added, "txtName").Text);
            Find<TextBox>(added, "txtName").Text = "New Contact";
            Assert.Empty(DbFixture.MessagesOf(() => Find<Button>(added, "butSave").PerformClick()));
            Assert.Equal("New Contact", contacts.Select("doc_no = 'CD2' and fr_module = 'CB'")[0]["cust_name"]);
            Assert.False(added.Visible);
        }
    }
}
