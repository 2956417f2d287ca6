namespace DataProvider
{
	/// <summary>
	/// A helper class for analyzing the BSON row scan size setting.
	/// The "None" setting means analyze the entire collection.  The "RowScan" and
	/// "Recent" is the default setting meaning that collection sampling can occur.
	/// </summary>
	internal class ScanOptions
	{
		/// <summary>
		/// Used when the caller passes zero or a negative size.
		/// </summary>
		private int rowScanSize = 100;
		private bool recentOnly = true;
		private bool scanAll = false;

		// Prevent instantiation.
		private ScanOptions()
		{
		}

		/// <summary>
		/// Parses the row scan setting together with the row scan size.
		/// </summary>
		internal static ScanOptions Parse(string value, int rowScanSize)
		{
			string[] strings = null;
			ScanOptions brscs = new ScanOptions();

			// Zero or negative keeps the default of 100.
			if (rowScanSize > 0)
			{
				brscs.rowScanSize = rowScanSize;
			}
			// Null or empty keeps the defaults: sample, recent only, not scan all.
			if (!NameUtil.IsNullOrEmpty(value))
			{
				// "None" sets scanAll and leaves recentOnly at its default of true.
				if (NameUtil.EqualsIgnoreCase("None", value))
				{
					brscs.scanAll = true;
				}
				else
				{
					// Any other value turns recent-only off unless it is exactly "RowScan,Recent",
					// compared without case; "RowScan" alone gives false.
					brscs.recentOnly = false;
					strings = NameUtil.Split(value, ",");
					if (strings != null && strings.Length > 0)
					{
						if (NameUtil.EqualsIgnoreCase("RowScan", strings[0]))
						{
							if (strings.Length > 1)
							{
								if (NameUtil.EqualsIgnoreCase("Recent", strings[1]))
								{
									brscs.recentOnly = true;
								}
							}
						}
					}
				}
			}
			return brscs;
		}

		/// <summary>
		/// A method to test whether or not to perform sampling using the most recent documents.
		/// </summary>
		public bool IsRecentOnly()
		{
			bool rtn = recentOnly;

			return rtn;
		}
	}

}
