/*
 * Windows Forms front end that lists the indexes kept in the shared Common.Config instance, shows
 * the document folders of the selected index and rebuilds a Lucene index from them. Selecting an
 * entry in cbIndex sets curIfolder and fills lvDocDirs, and each row carries its Common.Folder in
 * Tag; the add, delete and create actions change both the controls and the config and set isDirty.
 * A rebuild opens indexWriter, walks every listed folder recursively through addFolder and
 * addDocument, then merges and disposes the writer, so indexWriter and the counters matter only
 * inside btnReindex_Click. The config is loaded on Load and saved on Closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using System.IO;
using Common;
using Lucene.Net.Documents;

using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.Ru;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
namespace Indexator
{
	public class frmIndexator : System.Windows.Forms.Form
	{
		#region designer
		private System.Windows.Forms.Button btnReindex;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbIndex;
		private System.Windows.Forms.ListView lvDocDirs;
		private System.Windows.Forms.ColumnHeader columnHeader1; 
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button btnDelIndex;
		private System.Windows.Forms.Button btnCreate;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem miAddDocDir;
		private System.Windows.Forms.MenuItem miEditDocDir;
		private System.Windows.Forms.MenuItem miDelDocDir;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton tbAdd;
		private System.Windows.Forms.ToolBarButton tbDel;
		private System.Windows.Forms.ToolBarButton tbEdit;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.ColumnHeader columnHeader2;


		#endregion 

		/// <summary>
		/// Shared config: frmIndexator_Load loads it and Closing saves it. Handlers set isDirty
		/// after each change to indexes or folders.
		/// </summary>
		Common.Config cfg=Config.Instance();
		
		/// <summary>
		/// Null until an index is selected or created; AddNewDocDir and DelDocDir use it without a
		/// null check.
		/// </summary>
		Common.IndexFolder curIfolder=null;
		
		/// <summary>
		/// Opened and disposed within btnReindex_Click; addDocument writes through it.
		/// </summary>
		Lucene.Net.Index.IndexWriter indexWriter ;
		
		/// <summary>
		/// Rebuild totals, reset at the start of btnReindex_Click: the bytes and the number of
		/// files added, and the number of files whose add threw.
		/// </summary>
		long bytesTotal=0;
		int countTotal=0;
		int countSkipped=0;

		public frmIndexator()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmIndexator));
			this.btnReindex = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.btnCreate = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cbIndex = new System.Windows.Forms.ComboBox();
			this.lvDocDirs = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.miAddDocDir = new System.Windows.Forms.MenuItem();
			this.miDelDocDir = new System.Windows.Forms.MenuItem();
			this.miEditDocDir = new System.Windows.Forms.MenuItem();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.btnDelIndex = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.tbAdd = new System.Windows.Forms.ToolBarButton();
			this.tbDel = new System.Windows.Forms.ToolBarButton();
			this.tbEdit = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnReindex
			// 
			this.btnReindex.Enabled = false;
			this.btnReindex.Location = new System.Drawing.Point(8, 16);
			this.btnReindex.Name = "btnReindex";
			this.btnReindex.Size = new System.Drawing.Size(120, 23);
			this.btnReindex.TabIndex = 0;
			this.btnReindex.Text = "Переиндексировать";
			this.toolTip1.SetToolTip(this.btnReindex, "Заново переиндексировать все папки документов");
			this.btnReindex.Click += new System.EventHandler(this.btnReindex_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Enabled = false;
			this.btnRefresh.Location = new System.Drawing.Point(144, 16);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(112, 23);
			this.btnRefresh.TabIndex = 1;
			this.btnRefresh.Text = "Обновить индекс";
			this.toolTip1.SetToolTip(this.btnRefresh, "Обновить изменные файлы и индексировать новые");
			this.btnRefresh.Visible = false;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// btnCreate
			// 
			this.btnCreate.Location = new System.Drawing.Point(272, 16);
			this.btnCreate.Name = "btnCreate";
			this.btnCreate.Size = new System.Drawing.Size(136, 23);
			this.btnCreate.TabIndex = 2;
			this.btnCreate.Text = "Создать новый индекс";
			this.toolTip1.SetToolTip(this.btnCreate, "Создать новый индекс с другими папками документов");
			this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 24);
			this.label1.TabIndex = 3;
			this.label1.Text = "Индекс";
			// 
			// cbIndex
			// 
			this.cbIndex.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbIndex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbIndex.Location = new System.Drawing.Point(80, 48);
			this.cbIndex.Name = "cbIndex";
			this.cbIndex.Size = new System.Drawing.Size(456, 21);
			this.cbIndex.TabIndex = 4;
			this.toolTip1.SetToolTip(this.cbIndex, "Выберите индекс");
			this.cbIndex.SelectedIndexChanged += new System.EventHandler(this.cbIndex_SelectedIndexChanged);
			// 
			// lvDocDirs
			// 
			this.lvDocDirs.CheckBoxes = true;
			this.lvDocDirs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader1,
																						 this.columnHeader2});
			this.lvDocDirs.ContextMenu = this.contextMenu1;
			this.lvDocDirs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvDocDirs.GridLines = true;
			this.lvDocDirs.HideSelection = false;
			this.lvDocDirs.Location = new System.Drawing.Point(0, 0);
			this.lvDocDirs.MultiSelect = false;
			this.lvDocDirs.Name = "lvDocDirs";
			this.lvDocDirs.Size = new System.Drawing.Size(536, 228);
			this.lvDocDirs.TabIndex = 6;
			this.lvDocDirs.View = System.Windows.Forms.View.Details;
			this.lvDocDirs.SelectedIndexChanged += new System.EventHandler(this.lvDocDirs_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Папки с документами";
			this.columnHeader1.Width = 430;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Примечание";
			this.columnHeader2.Width = 400;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.miAddDocDir,
																						 this.miDelDocDir,
																						 this.miEditDocDir});
			// 
			// miAddDocDir
			// 
			this.miAddDocDir.Enabled = false;
			this.miAddDocDir.Index = 0;
			this.miAddDocDir.Text = "Доавить папку";
			this.miAddDocDir.Click += new System.EventHandler(this.miAddDocDir_Click);
			// 
			// miDelDocDir
			// 
			this.miDelDocDir.Enabled = false;
			this.miDelDocDir.Index = 1;
			this.miDelDocDir.Text = "Удалить паку";
			this.miDelDocDir.Click += new System.EventHandler(this.miDelDocDir_Click);
			// 
			// miEditDocDir
			// 
			this.miEditDocDir.Enabled = false;
			this.miEditDocDir.Index = 2;
			this.miEditDocDir.Text = "Редактировать";
			this.miEditDocDir.Visible = false;
			this.miEditDocDir.Click += new System.EventHandler(this.miEditDocDir_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem4});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem2,
																					   this.miExit});
			this.menuItem1.Text = "Файл";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Index = 1;
			this.miExit.Text = "Выход";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem5,
																					   this.miAbout});
			this.menuItem4.Text = "Помощь";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 0;
			this.menuItem5.Text = "-";
			// 
			// miAbout
			// 
			this.miAbout.Index = 1;
			this.miAbout.Text = "О программе...";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// btnDelIndex
			// 
			this.btnDelIndex.Location = new System.Drawing.Point(424, 16);
			this.btnDelIndex.Name = "btnDelIndex";
			this.btnDelIndex.Size = new System.Drawing.Size(96, 23);
			this.btnDelIndex.TabIndex = 7;
			this.btnDelIndex.Text = "Удалить индекс";
			this.toolTip1.SetToolTip(this.btnDelIndex, "Удалить текущий выбранный индекс с другими папками документов");
			this.btnDelIndex.Click += new System.EventHandler(this.btnDelIndex_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.panel2,
																				 this.toolBar1});
			this.panel1.Location = new System.Drawing.Point(0, 88);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(536, 256);
			this.panel1.TabIndex = 8;
			// 
			// panel2
			// 
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.lvDocDirs});
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 28);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(536, 228);
			this.panel2.TabIndex = 8;
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbAdd,
																						this.tbDel,
																						this.tbEdit});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(536, 28);
			this.toolBar1.TabIndex = 7;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// tbAdd
			// 
			this.tbAdd.Enabled = false;
			this.tbAdd.ImageIndex = 0;
			this.tbAdd.Tag = "Add";
			this.tbAdd.ToolTipText = "Добавить в список новую паку с документами";
			// 
			// tbDel
			// 
			this.tbDel.Enabled = false;
			this.tbDel.ImageIndex = 1;
			this.tbDel.Tag = "Del";
			this.tbDel.ToolTipText = "Удалить папку из списка";
			// 
			// tbEdit
			// 
			this.tbEdit.Enabled = false;
			this.tbEdit.ImageIndex = 2;
			this.tbEdit.Tag = "Edit";
			this.tbEdit.ToolTipText = "Редактировать имя папкм";
			this.tbEdit.Visible = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 299);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(544, 22);
			this.statusBar1.TabIndex = 9;
			// 
			// frmIndexator
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(192)));
			this.ClientSize = new System.Drawing.Size(544, 321);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.statusBar1,
																		  this.panel1,
																		  this.btnDelIndex,
																		  this.cbIndex,
																		  this.label1,
																		  this.btnCreate,
																		  this.btnRefresh,
																		  this.btnReindex});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "frmIndexator";
			this.Text = "Indexator - индексирование документов";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmIndexator_Closing);
			this.Load += new System.EventHandler(this.frmIndexator_Load);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmIndexator());
		}

		private void miExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			frmAbout f=new frmAbout();
			f.ShowDialog(this);			
		}

		private void btnDelIndex_Click(object sender, System.EventArgs e)
		{
			if(cbIndex.SelectedItem==null)
			{
				MessageBox.Show("Должен быть выбран индекс" );
				return;
			}

			// The position is read before DelIndex, because the combo item is removed by position
			// afterwards. cfg.IndexFolders and the combo box share one order, since LoadIndexes
			// fills the combo from it.
			int j=cbIndex.SelectedIndex;
			if(DelIndex(cbIndex.SelectedItem.ToString()))
			{
				// The config entry and the combo box item are removed only when the folder was
				// deleted from disk, so that both lists keep the same order.
				curIfolder.DocFolders.Clear();
				cfg.IndexFolders.RemoveAt(j);
				cfg.isDirty=true;
				cbIndex.Items.RemoveAt(cbIndex.SelectedIndex);
			}
			// The button is disabled in both outcomes and comes back only when an index with
			// folders is selected.
			btnDelIndex.Enabled=false;

		}

		/// <summary>
		/// Deletes the folder and everything under it. Any exception is written to the console and
		/// returned as false instead of being thrown.
		/// </summary>
		public static bool DelIndex(string path)
		{
			try
			{
				Directory.Delete(path,true);
				return true;
			}
			catch(Exception e)
			{
				Console.WriteLine("DelIndex ERROR: "+e);
				return	false;
			}
		}

		private void lvDocDirs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(lvDocDirs.SelectedItems.Count>0)
				EnableDeleEditButton(true);
			else
				EnableDeleEditButton(false);
		}

		/// <summary>
		/// Delete and edit exist both on the toolbar and in the context menu, so both are switched
		/// together.
		/// </summary>
		private void EnableDeleEditButton(bool enable)
		{
			tbDel.Enabled= enable;
			tbEdit.Enabled= enable;
			miDelDocDir.Enabled= enable;
			miEditDocDir.Enabled= enable;
		}

		private void EnableAddButton(bool enable)
		{
			tbAdd.Enabled=enable;
			miAddDocDir.Enabled=enable;
		}

		private void frmIndexator_Load(object sender, System.EventArgs e)
		{
			// If loading fails, no indexes are listed and the buttons keep their designer state.
			if( !cfg.Load() )
				return;
			cfg=Config.Instance();
			LoadIndexes ();
			// The saved selection is restored only if it still points at an existing entry; the -1
			// saved when nothing was selected leaves the combo empty.
			if(cfg.LastIndexSelected>=0 && cfg.LastIndexSelected<cfg.IndexFolders.Count)
				SelectIndex(cfg.LastIndexSelected);
		}

		private void LoadIndexes ()
		{
			// Items are added in config order, so combo position i and cfg.IndexFolders[i] are the
			// same entry.
			for (int i = 0; i < cfg.IndexFolders.Count; i++) 
			{
				cbIndex.Items.Add(cfg.IndexFolders[i]);
			}
		}

		private void SelectIndex(int n)
		{
			if(n<0 || n>=cfg.IndexFolders.Count)
				return;
			cbIndex.SelectedIndex=n;
		}

		private void cbIndex_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(cbIndex.SelectedIndex>=0)
			{
				curIfolder=(IndexFolder)(cbIndex.SelectedItem);
				LoadDocDirs(cbIndex.SelectedIndex);
				// Index buttons are enabled only when the index has at least one document folder;
				// with none, they keep their previous state.
				if(curIfolder.DocFolders.Count>0)
				{
					EnableIndexButtons(true);
					// Refresh stays disabled while the index folder does not exist on disk.
					if( ! Directory.Exists(curIfolder.indexFolder.Path) ) btnRefresh.Enabled=false;
				}
			}
			else
			{
				lvDocDirs.Items.Clear();
				EnableIndexButtons(false);
			}
			// Adding folders needs a selected index, because AddNewDocDir passes curIfolder to the
			// dialog.
			this.EnableAddButton(cbIndex.SelectedIndex>=0);

		}

		private void EnableIndexButtons(bool enable)
		{
			btnReindex.Enabled=enable;
			btnRefresh.Enabled=enable;
			btnDelIndex.Enabled=enable;
		}
		
		private void LoadDocDirs(int n)
		{
			lvDocDirs.Items.Clear();
			// Each row keeps its Folder in Tag, so DelDocDir and btnReindex_Click can reach the
			// config object; Checked mirrors IsIndexed.
			IndexFolder fi=(Common.IndexFolder)(cfg.IndexFolders[n]);
			for(int i=0;i<fi.DocFolders.Count;i++)
			{
				Common.Folder f=(Common.Folder)(fi.DocFolders[i]);
				ListViewItem li=lvDocDirs.Items.Add( f.Path);
				li.SubItems.Add(f.Comment);
				li.Tag=f;
				if(f.IsIndexed) li.Checked=true;
			}
		}

		private void btnCreate_Click(object sender, System.EventArgs e)
		{
			frmAddIndex f=new frmAddIndex(cfg);
			if( f.ShowDialog(this)!=DialogResult.OK ) return;
			lvDocDirs.Items.Clear();
			// Setting SelectedIndex raises cbIndex_SelectedIndexChanged, which also sets
			// curIfolder and reloads the folder list.
			int i=this.cbIndex.Items.Add(f.ifold);
			this.cbIndex.SelectedIndex=i;
			curIfolder=f.ifold;
			this.cfg.isDirty=true;
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Toolbar buttons carry Add, Del or Edit in Tag; a button with any other tag does
			// nothing.
			switch((string)e.Button.Tag)
			{
				case "Add":
					AddNewDocDir();
					break;
				case "Del":
					DelDocDir();
					break;
				case "Edit":
					EditDocDir();
					break;
			}
		}

		private void frmIndexator_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The window stays open while a rebuild runs (its controls are disabled), so the
			// writer is closed and the marks are saved.
			if(!this.cbIndex.Enabled)
			{
				e.Cancel=true;
				return;
			}
			// Stores -1 when nothing is selected, and Load then skips restoring.
			cfg.LastIndexSelected=cbIndex.SelectedIndex;
			// A failed save only shows a message; the form still closes.
			if( !cfg.Save() )
				MessageBox.Show("Ошибка записи файла конфигурации\n");
		}

		private void AddNewDocDir()
		{
			frmAddDoc f=new frmAddDoc( this.curIfolder );
			if( f.ShowDialog(this)!=DialogResult.OK ) return;
			// The new row starts unchecked.
			ListViewItem li=lvDocDirs.Items.Add( f.fold.Path);
			li.SubItems.Add(f.fold.Comment);
			li.Tag=f.fold;
			// With at least one folder listed, the rebuild, refresh and delete-index buttons are
			// enabled.
			EnableIndexButtons(true);
			this.cfg.isDirty=true;
		}

		private void DelDocDir()
		{
			if(lvDocDirs.SelectedItems.Count==0) return;
			Common.Folder f=(Common.Folder)lvDocDirs.SelectedItems[0].Tag;
			DialogResult dr=MessageBox.Show("Вы  действительно хотите убрать папку c именем \n[" +f.Path + "] \n из списка?", "???",
				MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if(dr!=DialogResult.Yes) return;
			// The row position indexes curIfolder.DocFolders, which holds because LoadDocDirs adds
			// rows in list order. The config entry is removed before the row, while
			// SelectedItems[0] still refers to it.
			curIfolder.DocFolders.RemoveAt( lvDocDirs.SelectedItems[0].Index );
			lvDocDirs.Items.Remove(lvDocDirs.SelectedItems[0]);
			this.cfg.isDirty=true;
		}

		private void EditDocDir()
		{
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
		}

		private void miAddDocDir_Click(object sender, System.EventArgs e)
		{
			this.AddNewDocDir();
		}

		private void miDelDocDir_Click(object sender, System.EventArgs e)
		{
			this.DelDocDir();
		}

		private void miEditDocDir_Click(object sender, System.EventArgs e)
		{
			this.EditDocDir();
		}

		/// <summary>
		/// Disables everything that could change the selection or the folder list, or start another
		/// rebuild, while status calls DoEvents.
		/// </summary>
		private void enableControls(bool enable)
		{
			this.cbIndex.Enabled=enable;
			this.btnReindex.Enabled=enable;
			this.btnRefresh.Enabled=enable;
			this.btnDelIndex.Enabled=enable;
			this.btnCreate.Enabled=enable;
			this.toolBar1.Enabled=enable;
			this.lvDocDirs.Enabled=enable;
		}

		private void status(string msg)
		{
			status(msg, false);
		}

		private void status(string msg, bool error)
		{
			this.statusBar1.Text=msg;
			// DoEvents lets the status bar repaint during the long, single-threaded rebuild;
			// controls are disabled first so that clicks processed here cannot start a second
			// rebuild, change the selected index or the folder list.
			Application.DoEvents();
		}

		private void btnReindex_Click(object sender, System.EventArgs e)
		{
			// With an empty list the writer is not opened and nothing changes.
			if (this.lvDocDirs.Items.Count==0)	return;
			this.bytesTotal=0;
			this.countTotal=0;
			this.countSkipped=0;
			// OpenMode CREATE makes Lucene create the index, replacing any index already
			// in that folder, so every rebuild starts empty and folders missing from the list drop
			// out of the index; the index folder is taken from the combo box text.
			this.indexWriter = new Lucene.Net.Index.IndexWriter(Lucene.Net.Store.FSDirectory.Open(this.cbIndex.Text), new IndexWriterConfig(Lucene.Net.Util.LuceneVersion.LUCENE_48, new RussianAnalyzer(Lucene.Net.Util.LuceneVersion.LUCENE_48)) { OpenMode=OpenMode.CREATE }); //создаем или пересоздаем индексный каталог для переиндексации
			// Controls are disabled only after the writer opens; if opening throws, the form stays
			// usable.
			this.enableControls(false);
			for(int n=0; n<this.lvDocDirs.Items.Count;n++)
			{
				this.status(this.lvDocDirs.Items[n].Text);
				// A failing folder (missing, access denied) is logged and unchecked, and the
				// rebuild goes on with the next folder; the mark is kept in the row's Folder.
				try
				{
					// Row text is the folder path, as LoadDocDirs and AddNewDocDir set it.
					DirectoryInfo dir = new DirectoryInfo(this.lvDocDirs.Items[n].Text);
					addFolder(dir);
					this.lvDocDirs.Items[n].Checked=true;//ставим галочку - что индексируется
					((Common.Folder)this.lvDocDirs.Items[n].Tag).IsIndexed=true;
				}
				catch(Exception e1)
				{
					this.lvDocDirs.Items[n].Checked=((Common.Folder)this.lvDocDirs.Items[n].Tag).IsIndexed=false;
					Common.Log.Add(e1);
				}
				
			}
			// ForceMerge merges segments before Dispose; both run after the loop, and the finally
			// releases the writer and the controls even when some folders or the merge failed.
			try
			{
				this.indexWriter.ForceMerge(1);
			}
			finally
			{
				this.enableControls(true);
				this.indexWriter.Dispose();
			}
			this.status("Переиндексирование завершено");
			// countSkipped counts only single files; a folder that threw is logged and unchecked
			// but not counted.
			string s="Переиндексирование завершено\nБайт = " + this.bytesTotal.ToString () +"\nФайлов " + this.countTotal+ "\nПропущено " + this.countSkipped;
			MessageBox.Show(s);
			// Marked dirty because the IsIndexed marks of the folders may have changed.
			this.cfg.isDirty=true;
		}

		private void addFolder(DirectoryInfo directory)
		{
			// Errors from GetFiles reach the caller: btnReindex_Click for a top folder, or the
			// subfolder catch below.
			foreach(FileInfo f in directory.GetFiles())		// Handle files in this directory
			{
				
				// Files whose names start with ~ are neither indexed nor counted as skipped.
				if (! f.Name.StartsWith("~"))		// Temporary workaround for locked Excel and Word files...
				{
					try
					{
						this.status(f.FullName);
						this.addDocument(f);
						// Counters change only after addDocument succeeds. Example: files of 100
						// and 250 bytes plus one that throws give countTotal 2, bytesTotal 350 and
						// countSkipped 1.
						this.countTotal++;
						this.bytesTotal+=f.Length;
					}
					catch(Exception)
					{
						this.countSkipped++;
						this.status("Skipped: "+f.FullName);
					}
				}
			}
			//Recursively handle sub directories; one that cannot be read is logged and skipped
			foreach(DirectoryInfo d in directory.GetDirectories())
			{
				try
				{
					addFolder(d);
				}
				catch(Exception e)
				{
					Common.Log.Add(e);
				}
			}
		}

		private void addDocument(FileInfo fi)
		{
			Lucene.Net.Documents.Document doc =new Lucene.Net.Documents.Document ();
			// name is analyzed, so single words of a file name match; fullname is a StringField,
			// kept as one token for exact lookup of a file.
			doc.Add(new Lucene.Net.Documents.TextField ("name", fi.Name, Field.Store.YES));
			doc.Add(new Lucene.Net.Documents.StringField ("fullname", fi.FullName, Field.Store.YES));
			// DateTools strings sort in time order, which keeps keyword range queries on dates
			// usable.
			doc.Add(new StringField("created", DateTools.DateToString (fi.CreationTime, DateResolution.MILLISECOND), Field.Store.YES));
			// Add the last modified date of the file a field named "modified".  Use a
			// StringField, since we're interested in exactly matching entire field values.
			doc.Add(new StringField("modified",DateTools.DateToString(fi.LastWriteTime, DateResolution.MILLISECOND), Field.Store.YES));
			// length is stored as decimal text, so it matches exactly but does not sort by number:
			// "9" sorts after "10".
			doc.Add(new StringField ("length",fi.Length.ToString(), Field.Store.YES));
			doc.Add(new StringField ("extension",fi.Extension, Field.Store.YES));
			// Add the text extracted from the file to a field named "content".
			string sext = Common.DefaultParser.Extract(fi.FullName);
			// content is analyzed by the RussianAnalyzer given to the writer and is also stored in
			// full.
			doc.Add(new Lucene.Net.Documents.TextField ("content",sext,Field.Store.YES));
			this.indexWriter.AddDocument(doc);
		}
	}
}
