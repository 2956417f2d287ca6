/*
 * Carries query and output settings as public fields, with five int bitmasks (StyleFlags,
 * ReadFlags, WriteFlags, ScanFlags, LoadFlags) that callers test through the matching Has...Flag
 * method. The constructor sets the defaults. Clone builds its copy by starting from those defaults
 * and then overwriting each field from the source, so a newly added field has to be handled in
 * both places.
 */
using System;
using System.ComponentModel;
using System.Data.Common;

namespace DataProvider
{
	class QueryOptions
	{
		/// <summary>
		/// MaxRows, MaxDepth, Offset and Rank start at -1; Precision, Comment, Delimiter and
		/// Columns are not set here, so they keep 0 or null until assigned.
		/// </summary>
		public QueryOptions() : base()
		{
			this.StyleFlags = 3;
			this.ReadFlags = 0;
			this.WriteFlags = 58;
			this.Verbose = false;
			this.Retries = 0;
			this.BatchSize = 100;
			this.MaxRows = -1;
			this.TimeoutSeconds = 300;
			this.Prefix = null;
			this.Suffix = null;
			this.Compact = false;
			this.MaxDepth = -1;
			this.Enabled = true;
			this.Level = 1;
			this.ShowHeader = false;
			this.Strict = true;
			this.Offset = -1;
			this.Rank = -1;
			this.Step = 1;
			this.Cached = true;
			this.Template = null;
			this.ScanFlags = 0;
			this.Compressed = false;
			this.SchemaName = null;
			this.Collation = null;
			this.Unique = false;
			this.TableName = null;
			this.Indexed = false;
			this.Position = 0;
			this.Visible = true;
			this.Persist = true;
			this.ReadOnly = false;
			this.Hidden = false;
			this.Nested = false;
			this.Sortable = true;
			this.Width = 0;
			this.Depth = 0;
			this.Flat = false;
			this.Quoted = true;
			this.Trim = false;
			this.Overwrite = false;
			this.Format = null;
			this.Encoding = null;
			this.LoadFlags = 1;
			this.Locked = false;
			this.Active = true;
		}

		/// <summary>
		/// Returns true when the mask shares any bit with flag, not all of them. With the default
		/// StyleFlags of 3, HasStyleFlag(2) gives 3 &amp; 2 = 2, true; HasStyleFlag(4) gives 0,
		/// false; and HasStyleFlag(6) gives 2, true. The test is &gt; 0 rather than != 0, so a
		/// match on the sign bit alone yields a negative value and returns false. The four methods
		/// below use the same test.
		/// </summary>
		public bool HasStyleFlag(int flag)
		{
			return (this.StyleFlags & flag) > 0;
		}
		public bool HasWriteFlag(int flag)
		{
			return (this.WriteFlags & flag) > 0;
		}
		public bool HasReadFlag(int flag)
		{
			return (this.ReadFlags & flag) > 0;
		}
		public bool HasScanFlag(int flag)
		{
			return (this.ScanFlags & flag) > 0;
		}
		public bool HasLoadFlag(int flag)
		{
			return (this.LoadFlags & flag) > 0;
		}

		/// <summary>
		/// Field-by-field copy; any field left out of this list would keep the constructor default
		/// in the clone instead of the source's value.
		/// </summary>
		public QueryOptions Clone()
		{
			var ret = new QueryOptions();
			ret.StyleFlags = this.StyleFlags;
			ret.ReadFlags = this.ReadFlags;
			ret.WriteFlags = this.WriteFlags;
			ret.Verbose = this.Verbose;
			ret.Retries = this.Retries;
			ret.BatchSize = this.BatchSize;
			ret.MaxRows = this.MaxRows;
			ret.TimeoutSeconds = this.TimeoutSeconds;
			ret.Prefix = this.Prefix;
			ret.Suffix = this.Suffix;
			ret.Precision = this.Precision;
			ret.Compact = this.Compact;
			ret.MaxDepth = this.MaxDepth;
			ret.Enabled = this.Enabled;
			ret.Level = this.Level;
			ret.ShowHeader = this.ShowHeader;
			ret.Strict = this.Strict;
			ret.Offset = this.Offset;
			ret.Rank = this.Rank;
			ret.Step = this.Step;
			ret.Cached = this.Cached;
			ret.Template = this.Template;
			ret.ScanFlags = this.ScanFlags;
			ret.Compressed = this.Compressed;
			ret.SchemaName = this.SchemaName;
			ret.Collation = this.Collation;
			ret.Unique = this.Unique;
			ret.TableName = this.TableName;
			ret.Indexed = this.Indexed;
			ret.Position = this.Position;
			ret.Visible = this.Visible;
			ret.Persist = this.Persist;
			ret.ReadOnly = this.ReadOnly;
			ret.Hidden = this.Hidden;
			ret.Nested = this.Nested;
			ret.Sortable = this.Sortable;
			ret.Comment = this.Comment;
			ret.Width = this.Width;
			ret.Depth = this.Depth;
			ret.Flat = this.Flat;
			ret.Quoted = this.Quoted;
			ret.Delimiter = this.Delimiter;
			ret.Trim = this.Trim;
			// Columns is an array, so the clone and the source share one array instance, and a
			// change to an element through either shows in both.
			ret.Columns = this.Columns;
			ret.Overwrite = this.Overwrite;
			ret.Format = this.Format;
			ret.Encoding = this.Encoding;
			ret.LoadFlags = this.LoadFlags;
			ret.Locked = this.Locked;
			ret.Active = this.Active;

			return ret;
		}

		public int StyleFlags;
		public int ReadFlags;
		public int WriteFlags;
		public bool Verbose;
		public int Retries;
		public int BatchSize;
		public int MaxRows;
		public int TimeoutSeconds;
		public int LoadFlags;
		public String Prefix;
		public String Suffix;
		public int Precision;
		public bool Compact;
		public int MaxDepth;
		public bool Enabled;
		public int Level;
		public bool ShowHeader;
		public bool Strict;
		public int Offset;
		public int Step;
		public bool Cached;
		public String Template;
		public int ScanFlags;
		public bool Compressed;
		public String SchemaName;
		public String Collation;
		public bool Unique;
		public String TableName;
		public bool Indexed;
		public int Position;
		public bool Visible;
		public bool Persist;
		public bool ReadOnly;
		public bool Hidden;
		public bool Nested;
		public bool Sortable;
		public String Comment;
		public int Width;
		public int Rank;
		public int Depth;
		public string[] Columns;
		public bool Flat;
		public String Delimiter;
		public bool Quoted;
		public bool Trim;
		public bool Active;
		public bool Overwrite;
		public String Format;
		public String Encoding;
		public bool Locked;
	}

}
