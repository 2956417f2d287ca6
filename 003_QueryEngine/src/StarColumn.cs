/*
 * Represents the * column, optionally tied to a table. It matches only the exact name "*" and
 * evaluates to the shared null DataValue.
 */
using System;
namespace QueryEngine
{
	internal sealed class StarColumn : CommandType, IDescriptorWriter
	{
		public StarColumn() : base("*")
		{
		}

		public StarColumn(TableReference2 table) : base(table, "*")
		{
		}

		public override bool Equals(string name)
		{
			bool result = !MetadataHelper.Hs(name) && name.Equals("*");
			return result;
		}

		public override bool IsPlaceholder()
		{
			bool result = false;
			return result;
		}

		public override DataValue GetValue()
		{
			DataValue result = DataValue.GetNullValue();
			return result;
		}

		public override object Clone()
		{
			// The inherited r goes to the table-taking constructor before CopyFrom.
			StarColumn column = new StarColumn(r);
			column.CopyFrom(this);
			return column;
		}
	}
}
