using System;
using System.IO;

namespace Common
{
	/// <summary>
	/// The error log, a text file in the program's folder.
	/// </summary>
	public class Log
	{
		static string FileName=Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Indexator.log");

		public static void Add(Exception e)
		{
			File.AppendAllText(FileName, DateTime.Now+" "+e+Environment.NewLine);
		}
	}
}
