using System;
using System.Collections;
using System.Xml.Serialization;

namespace Common
{
	/// <summary>
	/// A full-text index: the folder it lives in and the folders of documents it holds.
	/// </summary>
	public class IndexFolder
	{
		public Folder indexFolder;
		/// <summary>
		/// Folders of documents, in the order the list rows show them.
		/// </summary>
		[XmlArrayItem(typeof(Folder))]
		public ArrayList DocFolders=new ArrayList();

		public override string ToString()
		{
			return indexFolder.Path;
		}
	}
}
