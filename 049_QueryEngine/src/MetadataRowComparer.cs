/*
 * Keeps ColumnSpec rows in a ColumnCollection and orders them by column name, then alias, then
 * expression, then default value. Each is compared with CompareNames, and the first nonzero result
 * decides the order.
 */
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Management;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal class MetadataRowComparer : ColumnCollection<ColumnSpec>
	{
		public MetadataRowComparer() : base(new ColumnSpec[0])
		{
		}

		public ColumnSpec[] GetRows()
		{
			return this.Items.ToArray();
		}

		public override int CompareItems(ColumnSpec b, ColumnSpec c)
		{
			int num;
			int num1;
			// A null on either side compares as equal to anything.
			if (b == null || c == null)
			{
				return 0;
			}
			num = this.CompareNames(b.GetColumnName(), c.GetColumnName());
			if (num != 0)
			{
				num1 = num;
			}
			else
			{
				num = this.CompareNames(b.GetAlias(), c.GetAlias());
				if (num != 0)
				{
					num1 = num;
				}
				else
				{
					num = this.CompareNames(b.GetExpression(), c.GetExpression());
					if (num != 0)
					{
						num1 = num;
					}
					else
					{
						num1 = this.CompareNames(b.GetDefaultValue(), c.GetDefaultValue());
					}
				}
			}
			return num1;
		}

		/// <summary>
		/// Maps a requested field name to a value: "CatalogName" gives the column name,
		/// "SchemaName" the alias, "ColumnName" the default value, and "TableName" or any other
		/// name the expression.
		/// </summary>
		protected internal override string GetNameFor(ColumnSpec b, string c)
		{
			string str;
			if (StringUtil.Qn("CatalogName", c))
			{
				str = b.GetColumnName();
			}
			else if (StringUtil.Qn("SchemaName", c))
			{
				str = b.GetAlias();
			}
			else if (StringUtil.Qn("TableName", c))
			{
				str = b.GetExpression();
			}
			else if (!StringUtil.Qn("ColumnName", c))
			{
				str = b.GetExpression();
			}
			else
			{
				str = b.GetDefaultValue();
			}
			return str;
		}

		protected internal override string GetName(ColumnSpec b)
		{
			// No name is ever derived for a row.
			string str = null;
			return str;
		}
	}
}
