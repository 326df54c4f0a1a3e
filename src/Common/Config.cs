using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

namespace Common
{
	/// <summary>
	/// The program's settings: the list of indexes and the last one chosen, kept in an XML file
	/// in the program's folder.
	/// </summary>
	public class Config
	{
		static Config instance;

		/// <summary>
		/// The indexes, in the order the combo box shows them.
		/// </summary>
		[XmlArrayItem(typeof(IndexFolder))]
		public ArrayList IndexFolders=new ArrayList();
		public int LastIndexSelected=-1;
		[XmlIgnore]
		public bool isDirty;

		static string FileName=Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Indexator.xml");

		public static Config Instance()
		{
			if(instance==null)
				instance=new Config();
			return instance;
		}

		/// <summary>
		/// Reads the settings file and puts what it read in the place of the instance; false when
		/// there is no file or it can't be read.
		/// </summary>
		public bool Load()
		{
			if(!File.Exists(FileName))
				return false;
			try
			{
				using(StreamReader r=new StreamReader(FileName))
					instance=(Config)new XmlSerializer(typeof(Config)).Deserialize(r);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the settings file; false when it can't.
		/// </summary>
		public bool Save()
		{
			try
			{
				using(StreamWriter w=new StreamWriter(FileName))
					new XmlSerializer(typeof(Config)).Serialize(w, this);
				isDirty=false;
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
	}
}
