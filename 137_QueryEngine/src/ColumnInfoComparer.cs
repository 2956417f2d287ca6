/*
 * Orders IIndexEntry values by U(), x(), C() and T() in turn, placing nulls first, and maps field
 * names to those accessors for the ComparerBase base class.
 */
using System.Data.Common;

namespace QueryEngine
{
	internal class ColumnInfoComparer : ComparerBase<IIndexEntry>
	{
		public ColumnInfoComparer() : base(new IIndexEntry[0])
		{
		}

		public IIndexEntry[] GetColumnInfoArray()
		{
			IIndexEntry[] entries = this.u.V();
			return entries;
		}

		/// <summary>
		/// Each step compares one accessor pair through d, and the first nonzero result decides;
		/// for example, entries equal in U() and x() are ordered by C(). A null entry sorts before
		/// any non-null one, and two nulls are equal.
		/// </summary>
		public override int Compare(IIndexEntry left, IIndexEntry right)
		{
			int comparison, result;
			if (left != null)
			{
				if (right != null)
				{
					comparison = d(left.U(), right.U());
					if (comparison != 0)
					{
						result = comparison;
					}
					else
					{
						comparison = d(left.x(), right.x());
						if (comparison != 0)
						{
							result = comparison;
						}
						else
						{
							comparison = d(left.C(), right.C());
							if (comparison != 0)
							{
								result = comparison;
							}
							else
							{
								result = d(left.T(), right.T());
							}
						}
					}
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				if (right != null)
				{
					result = -1;
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Names are matched with StringUtil.Ay. Any name other than the four listed falls back to
		/// C(), which is the same value TableName gives.
		/// </summary>
		protected internal override string GetFieldByName(IIndexEntry entry, string fieldName)
		{
			string value;
			if (StringUtil.Ay("CatalogName", fieldName))
			{
				value = entry.U();
			}
			else
			{
				if (StringUtil.Ay("SchemaName", fieldName))
				{
					value = entry.x();
				}
				else
				{
					if (StringUtil.Ay("TableName", fieldName))
					{
						value = entry.C();
					}
					else
					{
						if (StringUtil.Ay("ColumnName", fieldName))
						{
							value = entry.T();
						}
						else
						{
							value = entry.C();
						}
					}
				}
			}
			return value;
		}

		protected internal override string GetDefaultFieldValue(IIndexEntry entry)
		{
			// Every entry yields null.
			string value = null;
			return value;
		}
	}
}
