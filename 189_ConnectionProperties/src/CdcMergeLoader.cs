/*
 * Replaces the merge step of the temp-table load with Session calls chosen by the CacheOptions
 * flags L and bdq. RequiresMerge returns true, and the base Transfer passes that value as the flag
 * around its merge bracket.
 */
namespace ConnectionProperties
{
	internal sealed class CdcMergeLoader : TempTableLoader
	{
		public CdcMergeLoader(DatabaseMetaDataBase session, ILogSink2 logger, int mode) : base(session, logger, mode)
		{
		}

		protected internal override void MergeRows(FilterBuilder temp_TableName, FilterBuilder target_TableName, CacheOptions cacheOptions)
		{
			if (cacheOptions.L)
			{
				// Columns are read from the temporary table. The first eligible column whose name
				// gM matches against bdr is chosen. A column is eligible when Uv() is true, and
				// bds equal to 1 makes every column eligible.
				ColumnInfo[] columnInfos = Session.W(temp_TableName.N(), temp_TableName.Q(), temp_TableName.m(), null);
				string text = null;
				foreach (ColumnInfo columnInfo in columnInfos)
				{
					if (columnInfo.Uv() || cacheOptions.bds == 1)
					{
						if (StringUtil2.gM(columnInfo.l(), cacheOptions.bdr))
						{
							text = columnInfo.l();
							break;
						}
					}
				}

				if (text == null)
				{
					throw new ProviderException("[CDC Destination]", "Cannot find the column: " + cacheOptions.bdr);
				}

				if (cacheOptions.bdq)
				{
					Session.a(temp_TableName, columnInfos, text, target_TableName, cacheOptions);
				}
				else
				{
					// r runs before p on the chosen column; without L, a runs before w in the same
					// way.
					Session.r(temp_TableName, columnInfos, text, target_TableName, cacheOptions);
					Session.p(temp_TableName, columnInfos, text, target_TableName, cacheOptions);
				}
			}
			else
			{
				if (cacheOptions.bdq)
				{
					Session.Yd(temp_TableName, target_TableName, cacheOptions);
				}
				else
				{
					Session.a(temp_TableName, target_TableName, cacheOptions);
					Session.w(temp_TableName, target_TableName, cacheOptions);
				}
			}
		}

		protected internal override bool RequiresMerge(CacheOptions cacheOptions)
		{
			bool result = true;
			return result;
		}
	}
}
