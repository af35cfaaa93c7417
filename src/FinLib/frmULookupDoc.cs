/*
 * A document lookup dialog shared by several finance modules: the module key given to a
 * constructor decides which search fields are offered, which SQL query runs and how the grid is
 * laid out. On load and on each Find click, SetGrid builds a SELECT whose conditions come from a
 * module-specific Where…Sql helper; each helper reads the criteria box, the chosen field and the
 * optional date range. GetList then fills the shared DataSet and binds it to the grid. Binding
 * raises the grid's InitializeLayout, which calls a matching Set…Grid method that captions, sizes,
 * formats and hides columns by name, so column names must agree between query and layout. A left
 * double-click on a row copies its visible cell texts into sSelected, sets bSelected and closes
 * the form.
 */
namespace ra.ce.fin.finLib
{
    using ra.ce.common;
    using ra.ce.fin.finMasterLib;
    using Infragistics.Win;
    using Infragistics.Win.UltraWinGrid;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    /// <summary>
    /// Callers construct it with a module key, show it, and after it closes check bSelected; when
    /// that is true, sSelected holds the picked row. A key must appear in SetCbo, SetGrid and
    /// ugDoc_InitializeLayout alike for a search to load and display.
    /// </summary>
    public class frmULookupDoc : System.Windows.Forms.Form
    {
        /// <summary>
        /// Filled only by a double-click in ugDoc_MouseDown and stays null until then. Its length
        /// equals the band's total column count, but only visible columns are copied, packed from
        /// index 0 in column order, so the slots after the last visible value stay null.
        /// </summary>
        public string[] sSelected;
        public System.Windows.Forms.Button butExit;
        public System.Windows.Forms.Button butFind;
        public System.Windows.Forms.TextBox txtCriteria;
        public System.Windows.Forms.ComboBox cboField;
        private System.Windows.Forms.GroupBox gbxDateFilter;
        private System.Windows.Forms.DateTimePicker dtpTo;
        private System.Windows.Forms.DateTimePicker dtpFr;
        private System.Windows.Forms.CheckBox chkByDate;
        private System.Windows.Forms.Label lblBGDate;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private UltraGrid ugDoc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblTotalRec;

        /// <summary>
        /// Used as an exact filter by the ARORGDOC and CVContra queries and as the request_dept
        /// value by PR. The one-argument constructor leaves it empty, and CVContra then adds no
        /// customer condition at all.
        /// </summary>
        string custCode = "";
        /// <summary>
        /// Module key driving every switch in this form; it is compared exactly and
        /// case-sensitively with the case labels.
        /// </summary>
        public string sModule = "";
        /// <summary>
        /// Chooses among the three ARORGDOC queries by the values "", "C" and "D"; any other value
        /// leaves the ARORGDOC query empty. The other modules ignore it.
        /// </summary>
        public string sDocType = ""; 
        /// <summary>
        /// Set to true only by a double-click on a first-band row, just before the form closes, so
        /// callers can tell a pick apart from Exit or the window's close box.
        /// </summary>
        public bool bSelected = false;
        /// <summary>
        /// Holds the result table named "list", filled by GetList through a ref call and bound to
        /// the grid. Being public, it lets a caller read whole rows, hidden columns included, after
        /// the form closes.
        /// </summary>
        public DataSet ds = new DataSet();
        /// <summary>
        /// Written only by WhereCVNoteSql, which stores its clause here as well as returning it.
        /// The other Where…Sql helpers declare a local of the same name that hides this field.
        /// </summary>
        private string sReturn = "";
        /// <summary>
        /// Designer container released in Dispose; InitializeComponent never assigns it, so it
        /// stays null here.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Leaves custCode and sDocType empty, so ARORGDOC runs its empty-sDocType query with an
        /// empty customer code, and CVContra applies no customer filter.
        /// </summary>
        public frmULookupDoc(string module)
        {
            this.sModule = module;
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets custCode for the modules that filter on it; sDocType stays empty, which selects the
        /// first ARORGDOC query.
        /// </summary>
        public frmULookupDoc(string module, string CustCode)
        {
            this.sModule = module;
            this.custCode = CustCode;
            this.InitializeComponent();
        }

        /// <summary>
        /// Takes all three values; ARORGDOC uses sDocT to choose among its three queries.
        /// </summary>
        public frmULookupDoc(string module, string CustCode, string sDocT)
        {
            this.sModule = module;
            this.custCode = CustCode;
            this.sDocType = sDocT;
            this.InitializeComponent();
        }

        /// <summary>
        /// Releases the components container only on an explicit dispose, then lets the base form
        /// free its controls and window handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style control setup. The row colours given to ugDoc here are replaced by those
        /// set in ugDoc_InitializeLayout once data is bound. cboField and txtCriteria sit inside
        /// gbxDateFilter, so their locations are relative to it. lblBGDate is added to the group
        /// box after chkByDate and so lies behind it as a coloured strip. chkByDate starts checked,
        /// so the first search is filtered by date. The Load handler is attached here, so no query
        /// runs until the form loads.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(frmULookupDoc));
            Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.butExit = new System.Windows.Forms.Button();
            this.butFind = new System.Windows.Forms.Button();
            this.txtCriteria = new System.Windows.Forms.TextBox();
            this.cboField = new System.Windows.Forms.ComboBox();
            this.ugDoc = new UltraGrid();
            this.gbxDateFilter = new System.Windows.Forms.GroupBox();
            this.dtpTo = new System.Windows.Forms.DateTimePicker();
            this.dtpFr = new System.Windows.Forms.DateTimePicker();
            this.chkByDate = new System.Windows.Forms.CheckBox();
            this.lblBGDate = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblTotalRec = new System.Windows.Forms.Label();
            ((ISupportInitialize) this.ugDoc).BeginInit();
            this.gbxDateFilter.SuspendLayout();
            this.SuspendLayout();
            this.butExit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.butExit.BackColor = Color.FromArgb(224, 224, 224);
            this.butExit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.butExit.FlatStyle = FlatStyle.Popup;
            this.butExit.Image = (Image) manager.GetObject("butExit.Image");
            this.butExit.Location = new Point(496, 16);
            this.butExit.Name = "butExit";
            this.butExit.Size = new Size(48, 26);
            this.butExit.TabIndex = 16;
            this.butExit.Text = "Exit";
            this.butExit.Click += new EventHandler(this.butExit_Click);
            this.butFind.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.butFind.BackColor = Color.FromArgb(224, 224, 224);
            this.butFind.Cursor = System.Windows.Forms.Cursors.Hand;
            this.butFind.FlatStyle = FlatStyle.Popup;
            this.butFind.Image = (Image) manager.GetObject("butFind.Image");
            this.butFind.Location = new Point(440, 16);
            this.butFind.Name = "butFind";
            this.butFind.Size = new Size(48, 26);
            this.butFind.TabIndex = 15;
            this.butFind.Click += new EventHandler(this.butFind_Click);
            this.txtCriteria.Location = new Point(24, 40);
            this.txtCriteria.Name = "txtCriteria";
            this.txtCriteria.Size = new Size(152, 20);
            this.txtCriteria.TabIndex = 14;
            this.txtCriteria.Text = "";
            this.cboField.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboField.Location = new Point(24, 16);
            this.cboField.Name = "cboField";
            this.cboField.Size = new Size(152, 21);
            this.cboField.TabIndex = 13;
            this.ugDoc.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ugDoc.Cursor = System.Windows.Forms.Cursors.Default;
            this.ugDoc.DisplayLayout.AutoFitColumns = true;
            this.ugDoc.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.ugDoc.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            this.ugDoc.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            appearance.BackColor = Color.Lavender;
            this.ugDoc.DisplayLayout.Override.RowAlternateAppearance = appearance;
            appearance2.BackColor = Color.LightCyan;
            this.ugDoc.DisplayLayout.Override.RowAppearance = appearance2;
            this.ugDoc.Location = new Point(8, 72);
            this.ugDoc.Name = "ugDoc";
            this.ugDoc.Size = new Size(536, 192);
            this.ugDoc.TabIndex = 18;
            this.ugDoc.MouseDown += new MouseEventHandler(this.ugDoc_MouseDown);
            this.ugDoc.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugDoc_InitializeLayout);
            this.gbxDateFilter.BackColor = Color.AliceBlue;
            this.gbxDateFilter.Controls.AddRange(new System.Windows.Forms.Control[] { this.dtpTo, this.dtpFr, this.chkByDate, this.lblBGDate, this.label6, this.label7, this.cboField, this.txtCriteria });
            this.gbxDateFilter.Location = new Point(8, 0);
            this.gbxDateFilter.Name = "gbxDateFilter";
            this.gbxDateFilter.Size = new Size(400, 72);
            this.gbxDateFilter.TabIndex = 147;
            this.gbxDateFilter.TabStop = false;
            this.dtpTo.Format = DateTimePickerFormat.Custom;
            this.dtpTo.Location = new Point(272, 48);
            this.dtpTo.Name = "dtpTo";
            this.dtpTo.Size = new Size(104, 20);
            this.dtpTo.TabIndex = 154;
            this.dtpFr.Format = DateTimePickerFormat.Custom;
            this.dtpFr.Location = new Point(272, 28);
            this.dtpFr.Name = "dtpFr";
            this.dtpFr.Size = new Size(104, 20);
            this.dtpFr.TabIndex = 153;
            this.chkByDate.BackColor = Color.LightSteelBlue;
            this.chkByDate.Checked = true;
            this.chkByDate.CheckState = CheckState.Checked;
            this.chkByDate.Location = new Point(208, 8);
            this.chkByDate.Name = "chkByDate";
            this.chkByDate.Size = new Size(112, 16);
            this.chkByDate.TabIndex = 152;
            this.chkByDate.Text = "Doc Date Search ";
            this.chkByDate.TextAlign = ContentAlignment.MiddleCenter;
            this.chkByDate.CheckedChanged += new EventHandler(this.chkByDate_CheckedChanged);
            this.lblBGDate.BackColor = Color.LightSteelBlue;
            this.lblBGDate.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblBGDate.ForeColor = Color.White;
            this.lblBGDate.Location = new Point(200, 8);
            this.lblBGDate.Name = "lblBGDate";
            this.lblBGDate.Size = new Size(192, 16);
            this.lblBGDate.TabIndex = 151;
            this.label6.Location = new Point(208, 48);
            this.label6.Name = "label6";
            this.label6.Size = new Size(48, 21);
            this.label6.TabIndex = 4;
            this.label6.Text = "To";
            this.label6.TextAlign = ContentAlignment.MiddleRight;
            this.label7.Location = new Point(208, 27);
            this.label7.Name = "label7";
            this.label7.Size = new Size(48, 21);
            this.label7.TabIndex = 3;
            this.label7.Text = "From";
            this.label7.TextAlign = ContentAlignment.MiddleRight;
            this.label1.Location = new Point(408, 55);
            this.label1.Name = "label1";
            this.label1.Size = new Size(80, 16);
            this.label1.TabIndex = 148;
            this.label1.Text = "Total Records";
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            this.lblTotalRec.BackColor = Color.FromArgb(224, 224, 224);
            this.lblTotalRec.BorderStyle = BorderStyle.FixedSingle;
            this.lblTotalRec.Location = new Point(488, 55);
            this.lblTotalRec.Name = "lblTotalRec";
            this.lblTotalRec.Size = new Size(56, 16);
            this.lblTotalRec.TabIndex = 149;
            this.lblTotalRec.Text = "0";
            this.lblTotalRec.TextAlign = ContentAlignment.MiddleRight;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = Color.White;
            this.ClientSize = new Size(552, 273);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblTotalRec, this.label1, this.gbxDateFilter, this.ugDoc, this.butExit, this.butFind });
            this.Name = "frmULookupDoc";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Documents Listing";
            this.Load += new EventHandler(this.frmULookupDoc_Load);
            ((ISupportInitialize) this.ugDoc).EndInit();
            this.gbxDateFilter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The order matters. SetUI sets the date range, and SetCbo fills and selects a search
        /// field, before SetGrid runs, because the Where…Sql helpers read dtpFr, dtpTo and
        /// cboField.Text while building the first query.
        /// </summary>
        private void frmULookupDoc_Load(object sender, System.EventArgs e)
        {
            this.SetUI();
            this.SetCbo();
            this.SetGrid();
        }

        private void SetUI()
        {
            // The default range comes from CommonUtil for today's date; the user can change it
            // before pressing Find.
            this.dtpFr.Value = CommonUtil.GetFirstDay(DateTime.Today);
            this.dtpTo.Value = CommonUtil.GetLastDay(DateTime.Today);

            StandardUI.SetDtpPro(ref this.dtpFr);
            StandardUI.SetDtpPro(ref this.dtpTo);
        }

        private void SetCbo()
        {
            // Each list offers only field names that the module's Where…Sql helper switches on;
            // the item text must match a case label there exactly, because the helpers compare
            // cboField.Text. CBPV alone offers "Vendor Name", which only WhereCBSql handles and
            // which refers to the Vendor table that the CBPV query joins.
            switch (sModule)
            {
                case "Contra":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Vendor");
                    this.cboField.Items.Add("Cheque No");
                    this.cboField.Items.Add("Bank");
                    break;
                case "CVContra":
                    this.cboField.Items.Add("Document No");
                    break;
                case "CBRC":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Customer");
                    this.cboField.Items.Add("Cheque No");
                    this.cboField.Items.Add("Bank");
                    break;
                case "CBPV":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Vendor");
                    this.cboField.Items.Add("Vendor Name");
                    this.cboField.Items.Add("Cheque No");
                    this.cboField.Items.Add("Bank");
                    break;
                case "AR":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Customer");
                    break;
                case "ARORGDOC":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Old Document No");
                    break;
                case "BL":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Customer");
                    break;
                case "GL":
                    this.cboField.Items.Add("Document No");
                    break;
                case "AP":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Vendor");
                    this.cboField.Items.Add("IRN No");
                    break;
                case "PR":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Condition");
                    break;
                // Same fields as PR; the two modules differ only in PR's request_dept condition in
                // SetGrid.
                case "PRApp":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Condition");
                    break;
                case "PO":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Vendor");
                    break;
                case "PRDO":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Vendor");
                    break;
                case "MSTGLGROUP":
                    this.cboField.Items.Add("Code");
                    this.cboField.Items.Add("Description");
                    break;
                case "BL_OpenCN":
                    this.cboField.Items.Add("Document No");
                    this.cboField.Items.Add("Customer");
                    break;
                case "JOURNAL":
                    this.cboField.Items.Add("Document No");
                    break;
            }

            // Selects the first item, "Document No" or, for MSTGLGROUP, "Code", so a search field
            // is always set. An sModule that matches no case leaves the list empty, and setting
            // index 0 on an empty ComboBox throws ArgumentOutOfRangeException, so the key must be
            // one of the labels above.
            this.cboField.SelectedIndex = 0;
        }

        /// <summary>
        /// Doubles every single quote so the text can sit inside a '…' SQL literal; for example
        /// it's becomes it''s. A null value comes back unchanged, and concatenating null in C# adds
        /// nothing to the string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds one SELECT for sModule and hands it to GetList. It runs on load and again on
        /// every Find click, so each search rebuilds the query from the current control values. An
        /// sModule with no case, or ARORGDOC with an sDocType other than "", "C" or "D", leaves
        /// strSql empty, and GetList is still called with that empty text.
        /// </summary>
        private void SetGrid()
        {

            string strSql = "";
            switch (sModule)
            {
                case "Contra":
                    // Reads CBBoth rows with cb_type 'C' through WhereContraNoteSql and left-joins
                    // Vendor on code and branch. The name column therefore exists even when no
                    // vendor matches, and SetCBGrid(false) expects that column.
                    strSql = "SELECT   CBBoth.branch, CBBoth.source, CBBoth.doc_no, Vendor.name, CBBoth.bank_code, " +
                                "           CBBoth.doc_date, CBBoth.trx_type, CBBoth.amount, CBBoth.posted " +
                                "           FROM         CBBoth LEFT OUTER JOIN " +
                                "           Vendor ON CBBoth.cust_code = Vendor.code AND CBBoth.branch = Vendor.branch " +                            
                                WhereContraNoteSql();
                    break;
                case "CVContra":
                    // balance is amount minus paid_amt plus note_amt; for example amount 100,
                    // paid_amt 30 and note_amt 5 give 75. Only approved = 1 rows with that sum
                    // above zero are listed. WhereCVNoteSql's text is placed between this
                    // condition and the ORDER BY.
                    strSql = "SELECT    InvArBoth.source, InvArBoth.doc_no, InvArBoth.cust_code,InvArBoth.doc_date, " +
                            "       InvArBoth.rate, InvArBoth.amount, InvArBoth.amount - InvArBoth.paid_amt + InvArBoth.note_amt AS balance " +
                            "FROM         InvArBoth " +
                            "WHERE   branch = '" + Profile.pBranch + "' AND (InvArBoth.approved = 1) AND ((InvArBoth.amount + InvArBoth.note_amt - InvArBoth.paid_amt)>0)" +
                            WhereCVNoteSql() + " ORDER BY doc_date";
                    break;
                case "BL":
                    // BL and BL_OpenCN share this query. WhereBLSql adds the extra trx_type and
                    // doc_type condition when sModule is BL_OpenCN, and qualifies some columns
                    // with the table name passed in.
                    strSql = " SELECT  InvArBoth.cust_code, InvArBoth.branch, InvArBoth.source, InvArBoth.doc_no, InvArBoth.doc_date, " +
                            "InvArBoth.amount, InvArBoth.bil_posted FROM InvArBoth  " +
                            WhereBLSql("InvArBoth") + " ORDER BY InvArBoth.doc_date";
                    break;
                case "BL_OpenCN":
                    strSql = " SELECT  InvArBoth.cust_code, InvArBoth.branch, InvArBoth.source, InvArBoth.doc_no, InvArBoth.doc_date, " +
                            "InvArBoth.amount, InvArBoth.bil_posted FROM InvArBoth  " +
                            WhereBLSql("InvArBoth") + " ORDER BY InvArBoth.doc_date";
                    break;
                case "CBRC":
                    // There is no Vendor join here, so the layout shows cust_code mapped to names
                    // through the Trader value list instead of a name column. WhereCBSql(true)
                    // restricts the rows to cb_type 'R'.
                    strSql = "SELECT   CBBoth.branch, CBBoth.source, CBBoth.doc_no, CBBoth.cust_code, CBBoth.bank_code, " +
                                "           CBBoth.doc_date, CBBoth.trx_type, CBBoth.amount, CBBoth.posted " +
                                "           FROM         CBBoth  " +
                                WhereCBSql(true);
                    break;
                case "CBPV":
                    // The CASE takes Vendor.name when the left join found a vendor row, and
                    // otherwise the vend_name stored on the CBBoth row, so documents whose party
                    // is missing from Vendor still show a name.
                    strSql = "SELECT     CBBoth.branch, CBBoth.source, CBBoth.doc_no, " +
                             "case WHEN Vendor.name is null THEN CBBoth.vend_name ELSE Vendor.name END AS name, CBBoth.bank_code, " +
                             "CBBoth.doc_date, CBBoth.trx_type, CBBoth.amount, CBBoth.posted " +
                             "FROM         CBBoth LEFT OUTER JOIN Vendor ON " +
                             "CBBoth.cust_code = Vendor.code AND CBBoth.branch = Vendor.branch " + WhereCBSql(false);
                    break;
                case "AR":
                    // WhereARSql supplies the branch, module and status conditions. o_doc_no gets
                    // no caption in SetARGrid, so it shows under its column name.
                    strSql = "SELECT    InvArBoth.branch, InvArBoth.source, InvArBoth.doc_no, InvArBoth.cust_code, InvArBoth.doc_date, InvArBoth.amount, " +
                                " InvArBoth.ar_posted, InvArBoth.o_doc_no " +
                                "FROM         InvArBoth " + WhereARSql();
                    break;
                case "ARORGDOC":
                    // All three queries require the current branch, cust_code equal to custCode
                    // and status other than 'R'. The empty case takes doc_type 'I' only and also
                    // needs a positive balance; "C" takes 'I' or 'D', and "D" takes 'I' or 'C',
                    // with only WhereArOrgSql's balance test.
                    switch (this.sDocType)
                    {
                        case "":
                            // Without coalesce, a null in amount, paid_amt or note_amt makes the
                            // balance null in SQL, and a null compared with > 0 is not true, so
                            // the row is left out. For example amount 100 with a null paid_amt
                            // gives a null balance.
                            strSql = "SELECT    InvArBoth.branch, InvArBoth.source, InvArBoth.doc_no, InvArBoth.cust_code,InvArBoth.doc_date, " +
                                            "       InvArBoth.curr, InvArBoth.rate, InvArBoth.amount, InvArBoth.amount - InvArBoth.paid_amt + InvArBoth.note_amt AS balance, " +
                                            "InvArBoth.o_doc_no " +
                                            "FROM         InvArBoth " +
                                            "WHERE   branch = '" + Profile.pBranch + "' AND (InvArBoth.doc_type = 'I') AND (InvArBoth.cust_code = '" + EscapeSql(custCode) + "') AND ((InvArBoth.amount + InvArBoth.note_amt - InvArBoth.paid_amt)>0) " +
                                            " and InvArBoth.status <>'R' " +
                                            WhereArOrgSql() + " ORDER BY doc_date";
                            break;
                        case "C":
                            // coalesce turns null amounts into 0, so amount 100 with null paid_amt
                            // and note_amt yields a balance of 100 instead of null.
                            strSql = "SELECT    InvArBoth.branch, InvArBoth.source, InvArBoth.doc_no, InvArBoth.cust_code,InvArBoth.doc_date, " +
                                            "       InvArBoth.curr, InvArBoth.rate, InvArBoth.amount, coalesce(InvArBoth.amount,0) - coalesce(InvArBoth.paid_amt,0) + coalesce(InvArBoth.note_amt,0) AS balance, " +
                                            "InvArBoth.o_doc_no " +
                                            "FROM         InvArBoth " +
                                            "WHERE   branch = '" + Profile.pBranch + "' AND (InvArBoth.doc_type = 'I' or InvArBoth.doc_type = 'D') AND (InvArBoth.cust_code = '" + EscapeSql(custCode) + "')  " +
                                            " and InvArBoth.status <>'R' " +
                                              WhereArOrgSql() + " ORDER BY doc_date";
                            break;
                        case "D":
                            strSql = "SELECT    InvArBoth.branch, InvArBoth.source, InvArBoth.doc_no, InvArBoth.cust_code,InvArBoth.doc_date, " +
                                            "       InvArBoth.curr, InvArBoth.rate, InvArBoth.amount, coalesce(InvArBoth.amount,0) - coalesce(InvArBoth.paid_amt,0) + coalesce(InvArBoth.note_amt,0) AS balance, " +
                                            "InvArBoth.o_doc_no " +
                                            "FROM         InvArBoth " +
                                            "WHERE   branch = '" + Profile.pBranch + "' AND (InvArBoth.doc_type = 'I' or InvArBoth.doc_type = 'C') AND (InvArBoth.cust_code = '" + EscapeSql(custCode) + "')  " +
                                            " and InvArBoth.status <>'R' " +
                                              WhereArOrgSql() + " ORDER BY doc_date";
                            break;
                    }
                    break;
                case "GL":
                    // Reads HGLHdr first; GetList then appends GLHdr rows chosen by the same
                    // WhereGLSql text and adds the posted flag that tells the two sources apart.
                    strSql = "Select source, doc_no,doc_date,curr,rate,amount from HGLHdr" + WhereGLSql() + " ORDER BY doc_date";
                    break;
                case "AP":
                    // Left-joins Vendor on branch and DMAPBoth.vendor to show the vendor name;
                    // WhereAPSql opens the WHERE clause itself.
                    strSql = "SELECT DMAPBoth.branch, DMAPBoth.source, DMAPBoth.doc_no, vendor.name, DMAPBoth.doc_date, DMAPBoth.amount, " +
                                " DMAPBoth.ap_posted , DMAPBoth.irn_no " +
                                " FROM DMAPBoth LEFT OUTER JOIN Vendor ON DMAPBoth.branch = vendor.branch AND DMAPBoth.vendor = vendor.code " + WhereAPSql();
                    break;
                case "PR":
                    // Limited to the current branch and to request_dept equal to custCode.
                    // WhereAPPRSql's text starts with AND because this WHERE is already open;
                    // PRApp below drops the request_dept condition.
                    strSql = "SELECT PRHdr.branch, PRHdr.source, PRHdr.doc_no, PRHdr.req_date, PRHdr.condition " +
                                " FROM PRHdr Where branch = '" + Profile.pBranch + "' and request_dept =  '" + EscapeSql(custCode) + "'" + WhereAPPRSql();
                    break;
                case "PRApp":
                    strSql = "SELECT PRHdr.branch, PRHdr.source, PRHdr.doc_no, PRHdr.req_date, PRHdr.condition " +
                                " FROM PRHdr Where branch = '" + Profile.pBranch + "' " + WhereAPPRSql();
                    break;
                case "PO":
                    // WherePOSql opens the WHERE clause, starting with the POHdr branch.
                    strSql = "SELECT POHdr.source, POHdr.doc_no, POHdr.doc_date, vendor.name, POHdr.amount " +
                                " FROM POHdr LEFT OUTER JOIN Vendor ON POHdr.branch = vendor.branch AND POHdr.vendor = vendor.code " + WherePOSql();
                    break;
                case "PRDO":
                    // Returns DOHdr's do_no and do_date together with both the vendor code and the
                    // joined vendor name.
                    strSql = "SELECT DOHdr.do_no, DOHdr.vendor,  vendor.name, DOHdr.do_date  " +
                                " FROM DOHdr LEFT OUTER JOIN Vendor ON DOHdr.branch = vendor.branch AND DOHdr.vendor = vendor.code " + WhereDOSql();
                    break;
                case "MSTGLGROUP":
                    // A ChartGrouping row is listed when any chart row in the same branch uses its
                    // code in one of three grouping columns. DISTINCT merges the repeats that
                    // arise when several chart rows point at the same group.
                    strSql = "SELECT distinct ChartGrouping.branch, ChartGrouping.code, ChartGrouping.descr, ChartGrouping.type " +
                             " FROM chart inner JOIN ChartGrouping ON chart.branch = ChartGrouping.branch AND " +
                             "(chart.rptGpSummRnE = ChartGrouping.code or chart.rptGpSummGL = ChartGrouping.code " +
                             "OR  Chart.rptBalanceSheet = ChartGrouping.code)" + WhereGLGroupSql();
                    break;
                case "JOURNAL":
                    // Same source and filter as GL, narrowed to fr_Module 'GL'. GetList appends
                    // GLHdr rows and adds a posted column only for the GL key, so this key never
                    // gets either.
                    strSql = "Select source, doc_no,doc_date,curr,rate,amount from HGLHdr" + WhereGLSql() + " AND fr_Module = 'GL'  ORDER BY doc_date";
                    break;
            }
            GetList(strSql);
        }
        
        /// <summary>
        /// Runs its steps in order and stops at the first failure, which StdMsgBox reports. The
        /// steps are: the Customer master table, the list query into ds, then the Trader table into
        /// the shared MasterAdapter.ds that the customer value lists read. Binding comes last, so a
        /// failed step leaves the grid and the record count unchanged. Any exception is caught and
        /// shown instead of passing out of the Load or Click handler.
        /// </summary>
        private void GetList(string sql)
        {
            try
            {
                //***Open Customer table***
                if (!MasterOpenTb.Customer(Profile.pBranch))
                {
                    StdMsgBox.OpenTableErr(ceSqlMethod.sqlFinance.GetErrorMsg, MasterTBName.Customer);
                    return;
                }

                // Fills the table named "list" in this.ds through the ref argument.
                if (!ceSqlMethod.sqlFinance.OpenTable("list", sql, ref this.ds))
                {
                    StdMsgBox.GeneralErr(ceSqlMethod.sqlFinance.GetErrorMsg, "OpenTable");
                    return;
                }
                //***Open Name Adapter***
                MasterAdapter.SetTraderAd();

                //***Open Name Manager***
                string strsql;
                // With Profile.bConsolidate set, traders from every branch are loaded; otherwise
                // only those of the current branch. Both forms order by trader.
                if (Profile.bConsolidate)
                    strsql = "Select * From " + MasterTBName.Trader + " Order By trader";
                else
                    strsql = "Select * From " + MasterTBName.Trader + " Where Branch = '" + Profile.pBranch + "' Order By trader";

                // Loads into MasterAdapter.ds and adTrader, state shared through the MasterAdapter
                // type. SetCBGrid, SetARGrid, SetBLGrid and SetArOrgGrid read the Trader table
                // from it when ugDoc binds.
                if (!ceSqlMethod.sqlWorkRef.OpenTable(MasterTBName.Trader, strsql, ref MasterAdapter.ds, ref MasterAdapter.adTrader))
                {
                    StdMsgBox.OpenTableErr(ceSqlMethod.sqlWorkRef.GetErrorMsg, MasterTBName.Trader);
                    return;
                }

                //***Open Transfer Status GL***
                if (this.sModule == "GL")
                {
                    // The HGLHdr query returns no posted column, so one is added before any rows
                    // are appended. The Contains check keeps a table that already has the column
                    // from getting a second one, which DataColumnCollection.Add would reject.
                    if (!ds.Tables["list"].Columns.Contains("posted"))
                        ds.Tables["list"].Columns.Add("posted", typeof(System.Boolean));

                    // Every row present at this point came from HGLHdr and is marked true before
                    // the GLHdr rows arrive.
                    for (int iRow = 0; iRow < ds.Tables["list"].Rows.Count; iRow++)
                        ds.Tables["list"].Rows[iRow]["posted"] = true;

                    string strSql;
                    strSql = "Select source, doc_no,doc_date,curr,rate,amount from GLHdr" + this.WhereGLSql() + " ORDER BY doc_date";

                    // Appends GLHdr rows to the same "list" table. The GLHdr query has no posted
                    // column either, so these rows get their posted value in the loop below.
                    if (!ceSqlMethod.sqlFinance.OpenTableAppend("list", strSql, ref this.ds))
                    {
                        StdMsgBox.GeneralErr(ceSqlMethod.sqlFinance.GetErrorMsg, "OpenTable");
                        return;
                    }

                    // Rows that ConvertObjToBool does not read as true are set to false. The
                    // HGLHdr rows, already true, keep that value, so the Posted column ends up
                    // separating the two sources.
                    for (int iRow = 0; iRow < ds.Tables["list"].Rows.Count; iRow++)
                    {
                        if (!ConvertUtil.ConvertObjToBool(ds.Tables["list"].Rows[iRow]["posted"]))
                            ds.Tables["list"].Rows[iRow]["posted"] = false;
                    }
                }

                //***Map Dataset With UGrid***

                this.ugDoc.DataSource = this.ds.Tables[0];
                // Assigning DataSource raises InitializeLayout and the per-module column setup;
                // the label then shows the row count of the bound table.
                this.lblTotalRec.Text = this.ds.Tables[0].Rows.Count.ToString();
            }
            catch (Exception e)
            {
                // Shows the exception's source and message under the GetList title.
                StdMsgBox.GeneralErr(e.Source + "\n" + e.Message, "GetList");
            }
        }

        /// <summary>
        /// Returns only AND conditions, for use after the WHERE that SetGrid writes for PR and
        /// PRApp. Empty criteria with the date box unchecked give an empty string. The searches are
        /// substring matches, LIKE '%text%'.
        /// </summary>
        private string WhereAPPRSql()
        {
            string sReturn = "";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND (doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                    case "Condition":
                        sReturn = sReturn + " AND (condition like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                }
            }

            // Dates are written with the "dd/MMM/yyyy" pattern, whose month part is the current
            // culture's abbreviated month name. Both ends of the range are inclusive through >=
            // and <=.
            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND (req_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "') and (req_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "')";

            return sReturn;
        }

        /// <summary>
        /// Opens the WHERE with the POHdr branch. "Vendor" searches the joined Vendor name, not a
        /// vendor code.
        /// </summary>
        private string WherePOSql()
        {
            string sReturn = " Where (POHdr.branch = '" + Profile.pBranch + "') ";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND (doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                    case "Vendor":
                        sReturn = sReturn + " AND (name like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                }
            }

            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND (doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "') and (doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "')";

            return sReturn;
        }

        /// <summary>
        /// Keeps AP-module rows, plus DM-module rows only once dm_posted is 1, all within the
        /// current branch. "Vendor" matches DMAPBoth.code by substring, while the grid shows the
        /// joined Vendor.name.
        /// </summary>
        private string WhereAPSql()
        {
            String sReturn = " Where ((fr_module='AP') or (dm_posted = 1 and fr_module='DM' ) )   ";

            sReturn = sReturn + " AND DMAPBoth.Branch ='" + Profile.pBranch + "' ";

            if (this.txtCriteria.Text != "")
            {

                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND (DMAPBoth.doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                    case "Vendor":
                        sReturn = sReturn + " AND (DMAPBoth.code like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                    case "IRN No":
                        sReturn = sReturn + " AND (DMAPBoth.irn_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                }
            }

            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND (DMAPBoth.doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "') and (DMAPBoth.doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "')";

            return sReturn;
        }

        /// <summary>
        /// bRC chooses cb_type 'R' for the CBRC query or 'P' for CBPV; both exclude status 'C'.
        /// "Customer" and "Vendor" both match CBBoth.cust_code, because both queries keep the party
        /// code in that column.
        /// </summary>
        private string WhereCBSql(bool bRC)
        {
            string sReturn = "";

            if (bRC)
                sReturn = " Where CBBoth.branch = '" + Profile.pBranch + "' AND CBBoth.cb_type = 'R' and CBBoth.status <> 'C'";
            else
                sReturn = " Where CBBoth.branch = '" + Profile.pBranch + "' AND CBBoth.cb_type = 'P'and CBBoth.status <> 'C'";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND CBBoth.doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Customer":
                        sReturn = sReturn + " AND CBBoth.cust_code like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Cheque No":
                        sReturn = sReturn + " AND CBBoth.cheque_no like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Bank":
                        sReturn = sReturn + " AND CBBoth.bank_code like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Vendor":
                        sReturn = sReturn + " AND CBBoth.cust_code like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    // Matches either the joined Vendor.name or the vend_name stored on the row, in
                    // line with the CASE in the CBPV query. Vendor is only in scope where the
                    // query joins it.
                    case "Vendor Name":
                        sReturn = sReturn + " AND (Vendor.name like '%" + EscapeSql(this.txtCriteria.Text) + "%'" +
                                " OR CBBoth.vend_name like '%" + EscapeSql(this.txtCriteria.Text) + "%') ";
                        break;
                    
                }
            }

            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND CBBoth.doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "' and CBBoth.doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "'";

            return sReturn;
        }

        /// <summary>
        /// Admits rows that came from BL only once bil_posted is 1, and AR rows whose status is not
        /// 'R'. Every row is limited to the current branch.
        /// </summary>
        private string WhereARSql()
        {

            string sReturn = " Where InvArBoth.branch = '" + Profile.pBranch + "' AND ((InvArBoth.fr_module='BL' AND InvArBoth.bil_posted = 1) or (InvArBoth.fr_module='AR'  and InvArBoth.status <>'R')) ";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND (InvArBoth.doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                    case "Customer":
                        sReturn = sReturn + " AND (InvArBoth.cust_code like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                }
            }

            if (this.chkByDate.Checked)
            {
                sReturn = sReturn + " AND (InvArBoth.doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "') and (InvArBoth.doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "')";
            }

            return sReturn;
        }

        /// <summary>
        /// Returns AND conditions for the three ARORGDOC queries. When DefaultCB.CBOverpaid is
        /// false, the outstanding amount rounded to 2 places must be above zero, dates or not. For
        /// example amount 100, paid_amt 99.996 and note_amt 0 leave 0.004, which rounds to 0.00 and
        /// is dropped. When it is true, no balance condition is added here, so the "C" and "D"
        /// queries also list documents with a zero or negative balance.
        /// </summary>
        private string WhereArOrgSql()
        {
            string sReturn = "";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Old Document No":
                        sReturn = sReturn + " AND o_doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                }
            }

            if (DefaultCB.CBOverpaid)
            {
                if (chkByDate.Checked)
                {
                    sReturn = sReturn + " AND doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "' and doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "'";
                }
            }
            else
            {
                if (chkByDate.Checked)
                {
                    sReturn = sReturn + " AND doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "' and doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "' and round(amount - paid_amt + note_amt,2) > 0";
                }
                else
                    sReturn += " AND round(amount - paid_amt + note_amt,2) > 0";
            }

            return sReturn;
        }

        /// <summary>
        /// Shared by the GL and JOURNAL queries and by the GLHdr append in GetList, so both GL
        /// tables are filtered identically. JOURNAL adds its fr_Module condition after this text.
        /// </summary>
        private string WhereGLSql()
        {
            string sReturn = " where branch = '" + Profile.pBranch + "'";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                }
            }

            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "' and doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "'";

            return sReturn;
        }

        /// <summary>
        /// Filters only on branch and on code or description; chkByDate and the pickers have no
        /// effect for MSTGLGROUP.
        /// </summary>
        private string WhereGLGroupSql()
        {
            string sReturn = " where ChartGrouping.branch = '" + Profile.pBranch + "'";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Code":
                        sReturn = sReturn + " AND ChartGrouping.code like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Description":
                        sReturn = sReturn + " AND ChartGrouping.descr like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                }
            }
            return sReturn;
        }
         
        /// <summary>
        /// Limits CBBoth to cb_type 'C' with a status other than 'C' in the current branch.
        /// "Vendor" matches the cust_code column, not the joined vendor name.
        /// </summary>
        private string WhereContraNoteSql()
        {
            string sReturn = " Where CBBoth.branch = '" + Profile.pBranch + "' AND CBBoth.cb_type = 'C' and CBBoth.status <> 'C'";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND CBBoth.doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Vendor":
                        sReturn = sReturn + " AND CBBoth.cust_code like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Cheque No":
                        sReturn = sReturn + " AND CBBoth.cheque_no like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                    case "Bank":
                        sReturn = sReturn + " AND CBBoth.bank_code like '%" + EscapeSql(this.txtCriteria.Text) + "%'";
                        break;
                }
            }

            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND CBBoth.doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "' and CBBoth.doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "'";

            return sReturn;
        }

        /// <summary>
        /// Only enables or disables the pickers. The Where…Sql helpers test chkByDate.Checked
        /// themselves, so while it is unchecked the pickers keep their values but play no part in
        /// the query.
        /// </summary>
        private void chkByDate_CheckedChanged(object sender, System.EventArgs e)
        {
            this.dtpFr.Enabled = chkByDate.Checked;
            this.dtpTo.Enabled = chkByDate.Checked;
        }

        /// <summary>
        /// Rebuilds and reruns the whole query with the current criteria, field and date range.
        /// </summary>
        private void butFind_Click(object sender, System.EventArgs e)
        {
            this.SetGrid();
        }

        /// <summary>
        /// Raised by the grid when a data source is bound, so it runs after every search. The
        /// shared styling here replaces the row colours set in InitializeComponent, and the module
        /// switch then applies per-column captions, widths, formats and hidden flags. Hidden flags
        /// matter beyond looks, because ugDoc_MouseDown copies only visible columns into sSelected.
        /// </summary>
        private void ugDoc_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            // Initial grid
            e.Layout.Appearance.BackColor = Color.Gainsboro;
            e.Layout.Override.RowAlternateAppearance.BackColor = Color.AliceBlue;
            e.Layout.Override.RowAppearance.BackColor = Color.GhostWhite;
            e.Layout.Override.HeaderAppearance.BackColor = Color.LightSteelBlue;
            e.Layout.Override.HeaderAppearance.ForeColor = Color.Black;
            // Header clicks can sort by several columns, and a cell click selects the whole row
            // instead of entering the cell.
            e.Layout.Override.HeaderClickAction = HeaderClickAction.SortMulti;
            e.Layout.Override.CellClickAction = CellClickAction.RowSelect;
            e.Layout.Override.AllowUpdate = DefaultableBoolean.False;

            // Contra and CBPV share the name-column layout. GL and JOURNAL share SetGLGrid, which
            // checks sModule itself before touching the posted column.
            switch (this.sModule)
            {
                case "Contra":
                    this.SetCBGrid(false);
                    break;
                case "CVContra":
                    this.SetCVGrid();
                    break;
                case "CBRC":
                    this.SetCBGrid(true);
                    break;
                case "CBPV":
                    this.SetCBGrid(false);
                    break;
                case "AR":
                    this.SetARGrid();
                    break;
                case "ARORGDOC":
                    this.SetArOrgGrid();
                    break;
                case "GL":
                    this.SetGLGrid();
                    break;
                case "JOURNAL":
                    this.SetGLGrid();
                    break;
                case "AP":
                    this.SetAPGrid();
                    break;
                case "BL":
                    this.SetBLGrid();
                    break;
                case "BL_OpenCN":
                    this.SetBLGrid();
                    break;
                case "PR":
                    this.SetAPPRGrid();
                    break;
                case "PRApp":
                    this.SetAPPRGrid();
                    break;
                case "PO":
                    this.SetAPPOGrid();
                    break;
                case "PRDO":
                    this.SetPRDOGrid();
                    break;
                case "MSTGLGROUP":                    
                    this.SetGLGroupGrid();      
                    break;
            }

        }

        /// <summary>
        /// Only rate is hidden, so a CVContra pick returns source, doc_no, cust_code, doc_date,
        /// amount and balance, and the seventh slot of sSelected stays null. cust_code shows the
        /// raw code here, with no Trader value list.
        /// </summary>
        private void SetCVGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 50;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Document No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Header.Caption = "Doc. Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Width = 100;

            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Header.Caption = "Customer";
            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Width = 80;

            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Header.Caption = "Amount";
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Width = 120;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Format = FinancialSetting.AmountFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

            this.ugDoc.DisplayLayout.Bands[0].Columns["balance"].Header.Caption = "Outstanding";
            this.ugDoc.DisplayLayout.Bands[0].Columns["balance"].Width = 120;
            this.ugDoc.DisplayLayout.Bands[0].Columns["balance"].Format = FinancialSetting.AmountFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["balance"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

            this.ugDoc.DisplayLayout.Bands[0].Columns["rate"].Hidden = true;
        }

        /// <summary>
        /// No column is hidden, so a pick returns all four query columns: do_no, vendor, name,
        /// do_date.
        /// </summary>
        private void SetPRDOGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["do_no"].Header.Caption = "DO No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["do_no"].Width = 150;

            this.ugDoc.DisplayLayout.Bands[0].Columns["vendor"].Header.Caption = "vendor";
            this.ugDoc.DisplayLayout.Bands[0].Columns["vendor"].Width = 350;

            this.ugDoc.DisplayLayout.Bands[0].Columns["name"].Header.Caption = "Name";
            this.ugDoc.DisplayLayout.Bands[0].Columns["name"].Width = 350;

            this.ugDoc.DisplayLayout.Bands[0].Columns["vendor"].Width = 350;

            this.ugDoc.DisplayLayout.Bands[0].Columns["do_date"].Header.Caption = "DO Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["do_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["do_date"].Width = 100;
        }

        /// <summary>
        /// Hides branch, so a pick returns source, doc_no, req_date and condition. The value list
        /// shows the condition codes U, D and O in the grid under their labels.
        /// </summary>
        private void SetAPPRGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["branch"].Hidden = true;

            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Doc No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;

            this.ugDoc.DisplayLayout.Bands[0].Columns["req_date"].Header.Caption = "Request Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["req_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["req_date"].Width = 100;

            this.ugDoc.DisplayLayout.Bands[0].Columns["condition"].Header.Caption = "Condition";
            this.ugDoc.DisplayLayout.Bands[0].Columns["condition"].Width = 90;

            Infragistics.Win.ValueList objValueList = new Infragistics.Win.ValueList();
            objValueList.ValueListItems.Add("U", "Urgent");
            objValueList.ValueListItems.Add("D", "Direct Offer");
            objValueList.ValueListItems.Add("O", "Others");
            this.ugDoc.DisplayLayout.Bands[0].Columns["condition"].ValueList = objValueList;
        }

        /// <summary>
        /// No column is hidden, so all five query columns reach sSelected in query order: source,
        /// doc_no, doc_date, name, amount.
        /// </summary>
        private void SetAPPOGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Doc No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;

            this.ugDoc.DisplayLayout.Bands[0].Columns["name"].Header.Caption = "Vendor";
            this.ugDoc.DisplayLayout.Bands[0].Columns["name"].Width = 350;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Header.Caption = "Doc Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Width = 100;

            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Header.Caption = "Amount";
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Width = 120;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Format = FinancialSetting.AmountFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
        }

        /// <summary>
        /// Hides branch, so a pick returns source, doc_no, name, doc_date, amount, ap_posted and
        /// irn_no in query order. The captions set here do not change that order.
        /// </summary>
        private void SetAPGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["branch"].Hidden = true;

            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Doc No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;

            this.ugDoc.DisplayLayout.Bands[0].Columns["irn_no"].Header.Caption = "IRN No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["irn_no"].Width = 150;

            this.ugDoc.DisplayLayout.Bands[0].Columns["name"].Header.Caption = "Vendor";
            this.ugDoc.DisplayLayout.Bands[0].Columns["name"].Width = 350;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Header.Caption = "Doc Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Width = 100;

            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Header.Caption = "Amount";
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Width = 120;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Format = FinancialSetting.AmountFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

            this.ugDoc.DisplayLayout.Bands[0].Columns["ap_posted"].Header.Caption = "Transfer";
            this.ugDoc.DisplayLayout.Bands[0].Columns["ap_posted"].Width = 40;
        }

        /// <summary>
        /// With bRC true, cust_code gets a value list built from every Trader row, mapping each
        /// trader code to its name, and is widened to hold the name. Otherwise the method captions
        /// the name column that the Contra and CBPV queries return. The remaining columns are set
        /// the same way in both cases.
        /// </summary>
        private void SetCBGrid(bool bRC)
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["branch"].Hidden = true;

            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Doc No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;


            if (bRC)
            {
                Infragistics.Win.ValueList objValueList = new Infragistics.Win.ValueList();
                string sKey = "";
                string sValue = "";

                DataRow objRow = null;

                if (MasterAdapter.ds.Tables[MasterTBName.Trader].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < MasterAdapter.ds.Tables[MasterTBName.Trader].Rows.Count; iRow++)
                    {
                        objRow = MasterAdapter.ds.Tables[MasterTBName.Trader].Rows[iRow];
                        sKey = objRow["trader"].ToString();
                        sValue = objRow["name"].ToString();

                        objValueList.ValueListItems.Add(sKey, sValue);
                    }
                }

                this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].ValueList = objValueList;
                this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Header.Caption = "Customer";
                this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Width = 350;
            }
            else
            {
                this.ugDoc.DisplayLayout.Bands[0].Columns["name"].Header.Caption = "Vendor";
                this.ugDoc.DisplayLayout.Bands[0].Columns["name"].Width = 350;
            }

            this.ugDoc.DisplayLayout.Bands[0].Columns["bank_code"].Header.Caption = "Bank Code";
            this.ugDoc.DisplayLayout.Bands[0].Columns["bank_code"].Width = 100;
            this.ugDoc.DisplayLayout.Bands[0].Columns["bank_code"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Header.Caption = "Doc Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Width = 100;

            this.ugDoc.DisplayLayout.Bands[0].Columns["trx_type"].Header.Caption = "Trx Type";
            this.ugDoc.DisplayLayout.Bands[0].Columns["trx_type"].Width = 50;

            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Header.Caption = "Amount";
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Width = 120;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Format = FinancialSetting.AmountFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

            this.ugDoc.DisplayLayout.Bands[0].Columns["posted"].Header.Caption = "Transfer";
            this.ugDoc.DisplayLayout.Bands[0].Columns["posted"].Width = 40;
        }

        /// <summary>
        /// Builds the same Trader value list as SetCBGrid, anew on each bind, from
        /// MasterAdapter.ds, which GetList reloads just before binding.
        /// </summary>
        private void SetARGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["branch"].Hidden = true;

            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Doc No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;

            Infragistics.Win.ValueList objValueList = new Infragistics.Win.ValueList();
            string sKey = "";
            string sValue = "";

            DataRow objRow = null;
            if (MasterAdapter.ds.Tables[MasterTBName.Trader].Rows.Count > 0)
            {
                for (int iRow = 0; iRow < MasterAdapter.ds.Tables[MasterTBName.Trader].Rows.Count; iRow++)
                {
                    objRow = MasterAdapter.ds.Tables[MasterTBName.Trader].Rows[iRow];
                    sKey = objRow["trader"].ToString();
                    sValue = objRow["name"].ToString();

                    objValueList.ValueListItems.Add(sKey, sValue);
                }
            }
            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].ValueList = objValueList;
            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Header.Caption = "Customer";
            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Width = 350;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Header.Caption = "Doc Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Width = 100;

            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Header.Caption = "Amount";
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Width = 120;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Format = FinancialSetting.AmountFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

            this.ugDoc.DisplayLayout.Bands[0].Columns["ar_posted"].Header.Caption = "Transfer";
            this.ugDoc.DisplayLayout.Bands[0].Columns["ar_posted"].Width = 40;
        }

        /// <summary>
        /// Used for both BL and BL_OpenCN. With branch hidden, a pick returns cust_code, source,
        /// doc_no, doc_date, amount and bil_posted.
        /// </summary>
        private void SetBLGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["branch"].Hidden = true;

            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Doc No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;

            Infragistics.Win.ValueList objValueList = new Infragistics.Win.ValueList();
            string sKey = "";
            string sValue = "";

            DataRow objRow = null;
            if (MasterAdapter.ds.Tables[MasterTBName.Trader].Rows.Count > 0)
            {
                for (int iRow = 0; iRow < MasterAdapter.ds.Tables[MasterTBName.Trader].Rows.Count; iRow++)
                {
                    objRow = MasterAdapter.ds.Tables[MasterTBName.Trader].Rows[iRow];
                    sKey = objRow["trader"].ToString();
                    sValue = objRow["name"].ToString();

                    objValueList.ValueListItems.Add(sKey, sValue);
                }
            }

            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].ValueList = objValueList;
            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Header.Caption = "Customer";
            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Width = 350;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Header.Caption = "Doc Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Width = 100;

            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Header.Caption = "Amount";
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Width = 120;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].Format = FinancialSetting.AmountFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

            this.ugDoc.DisplayLayout.Bands[0].Columns["bil_posted"].Header.Caption = "Transfer";
            this.ugDoc.DisplayLayout.Bands[0].Columns["bil_posted"].Width = 40;
        }

        /// <summary>
        /// With FinancialSetting.bSingleCurr set, curr and rate are hidden; otherwise both are
        /// shown, and UWinGridUtil formats rate. For GL in single-currency mode, a pick fills five
        /// slots: source, doc_no, doc_date, amount, posted.
        /// </summary>
        private void SetGLGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Doc No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Header.Caption = "Doc Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Width = 100;

            UWinGridUtil.SetUColAmtFormat(this.ugDoc.DisplayLayout.Bands[0].Columns["amount"], "Amount", 120);

            if (FinancialSetting.bSingleCurr)
            {
                this.ugDoc.DisplayLayout.Bands[0].Columns["curr"].Hidden = true;
                this.ugDoc.DisplayLayout.Bands[0].Columns["rate"].Hidden = true;
            }
            else
            {
                this.ugDoc.DisplayLayout.Bands[0].Columns["curr"].Header.Caption = "Currency";
                this.ugDoc.DisplayLayout.Bands[0].Columns["curr"].Width = 60;
                UWinGridUtil.SetUColRateFormat(this.ugDoc.DisplayLayout.Bands[0].Columns["rate"], "Rate", 120);
            }

            // JOURNAL's table never receives a posted column from GetList, so its caption and
            // width are set only for other keys.
            if (this.sModule != "JOURNAL")
            {
                this.ugDoc.DisplayLayout.Bands[0].Columns["posted"].Header.Caption = "Posted";
                this.ugDoc.DisplayLayout.Bands[0].Columns["posted"].Width = 80;
            }
        }

        /// <summary>
        /// Hides branch, so a pick returns code, descr and type in query order, even though the
        /// Type caption is set first.
        /// </summary>
        private void SetGLGroupGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["branch"].Hidden = true;

            this.ugDoc.DisplayLayout.Bands[0].Columns["type"].Header.Caption = "Type";
            this.ugDoc.DisplayLayout.Bands[0].Columns["type"].Width = 60;
            
            this.ugDoc.DisplayLayout.Bands[0].Columns["code"].Header.Caption = "Code";
            this.ugDoc.DisplayLayout.Bands[0].Columns["code"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["descr"].Header.Caption = "Description";
            this.ugDoc.DisplayLayout.Bands[0].Columns["descr"].Width = 150;
        }

        /// <summary>
        /// Hides branch, curr and rate, so of the ten query columns a pick returns seven: source,
        /// doc_no, cust_code, doc_date, amount, balance, o_doc_no.
        /// </summary>
        private void SetArOrgGrid()
        {
            this.ugDoc.DisplayLayout.Bands[0].Columns["branch"].Hidden = true;

            this.ugDoc.DisplayLayout.Bands[0].Columns["curr"].Hidden = true;
            this.ugDoc.DisplayLayout.Bands[0].Columns["rate"].Hidden = true;

            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Header.Caption = "Source";
            this.ugDoc.DisplayLayout.Bands[0].Columns["source"].Width = 60;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Header.Caption = "Doc No";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_no"].Width = 150;

            Infragistics.Win.ValueList objValueList = new Infragistics.Win.ValueList();
            string sKey = "";
            string sValue = "";

            DataRow objRow = null;
            if (MasterAdapter.ds.Tables[MasterTBName.Trader].Rows.Count > 0)
            {
                for (int iRow = 0; iRow < MasterAdapter.ds.Tables[MasterTBName.Trader].Rows.Count; iRow++)
                {
                    objRow = MasterAdapter.ds.Tables[MasterTBName.Trader].Rows[iRow];
                    sKey = objRow["trader"].ToString();
                    sValue = objRow["name"].ToString();

                    objValueList.ValueListItems.Add(sKey, sValue);
                }
            }

            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].ValueList = objValueList;
            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Header.Caption = "Customer";
            this.ugDoc.DisplayLayout.Bands[0].Columns["cust_code"].Width = 350;

            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Header.Caption = "Doc Date";
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Format = SystemSetting.DateFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["doc_date"].Width = 100;

            UWinGridUtil.SetUColAmtFormat(this.ugDoc.DisplayLayout.Bands[0].Columns["amount"], "Amount", 120);

            this.ugDoc.DisplayLayout.Bands[0].Columns["balance"].Header.Caption = "Outstanding";
            this.ugDoc.DisplayLayout.Bands[0].Columns["balance"].Width = 120;
            this.ugDoc.DisplayLayout.Bands[0].Columns["balance"].Format = FinancialSetting.AmountFormat;
            this.ugDoc.DisplayLayout.Bands[0].Columns["balance"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
        }

        /// <summary>
        /// Closes without setting bSelected, so callers see no pick.
        /// </summary>
        private void butExit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void ugDoc_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // MouseDown with Clicks equal to 2 catches the second press of a left double-click.
            if (e.Clicks == 2 && e.Button == MouseButtons.Left)
            {
                // e.X and e.Y are grid client coordinates; the element found there is resolved to
                // the row that contains it.
                UIElement element = this.ugDoc.DisplayLayout.UIElement.ElementFromPoint(new Point(e.X, e.Y));
                UltraGridRow row = (UltraGridRow) element.GetContext(typeof(UltraGridRow));

                // A hit on a header or on empty grid area gives no row, and the click is ignored.
                if (row == null)
                    return;

                // Only rows of the first band are picked; the column walk below reads Bands[0]
                // alone.
                if (row.Band.Index != 0 )
                    return;

                this.bSelected = true;
                // Sized by the total column count, hidden columns included, while iCol advances
                // only for visible ones. With eight columns and one hidden, indexes 0 to 6 are
                // filled and index 7 stays null.
                this.sSelected = new string[this.ugDoc.DisplayLayout.Bands[0].Columns.Count];

                int iCol = 0;
                // Walks the band's Columns collection by index and copies each visible cell's
                // Text.
                for(int i=0; i< this.ugDoc.DisplayLayout.Bands[0].Columns.Count; i++)
                {
                    if(!this.ugDoc.DisplayLayout.Bands[0].Columns[i].Hidden)
                    {
                        this.sSelected[iCol] = row.Cells[this.ugDoc.DisplayLayout.Bands[0].Columns[i]].Text;
                        iCol ++;
                    }
                }

                // Closes the form right after the copy; the caller reads bSelected and sSelected
                // afterwards.
                this.Close();
            }
        }

        private string WhereBLSql()
        {
            string sReturn = " Where branch='" + Profile.pBranch + "' and (fr_module='BL') and (status <>'R') ";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND (doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                    case "Customer":
                        sReturn = sReturn + " AND (cust_code like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                }
            }

            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND (doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "') and (doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "')";

            return sReturn;
        }


        /// <summary>
        /// tbname qualifies branch, fr_module, doc_no and doc_date. status, trx_type, doc_type and
        /// cust_code stay bare, which resolves because the BL queries read InvArBoth alone.
        /// </summary>
        private string WhereBLSql(string tbname)
        {
            string sReturn = " Where " + tbname + ".branch='" + Profile.pBranch + "' and " + tbname + ".fr_module='BL' and (status <>'R') ";


            if (this.sModule == "BL_OpenCN")
            {
                // BL_OpenCN narrows BL to trx_type 'O' with doc_type 'C' or 'D'; plain BL takes
                // every BL row whose status is not 'R'.
                sReturn += " AND trx_type='O' AND doc_type in('C', 'D') ";
            }

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND (" + tbname + ".doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                    case "Customer":
                        sReturn = sReturn + " AND (cust_code like '%" + EscapeSql(this.txtCriteria.Text) + "%')";

                        break;
                }
            }

            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND (" + tbname + ".doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "') and (" + tbname + ".doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "')";

            return sReturn;
        }

        /// <summary>
        /// Opens the WHERE with DOHdr.branch. "Document No" searches do_no, and "Vendor" searches
        /// the joined Vendor name.
        /// </summary>
        private string WhereDOSql()
        {
            string sReturn = " Where (DOHdr.branch = '" + Profile.pBranch + "') ";

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        sReturn = sReturn + " AND (DOHdr.do_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                    case "Vendor":
                        sReturn = sReturn + " AND (Vendor.name like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                }
            }

            if (this.chkByDate.Checked)
                sReturn = sReturn + " AND (do_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "') and (do_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "')";

            return sReturn;
        }


        // for CV contra note use
        private string WhereCVNoteSql()
        {
            // The clause is built in the sReturn field. The customer condition is added only when
            // custCode is non-empty, so the one-argument constructor lists open items for every
            // customer.
            this.sReturn = "";

            if (this.custCode != "")
            {
                // The text starts with AND and no leading space; it follows the ')' that ends the
                // fixed CVContra condition in SetGrid.
                this.sReturn = "AND (InvArBoth.cust_code = '" + EscapeSql(this.custCode) + "') ";
            }

            if (this.txtCriteria.Text != "")
            {
                switch (this.cboField.Text)
                {
                    case "Document No":
                        this.sReturn = this.sReturn + " AND (doc_no like '%" + EscapeSql(this.txtCriteria.Text) + "%')";
                        break;
                }
            }

            // Same inclusive date range as the other helpers, left unqualified because the
            // CVContra query reads InvArBoth alone.
            if (this.chkByDate.Checked)
            {
                this.sReturn = this.sReturn + " AND (doc_date >= '" + this.dtpFr.Value.ToString("dd/MMM/yyyy") + "') and (doc_date <= '" + this.dtpTo.Value.ToString("dd/MMM/yyyy") + "')";
            }
            return this.sReturn;
        }

    }
}
