using System;

namespace Common
{
	/// <summary>
	/// A folder on disk: the place of an index or a folder of documents.
	/// </summary>
	public class Folder
	{
		public string Path;
		public string Comment;
		/// <summary>
		/// True when the last rebuild indexed this folder of documents.
		/// </summary>
		public bool IsIndexed;
	}
}
