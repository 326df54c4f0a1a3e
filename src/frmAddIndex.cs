/*
 * A dialog that takes an index folder path and, on OK, creates that directory, wraps it in a new
 * IndexFolder with no document folders, and appends it to the settings' IndexFolders. The new
 * entry is also exposed through ifold, and Cancel changes nothing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Common;

namespace Indexator
{
	/// <summary>
	/// Asks for the folder of a new index, creates it and adds the index to the settings.
	/// </summary>
	public class frmAddIndex : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbFolder;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		Common.Config cfg;
		/// <summary>
		/// The new index, set when the dialog closes with OK.
		/// </summary>
		public Common.IndexFolder ifold=null;

		public frmAddIndex(Config cfg)
		{
			InitializeComponent();
			this.cfg=cfg;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tbFolder = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Папка индекса";
			// 
			// tbFolder
			// 
			this.tbFolder.Location = new System.Drawing.Point(104, 16);
			this.tbFolder.Name = "tbFolder";
			this.tbFolder.Size = new System.Drawing.Size(328, 20);
			this.tbFolder.TabIndex = 1;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(440, 14);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(32, 23);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(312, 56);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(400, 56);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Отмена";
			// 
			// frmAddIndex
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(480, 93);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.btnBrowse,
																		  this.tbFolder,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddIndex";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Новый индекс";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog f=new FolderBrowserDialog();
			f.SelectedPath=this.tbFolder.Text;
			if( f.ShowDialog(this)==DialogResult.OK ) this.tbFolder.Text=f.SelectedPath;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if(this.tbFolder.Text.Trim().Length==0)
			{
				MessageBox.Show("Укажите папку индекса");
				return;
			}
			// The directory is created before the entry is built, so a path that CreateDirectory
			// rejects with an exception leaves IndexFolders unchanged; an existing folder is
			// accepted as it is.
			Directory.CreateDirectory(this.tbFolder.Text);
			ifold=new IndexFolder();
			ifold.indexFolder=new Folder();
			ifold.indexFolder.Path=this.tbFolder.Text;
			// The new index goes at the end of the settings list, after any indexes already there.
			cfg.IndexFolders.Add(ifold);
			this.DialogResult=DialogResult.OK;
		}
	}
}
