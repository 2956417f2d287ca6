/*
 * Describes one column through public fields; GetSize answers with SizeOverride unless it still
 * equals the 65535 marker that the constructor stores, in which case it returns DefaultSize.
 */
using System;
using System.ComponentModel;
using System.Data.Common;

namespace DataProvider
{
	class ColumnSpec
	{
		private const int UnsetSize = 65535;

		public ColumnSpec()
			: base()
		{

			this.SizeOverride = UnsetSize;

		}

		public int GetSize()
		{
			int ret;

			// An override set to exactly 65535 counts as unset and falls back to DefaultSize.
			if (UnsetSize != this.SizeOverride)

				ret = this.SizeOverride;
			else
				ret = this.DefaultSize;
			return ret;
		}

		public string ColumnName;
		public string TypeName;
		public int DefaultSize;
		public int SizeOverride;
		public bool AllowNull = true;
		public bool Searchable = true;
		public int Scale;
		public string Alias;
		public string DefaultValue;
		public string Description;
		public string Caption;
		public string Tag;
		public int Ordinal = 0;
		public string Source;
		public String[] Aliases;
	}
}
