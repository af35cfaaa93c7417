/*
 * Dialog that edits one customer contact row: name, four billing address lines, phone and fax. The
 * row is keyed by branch, source, document number and module and held in the shared
 * MasterAdapter.ds table. On load it styles the controls and asks MasterOpenTb.CustCont to fetch
 * rows for the key when the table or a matching row is absent. It then fills the fields, or blanks
 * them for a new record. Save writes the fields into the matching row or a new one added to the
 * in-memory table, then closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using ra.ce.fin.finMasterLib;
using ra.ce.common;

namespace ra.ce.fin.finLib
{
	/// <summary>
	/// Summary description for frmCustDt.
	/// </summary>

	public class frmCustDt : System.Windows.Forms.Form
	{
		private Label lblTitle;
		private GroupBox groupBox1;
		private Button butExit;
		private Button butSave;
		private GroupBox groupBox6;
		private TextBox txtBillAdd4;
		private TextBox txtBillAdd3;
		private TextBox txtBillAdd2;
		private TextBox txtBillAdd1;
		private Infragistics.Win.UltraWinMaskedEdit.UltraMaskedEdit umePhone;
		private Label label6;
		private Infragistics.Win.UltraWinMaskedEdit.UltraMaskedEdit umeFax;
		private Label label7;
		private TextBox txtName;
		private Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// These four key values come from the constructor and are combined in every row filter;
		/// bNewRec is set only by LoadTable.
		/// </summary>
		string sBranch;
		string sSource;
		string sDoc;
		string sCode;
		bool bNewRec;
		string sModule;

		public frmCustDt(string branch,string source,string doc,string code,string module)
		{
			sBranch = branch;
			sSource = source;
			sDoc = doc;
			sCode = code;
			sModule = module;
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.butExit = new System.Windows.Forms.Button();
			this.butSave = new System.Windows.Forms.Button();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.txtBillAdd4 = new System.Windows.Forms.TextBox();
			this.txtBillAdd3 = new System.Windows.Forms.TextBox();
			this.txtBillAdd2 = new System.Windows.Forms.TextBox();
			this.txtBillAdd1 = new System.Windows.Forms.TextBox();
			this.umePhone = new Infragistics.Win.UltraWinMaskedEdit.UltraMaskedEdit();
			this.label6 = new System.Windows.Forms.Label();
			this.umeFax = new Infragistics.Win.UltraWinMaskedEdit.UltraMaskedEdit();
			this.label7 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblTitle.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Location = new System.Drawing.Point(0, 0);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(720, 32);
			this.lblTitle.TabIndex = 126;
			this.lblTitle.Text = "  Customer Detail";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.butExit,
																					this.butSave});
			this.groupBox1.Location = new System.Drawing.Point(442, 64);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(64, 120);
			this.groupBox1.TabIndex = 129;
			this.groupBox1.TabStop = false;
			// 
			// butExit
			// 
			this.butExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.butExit.Location = new System.Drawing.Point(6, 64);
			this.butExit.Name = "butExit";
			this.butExit.Size = new System.Drawing.Size(50, 43);
			this.butExit.TabIndex = 1;
			this.butExit.Click += new System.EventHandler(this.butExit_Click);
			// 
			// butSave
			// 
			this.butSave.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.butSave.Location = new System.Drawing.Point(6, 13);
			this.butSave.Name = "butSave";
			this.butSave.Size = new System.Drawing.Size(50, 43);
			this.butSave.TabIndex = 0;
			this.butSave.Click += new System.EventHandler(this.butSave_Click);
			// 
			// groupBox6
			// 
			this.groupBox6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox6.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.txtBillAdd4,
																					this.txtBillAdd3,
																					this.txtBillAdd2,
																					this.txtBillAdd1});
			this.groupBox6.Location = new System.Drawing.Point(8, 64);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(427, 120);
			this.groupBox6.TabIndex = 1;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "Billing Address";
			// 
			// txtBillAdd4
			// 
			this.txtBillAdd4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtBillAdd4.Location = new System.Drawing.Point(38, 90);
			this.txtBillAdd4.MaxLength = 35;
			this.txtBillAdd4.Name = "txtBillAdd4";
			this.txtBillAdd4.Size = new System.Drawing.Size(357, 20);
			this.txtBillAdd4.TabIndex = 3;
			this.txtBillAdd4.Text = "";
			// 
			// txtBillAdd3
			// 
			this.txtBillAdd3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtBillAdd3.Location = new System.Drawing.Point(38, 66);
			this.txtBillAdd3.MaxLength = 35;
			this.txtBillAdd3.Name = "txtBillAdd3";
			this.txtBillAdd3.Size = new System.Drawing.Size(357, 20);
			this.txtBillAdd3.TabIndex = 2;
			this.txtBillAdd3.Text = "";
			// 
			// txtBillAdd2
			// 
			this.txtBillAdd2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtBillAdd2.Location = new System.Drawing.Point(38, 42);
			this.txtBillAdd2.MaxLength = 35;
			this.txtBillAdd2.Name = "txtBillAdd2";
			this.txtBillAdd2.Size = new System.Drawing.Size(357, 20);
			this.txtBillAdd2.TabIndex = 1;
			this.txtBillAdd2.Text = "";
			// 
			// txtBillAdd1
			// 
			this.txtBillAdd1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtBillAdd1.Location = new System.Drawing.Point(38, 18);
			this.txtBillAdd1.MaxLength = 35;
			this.txtBillAdd1.Name = "txtBillAdd1";
			this.txtBillAdd1.Size = new System.Drawing.Size(357, 20);
			this.txtBillAdd1.TabIndex = 0;
			this.txtBillAdd1.Text = "";
			// 
			// umePhone
			// 
			this.umePhone.DataMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeBoth;
			this.umePhone.EditAs = Infragistics.Win.UltraWinMaskedEdit.EditAsType.String;
			this.umePhone.Location = new System.Drawing.Point(48, 190);
			this.umePhone.Name = "umePhone";
			this.umePhone.Size = new System.Drawing.Size(112, 20);
			this.umePhone.TabIndex = 2;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(0, 190);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(44, 23);
			this.label6.TabIndex = 130;
			this.label6.Text = "Phone";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// umeFax
			// 
			this.umeFax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.umeFax.DataMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeBoth;
			this.umeFax.EditAs = Infragistics.Win.UltraWinMaskedEdit.EditAsType.String;
			this.umeFax.Location = new System.Drawing.Point(288, 190);
			this.umeFax.Name = "umeFax";
			this.umeFax.Size = new System.Drawing.Size(112, 20);
			this.umeFax.TabIndex = 3;
			// 
			// label7
			// 
			this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label7.Location = new System.Drawing.Point(240, 190);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(44, 23);
			this.label7.TabIndex = 131;
			this.label7.Text = "Fax No";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(104, 40);
			this.txtName.MaxLength = 35;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(300, 20);
			this.txtName.TabIndex = 0;
			this.txtName.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 38);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 23);
			this.label2.TabIndex = 135;
			this.label2.Text = "Customer Name";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// frmCustDt
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 216);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.txtName,
																		  this.label2,
																		  this.groupBox6,
																		  this.umePhone,
																		  this.label6,
																		  this.umeFax,
																		  this.label7,
																		  this.groupBox1,
																		  this.lblTitle});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCustDt";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Customer Detail";
			this.Load += new System.EventHandler(this.frmCustDt_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void butExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// LoadRec runs only when LoadTable succeeds, so after a failed fetch the fields keep their
		/// designer defaults.
		/// </summary>
		private void frmCustDt_Load(object sender, System.EventArgs e)
		{
			SetUI();
			if(!LoadTable()) return;
			LoadRec();	
		}

		/// <summary>
		/// Fetches in two cases: the table doesn't exist yet, or it exists but has no row matching
		/// all four key columns. A failed fetch shows the error message and returns false.
		/// </summary>
		private bool LoadTable()
		{			
			if(!MasterAdapter.ds.Tables.Contains("CustCont"))
			{
				if(!MasterOpenTb.CustCont(sBranch,sSource,sDoc,sModule))
				{
					StdMsgBox.GeneralErr(MasterOpenTb.errMsg,MasterTBName.CustomerCont);
					return false;
				}

			}
			else
			{
				string sFilter;
				DataRow[] dr;
				sFilter= " branch ='"+sBranch+"' and source = '"+sSource+"' and doc_no='"+sDoc+"' and fr_module = '"+sModule+"'";
				dr =  MasterAdapter.ds.Tables[MasterTBName.CustomerCont].Select(sFilter);
				if(dr.Length==0)
					if(!MasterOpenTb.CustCont(sBranch,sSource,sDoc,sModule))
					{
						StdMsgBox.GeneralErr(MasterOpenTb.errMsg,MasterTBName.CustomerCont);
						return false;
					}
			
			}

		   // bNewRec becomes true only when the whole table is empty, not merely when this key is
		   // missing; it is never reset to false here.
		   if(MasterAdapter.ds.Tables["custcont"].Rows.Count==0) 
		   {
		       bNewRec = true;
		   }
		   return true;
		}
		/// <summary>
		/// For an existing record the first row matching the key is shown; ToString turns DBNull
		/// into an empty string.
		/// </summary>
		private void LoadRec()
		{
			if(bNewRec)
			{
				txtBillAdd1.Text="";
				txtBillAdd2.Text="";
				txtBillAdd3.Text="";
				txtBillAdd4.Text="";
				txtName.Text="";
				umeFax.Text="";
				umePhone.Text="";
			}
			else
			{
				DataRow[] dr;
				dr = MasterAdapter.ds.Tables["custcont"].Select(" branch ='"+sBranch+"' and source = '"+sSource+"' and doc_no='"+sDoc+"' and fr_module = '"+sModule+"'");
				
				txtBillAdd1.Text=dr[0]["addr1"].ToString();
				txtBillAdd2.Text=dr[0]["addr2"].ToString();
				txtBillAdd3.Text=dr[0]["addr3"].ToString();
				txtBillAdd4.Text=dr[0]["addr4"].ToString();
				txtName.Text=dr[0]["cust_name"].ToString();
				umeFax.Text=dr[0]["fax"].ToString();
				umePhone.Text=dr[0]["tel"].ToString();
			
			}
		}

		private void SetUI()
		{
			StandardUI.SetLblUsrPro(ref lblTitle);
			StandardUI.SetBtnPro(ref butExit,ref frmImage.ImgLst32,(int)ButtonImage32.exit);	
			StandardUI.SetBtnPro(ref butSave,ref frmImage.ImgLst32,(int)ButtonImage32.save);	
			umePhone.InputMask = 
				SystemSetting.TelFormat;
			umeFax.InputMask=
				SystemSetting.FaxFormat;
		}

		/// <summary>
		/// The form closes only when SaveRec returns true, so after a failed save the user can
		/// correct the fields and retry.
		/// </summary>
		private void butSave_Click(object sender, System.EventArgs e)
		{
			try
			{	
				if(SaveRec()) this.Close();
			}
			catch(Exception exc)
			{
				StdMsgBox.GeneralErr(exc.Source+"\n"+exc.Message,"SaveRec");
			}
		}
		private bool SaveRec()
		{
			bool bSuccess = false;
			bool bAdd=false;
			DataRow dr =null;
			
			try
			{	
				string sFilter;
				sFilter = " branch='"+ sBranch + "' and source='" + sSource + "' and doc_no='" + sDoc +
					"' and fr_module = '" + sModule + "'";
				// A new row is created only when FindRec returns true and leaves dr null. The key
				// columns are set only on that new row; an existing row keeps its key.
				if(DataUtil.FindRec(ref dr,MasterAdapter.ds,MasterTBName.CustomerCont,sFilter) && dr == null)
				{					
					bAdd=true;
					dr = MasterAdapter.ds.Tables[MasterTBName.CustomerCont].NewRow();
					dr["branch"] = sBranch;
					dr["source"] = sSource;
					dr["doc_no"] = sDoc;
					dr["fr_module"] = sModule;
				}

				dr["cust_name"] = txtName.Text;																
				dr["addr1"] = txtBillAdd1.Text;
				dr["addr2"] = txtBillAdd2.Text;
				dr["addr3"] = txtBillAdd3.Text;
				dr["addr4"] = txtBillAdd4.Text;
				dr["tel"] = umePhone.Text;
				dr["fax"] = umeFax.Text;

                // The new row joins the table only after all its fields are set. Existing rows are
                // edited in place and need no Add.
                if (bAdd) MasterAdapter.ds.Tables[MasterTBName.CustomerCont].Rows.Add(dr);
				bSuccess = true;
			}
			catch(Exception exc)
			{
				StdMsgBox.GeneralErr(exc.Source+"\n"+exc.Message,"SaveCustCont");
				bSuccess=false;

			}
		
			// False when any step threw, after the error has been shown under "SaveCustCont".
			return bSuccess;
		}

	}


}
