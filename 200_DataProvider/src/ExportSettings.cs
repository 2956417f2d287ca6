/*
 * Holds export options as public fields whose defaults the constructor assigns. Includes starts as
 * an empty array, while Excludes, SkippedTables, Columns and Filters start as null, so code that
 * reads these lists must handle both shapes. Verify, Compact and AutoCommit start true, and every
 * other flag starts false.
 */
using System;
using System.Data.Common;

namespace DataProvider
{
	sealed class ExportSettings
	{
		public ExportSettings()
		{
			this.Verify = true;
			this.Excludes = null;
			this.Includes = new String[0];
			this.Quiet = false;
			this.Recursive = false;
			this.Append = false;
			this.Debug = false;
			this.Flatten = false;
			this.SkippedTables = null;
			this.OutputPath = null;
			this.InputPath = null;
			this.Header = null;
			this.Footer = null;
			this.Separator = null;
			this.Columns = null;
			this.Trimmed = false;
			this.Filters = null;
			this.Transactional = false;
			this.Validate = false;
			this.Mode = ModeAuto;
			this.Sorted = false;
			this.Reverse = false;
			this.Compact = true;
			this.AutoCommit = true;
		}

		/// <summary>
		/// Codes 0 through 4 for Mode; they are mutable static fields rather than constants, and
		/// the constructor copies whatever ModeAuto holds at that moment into Mode.
		/// </summary>
		public static int ModeAuto = 0;
		public static int ModeManual = 1;
		public static int ModeBulk = 2;
		public static int ModeStream = 3;
		public static int ModeSync = 4;
		public bool Verify;
		public string[] Excludes;
		public bool AutoCommit;
		public bool Quiet;
		public bool Recursive;
		public string[] Includes;
		public bool Append;
		public bool Debug;
		public bool Flatten;
		public String[] SkippedTables;
		public String OutputPath;
		public String InputPath;
		public String Header;
		public String Footer;
		public String Separator;
		public String[] Columns;
		public bool Trimmed;
		public string[] Filters;
		public bool Transactional;
		public bool Validate;
		public int Mode;
		public bool Sorted;
		public bool Reverse;
		public bool Compact;
	}
}
