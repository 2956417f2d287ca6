/*
 * Two plain holders of public, mutable settings with defaults and no behavior. ConnectionSettings
 * starts MaxRows and PoolSize at -1, its strings at null and its timeout at 60 seconds, and
 * exposes three static mode numbers 0, 1 and 2. QueryOptions starts most strings empty, Pattern at
 * "*" and Limit at -1, and creates its own column list and sorting object per instance.
 */
using System;
using System.IO;
using System.Text;


using EvdeFen.Sql;

namespace QueryRewriting {
	internal class ConnectionSettings
	{
		public int MaxRows = -1;

		public string Catalog = null;
		public string Username = null;

		public String Host = null;

		public string Schema = null; 
		public string Alias = null; 
		public string Prefix = null; 

		/// <summary>
		/// Defaults to 60; unlike the other numeric fields it does not start at -1.
		/// </summary>
		public int TimeoutSeconds = 60;

		public int PoolSize = -1;
	
		public string Charset = null; 

		public string Namespace = null;

		public String Locale = null;

		public String Provider = null;

		public String Dialect = null;
		public String Domain = null;
		public String Path = null;
		public String Version = null;

		public ConnectionSettings()
		{}

		// item types
		public static int ModeNone = 0;
		public static int ModeRead = 1;
		public static int ModeWrite = 2;
	}


	internal sealed class QueryOptions
	{
		/// <summary>
		/// Each instance creates its own list and sorting object, so changes through one options
		/// object do not show up in another unless the same object is assigned to both.
		/// </summary>
		public RowValues Columns = new RowValues();
		public Boolean ShowNulls = true;
		public Boolean TrimValues = true;

		public String Template = null;

		/// <summary>
		/// Not initialized, so both start as false by C# default.
		/// </summary>
		public Boolean IsDistinct;
		public Boolean IsEnabled;

		public Boolean Flatten = false;

		public String Suffix = "";
		public String Quote = "";
		public String Pattern = "*";

		public String Delimiter = "";
		public Boolean IsStrict = false;
		public String Header = "";
		public String Footer = "";
		public String Escape = "";
		public String Comment = "";

		public String Encoding = "";
		public String Indent = "";
		public String Format = "";
		public String Culture = "";
		public String Marker = "";

		public String Separator = "";
		public String Terminator = "";

		public int Limit = -1;

		public QueryOptions()
		{}

		public FPS Sorting = new FPS();

		public Boolean IsSorted = false;
		public Boolean IsUnique = false;
		public Boolean IsCached = false;
	}
}
