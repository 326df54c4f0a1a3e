/*
 * xUnit tests that start the main window from a settings file written beforehand in the program
 * folder. They drive the window through PerformClick or its handlers called by reflection, then
 * check the combo box, the list rows, the settings object and, after a rebuild, the index itself
 * through Lucene.Net. Parallel runs are disabled because every test deletes and rewrites the same
 * settings and log files. A modal dialog blocks the handler that opened it, so OnModal arms a
 * WinForms timer whose ticks run inside that dialog's own message loop and answer it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Common;
using Lucene.Net.Analysis.Ru;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

namespace Indexator.Tests
{
	/// <summary>
	/// Drives the main window through its handlers, as a user's clicks do; dialogs and message
	/// boxes are answered from inside their own message loop.
	/// </summary>
	public class IndexatorTests : IDisposable
	{
		/// <summary>
		/// These paths are built the same way as in Config and Log, so the tests seed and read the
		/// very files the program uses.
		/// </summary>
		static readonly string SettingsFile=Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Indexator.xml");
		static readonly string LogFile=Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Indexator.log");
		/// <summary>
		/// Each test instance gets a fresh temp folder, which Dispose deletes with all its
		/// contents.
		/// </summary>
		readonly string tmp=Path.Combine(Path.GetTempPath(), "indexator-"+Guid.NewGuid().ToString("N"));
		frmIndexator form;
		Timer modal=new Timer();

		/// <summary>
		/// This runs before each test, so a test that does not write settings sees no settings
		/// file, and any log it reads holds only its own entries.
		/// </summary>
		public IndexatorTests()
		{
			System.IO.Directory.CreateDirectory(tmp);
			File.Delete(SettingsFile);
			File.Delete(LogFile);
		}

		public void Dispose()
		{
			modal.Dispose();
			if(form!=null) form.Dispose();
			System.IO.Directory.Delete(tmp, true);
		}

		/// <summary>
		/// Builds the XML of one document folder in the form Config's serializer reads; path and
		/// comment are pasted in as they are, so they must not contain XML markup characters.
		/// </summary>
		static string Doc(string path, string comment, bool indexed)
		{
			return "<Folder><Path>"+path+"</Path><Comment>"+comment+"</Comment><IsIndexed>"+(indexed ? "true" : "false")+"</IsIndexed></Folder>";
		}

		/// <summary>
		/// Wraps document folder XML into one index entry; passing no docs gives an empty
		/// DocFolders.
		/// </summary>
		static string Index(string path, params string[] docs)
		{
			return "<IndexFolder><indexFolder><Path>"+path+"</Path></indexFolder><DocFolders>"+string.Concat(docs)+"</DocFolders></IndexFolder>";
		}

		/// <summary>
		/// Writes a settings file with the given indexes and LastIndexSelected, then opens the
		/// window; for example, Start(1, a, b) makes b the saved selection.
		/// </summary>
		void Start(int last, params string[] indexes)
		{
			File.WriteAllText(SettingsFile, "<Config><IndexFolders>"+string.Concat(indexes)+"</IndexFolders><LastIndexSelected>"+last+"</LastIndexSelected></Config>");
			Start();
		}

		void Start()
		{
			form=new frmIndexator();
			form.Show();
		}

		/// <summary>
		/// Reads an instance field by name, public or private, so tests can reach the form's
		/// controls; a wrong name makes GetField return null and the call throw.
		/// </summary>
		static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.Public).GetValue(o);
		}

		/// <summary>
		/// ToolBarButton has no PerformClick, so this calls the form's private toolBar1_ButtonClick
		/// directly with the named button, as a click would.
		/// </summary>
		void ToolBar(string button)
		{
			form.GetType().GetMethod("toolBar1_ButtonClick", BindingFlags.Instance|BindingFlags.NonPublic)
				.Invoke(form, new object[] { null, new ToolBarButtonClickEventArgs(Get<ToolBarButton>(form, button)) });
		}

		/// <summary>
		/// Runs answer on the next modal window that opens during this test.
		/// </summary>
		void OnModal(Action<Form> answer)
		{
			modal.Interval=50;
			// Each call adds another handler to the same timer, so handlers from earlier calls in
			// the same test also run on its ticks.
			modal.Tick+=delegate
			{
				// Every 50 ms the tick looks for a form shown modally; ticks only arrive while a
				// message loop pumps, which the open modal window's loop provides.
				foreach(Form f in Application.OpenForms)
					if(f.Modal)
					{
						// Stopping before answer runs keeps later ticks from answering the same
						// window again or a window that answer opens.
						modal.Stop();
						answer(f);
						return;
					}
			};
			modal.Start();
		}

		ListView Rows { get { return Get<ListView>(form, "lvDocDirs"); } }
		ComboBox Indexes { get { return Get<ComboBox>(form, "cbIndex"); } }
		Config Cfg { get { return Get<Config>(form, "cfg"); } }

		/// <summary>
		/// Creates a folder under tmp, where files alternates relative names and contents; for
		/// example, ("a.txt", "x", "sub/b.txt", "y") makes two files and the sub folder. Contents
		/// are written as UTF-8 with a byte order mark.
		/// </summary>
		string Folder(string name, params string[] files)
		{
			string path=Path.Combine(tmp, name);
			System.IO.Directory.CreateDirectory(path);
			for(int i=0; i<files.Length; i+=2)
			{
				System.IO.Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(path, files[i])));
				File.WriteAllText(Path.Combine(path, files[i]), files[i+1], Encoding.UTF8);
			}
			return path;
		}

		/// <summary>
		/// The answer is armed before the click because the click handler runs synchronously, so
		/// any modal window it opens must already have an answer waiting.
		/// </summary>
		void Rebuild()
		{
			OnModal(f => f.DialogResult=DialogResult.OK);
			Get<Button>(form, "btnReindex").PerformClick();
		}

		[Fact]
		public void StartListsSavedIndexesAndSelectsTheLast()
		{
			// Selection 1 picks the second index, so the rows are /b's two folders, and each row's
			// Checked follows its folder's IsIndexed.
			Start(1, Index("/a", Doc("/a/docs", "", false)), Index("/b", Doc("/b/one", "первая", true), Doc("/b/two", "", false)));

			Assert.Equal(new object[] { "/a", "/b" }, new object[] { Indexes.Items[0].ToString(), Indexes.Items[1].ToString() });
			Assert.Equal(1, Indexes.SelectedIndex);
			Assert.Equal(2, Rows.Items.Count);
			Assert.Equal("/b/one", Rows.Items[0].Text);
			Assert.Equal("первая", Rows.Items[0].SubItems[1].Text);
			Assert.True(Rows.Items[0].Checked);
			Assert.False(Rows.Items[1].Checked);
			Assert.True(Get<Button>(form, "btnReindex").Enabled);
		}

		[Fact]
		public void NoSettingsFileStartsWithNoIndex()
		{
			Start();

			Assert.Empty(Indexes.Items);
			Assert.False(Get<Button>(form, "btnReindex").Enabled);
			Assert.False(Get<ToolBarButton>(form, "tbAdd").Enabled);
		}

		[Fact]
		public void CreateIndexMakesItsFolderAndSelectsIt()
		{
			// Start(-1) writes settings with no indexes and no selection.
			Start(-1);
			string idx=Path.Combine(tmp, "idx");
			OnModal(f =>
			{
				Get<TextBox>(f, "tbFolder").Text=idx;
				Get<Button>(f, "btnOK").PerformClick();
			});
			Get<Button>(form, "btnCreate").PerformClick();

			Assert.True(System.IO.Directory.Exists(idx));
			Assert.Equal(idx, Indexes.Text);
			// Same rather than Equal: the combo box item must be the very IndexFolder stored in
			// the settings.
			Assert.Same(Indexes.SelectedItem, Cfg.IndexFolders[0]);
			Assert.True(Get<ToolBarButton>(form, "tbAdd").Enabled);
		}

		[Fact]
		public void AddDocumentFolderShowsItWithItsComment()
		{
			Start(0, Index(Folder("idx")));
			OnModal(f =>
			{
				Get<TextBox>(f, "tbFolder").Text="/docs";
				Get<TextBox>(f, "tbComment").Text="договоры";
				Get<Button>(f, "btnOK").PerformClick();
			});
			ToolBar("tbAdd");

			Assert.Equal("/docs", Rows.Items[0].Text);
			Assert.Equal("договоры", Rows.Items[0].SubItems[1].Text);
			// The row's Tag must hold the Folder object that was added to the index, not a copy.
			Assert.Same(Rows.Items[0].Tag, ((IndexFolder)Cfg.IndexFolders[0]).DocFolders[0]);
			Assert.True(Get<Button>(form, "btnReindex").Enabled);
		}

		[Fact]
		public void RemoveDocumentFolderDropsThatRowAndEntry()
		{
			Start(0, Index("/idx", Doc("/one", "", false), Doc("/two", "", false)));
			// The selected row is the one tbDel removes; the Yes answer confirms the removal.
			Rows.Items[0].Selected=true;
			OnModal(f => f.DialogResult=DialogResult.Yes);
			ToolBar("tbDel");

			Assert.Equal("/two", Rows.Items[0].Text);
			IndexFolder ifold=(IndexFolder)Cfg.IndexFolders[0];
			Assert.Equal("/two", ((Common.Folder)Assert.Single(ifold.DocFolders)).Path);
		}

		[Fact]
		public void RebuildIndexesEveryFileAndFindsOtherWordForms()
		{
			// ~cats.txt also contains Кошки but is expected to stay out of the index, so NumDocs
			// is 2 for the other two files.
			string docs=Folder("docs", "cats.txt", "Кошки спят на диване", "sub/dogs.txt", "Собаки бегают по двору", "~cats.txt", "Кошки");
			string idx=Path.Combine(tmp, "idx");
			Start(0, Index(idx, Doc(docs, "", false)));
			Rebuild();

			Assert.True(Rows.Items[0].Checked);
			string cats=Path.Combine(docs, "cats.txt");
			using(DirectoryReader r=DirectoryReader.Open(FSDirectory.Open(idx)))
			{
				Assert.Equal(2, r.NumDocs);
				IndexSearcher s=new IndexSearcher(r);
				// The query кошка matches the stored Кошки only through the Russian analyzer's
				// stemming, and a single hit shows ~cats.txt was left out.
				Query q=new QueryParser(LuceneVersion.LUCENE_48, "content", new RussianAnalyzer(LuceneVersion.LUCENE_48)).Parse("кошка");
				TopDocs hits=s.Search(q, 10);
				Assert.Equal(1, hits.TotalHits);
				Document d=s.Doc(hits.ScoreDocs[0].Doc);
				Assert.Equal("cats.txt", d.Get("name"));
				Assert.Equal(cats, d.Get("fullname"));
				Assert.Equal(".txt", d.Get("extension"));
				Assert.Equal(new FileInfo(cats).Length.ToString(), d.Get("length"));
				// Modified holds the file's last write time as a DateTools string at millisecond
				// resolution.
				Assert.Equal(DateTools.DateToString(File.GetLastWriteTime(cats), DateResolution.MILLISECOND), d.Get("modified"));
				Assert.Equal("Кошки спят на диване", d.Get("content"));
				// An exact TermQuery on the full path finds the file, so fullname is kept as one
				// untokenized term.
				Assert.Equal(1, s.Search(new TermQuery(new Term("fullname", cats)), 1).TotalHits);
			}
		}

		[Fact]
		public void RebuildIndexesAFolderOfThousandsOfFiles()
		{
			string docs=Folder("docs");
			for(int i=0; i<3000; i++)
				File.WriteAllText(Path.Combine(docs, "f"+i+".txt"), "документ "+i);
			string idx=Path.Combine(tmp, "idx");
			Start(0, Index(idx, Doc(docs, "", false)));
			// Each of the 3000 files must become exactly one document.
			Rebuild();

			using(DirectoryReader r=DirectoryReader.Open(FSDirectory.Open(idx)))
				Assert.Equal(3000, r.NumDocs);
		}

		[Fact]
		public void RebuildLogsAMissingFolderAndIndexesTheRest()
		{
			string docs=Folder("docs", "a.txt", "Договор аренды");
			string idx=Path.Combine(tmp, "idx");
			// The missing folder starts as indexed so the test can see the flag cleared, while the
			// rebuild still indexes a.txt from the other folder.
			Start(0, Index(idx, Doc(Path.Combine(tmp, "missing"), "", true), Doc(docs, "", false)));
			Rebuild();

			Assert.Contains("DirectoryNotFoundException", File.ReadAllText(LogFile));
			Assert.False(Rows.Items[0].Checked);
			Assert.False(((Common.Folder)Rows.Items[0].Tag).IsIndexed);
			Assert.True(Rows.Items[1].Checked);
			Assert.True(((Common.Folder)Rows.Items[1].Tag).IsIndexed);
			using(DirectoryReader r=DirectoryReader.Open(FSDirectory.Open(idx)))
				Assert.Equal(1, r.NumDocs);
		}

		[Fact]
		public void DeleteIndexRemovesItsFolderAndEntry()
		{
			// The empty segments file makes the index folder non-empty, so deletion has to remove
			// its contents as well.
			string idx=Folder("idx", "segments", "");
			Start(0, Index(idx, Doc("/docs", "", false)));
			Get<Button>(form, "btnDelIndex").PerformClick();

			Assert.False(System.IO.Directory.Exists(idx));
			Assert.Empty(Indexes.Items);
			Assert.Empty(Cfg.IndexFolders);
		}

		[Fact]
		public void DeleteIndexOfAMissingFolderKeepsItListed()
		{
			string missing=Path.Combine(tmp, "missing");
			// DelIndex reports false for a folder that does not exist, and the window then keeps
			// both the entry and the same combo item object.
			Assert.False(frmIndexator.DelIndex(missing));

			Start(0, Index(missing, Doc("/docs", "", false)), Index("/b"));
			Get<Button>(form, "btnDelIndex").PerformClick();

			Assert.Equal(2, Indexes.Items.Count);
			Assert.Equal(2, Cfg.IndexFolders.Count);
			Assert.Same(Indexes.Items[0], Cfg.IndexFolders[0]);
		}

		[Fact]
		public void ClosingSavesTheSettings()
		{
			Start(1, Index("/a", Doc("/a/docs", "первая", true)), Index("/b"));
			// Changing the selection away from the saved 1 shows that closing writes the current
			// selection, not the loaded one.
			Indexes.SelectedIndex=0;
			Form error=null;
			// Any modal window opened while closing counts as an error box; the handler records it
			// and closes it so the test can fail rather than hang.
			OnModal(f =>
			{
				error=f;
				f.Close();
			});
			form.Close();

			Assert.Null(error);
			// Load replaces the singleton with what the file holds, so Instance is called again
			// afterwards to read the loaded copy.
			Assert.True(Config.Instance().Load());
			Config c=Config.Instance();
			Assert.Equal(0, c.LastIndexSelected);
			Assert.Equal(2, c.IndexFolders.Count);
			Common.Folder doc=(Common.Folder)((IndexFolder)c.IndexFolders[0]).DocFolders[0];
			Assert.Equal(new object[] { "/a/docs", "первая", true }, new object[] { doc.Path, doc.Comment, doc.IsIndexed });
		}

		[Fact]
		public void AboutOpens()
		{
			Start();
			Form shown=null;
			OnModal(f =>
			{
				shown=f;
				f.Close();
			});
			// Menu items have PerformClick, so the About command is clicked directly while OnModal
			// captures the window it opens.
			Get<MenuItem>(form, "miAbout").PerformClick();

			Assert.IsType<frmAbout>(shown);
		}
	}
}
