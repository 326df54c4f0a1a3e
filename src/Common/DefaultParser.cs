using System;
using System.IO;
using System.Text;

namespace Common
{
	/// <summary>
	/// Extracts the text of a file for the index.
	/// </summary>
	public class DefaultParser
	{
		/// <summary>
		/// Reads the whole file as text in the system's default encoding, or in the one its BOM
		/// names.
		/// </summary>
		public static string Extract(string fullName)
		{
			using(StreamReader r=new StreamReader(fullName, Encoding.Default, true))
				return r.ReadToEnd();
		}
	}
}
