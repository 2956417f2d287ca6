/*
 * Wraps one schema row (HOT) and reads column properties from its attributes, falling back to
 * fixed defaults when a read throws or yields nothing, so callers always get a value. The optional
 * sourceColumn is set by callers after construction and only changes the display name.
 */
using System;

internal class ColumnInfo4
{
	private HOT row;
	internal ColumnDef sourceColumn;
	public ColumnInfo4(HOT row)
	{
		this.row = row;
	}

	public string GetName()
	{
		string text = "";
		try
		{
			text = SchemaHelper.GetColumnName(this.row);
		}
		catch (MelmeTroException)
		{
		}
		string result = text;
		return result;
	}

	public string GetDisplayName()
	{
		string result;
		// Uses sourceColumn.T unless sourceColumn is null or StringUtil.eI holds for T, in which
		// case the schema name from GetName is used.
		bool useName = this.sourceColumn == null || StringUtil.eI(this.sourceColumn.T);
		if (useName)
		{
			result = this.GetName();
		}
		else
		{
			result = this.sourceColumn.T;
		}
		return result;
	}

	public bool IsNullable()
	{
		bool flag = false;
		try
		{
			// The result is SchemaHelper.IsKeyColumn for the row; a MelmeTroException leaves it
			// false.
			flag = SchemaHelper.IsKeyColumn(this.row);
		}
		catch (MelmeTroException)
		{
		}
		bool result = flag;
		return result;
	}

	public string GetDataType()
	{
		string text = "string";
		string result;
		try
		{
			// The "string" default survives only if this first read throws; if the TYPE_NAME read
			// throws, the SystemDataType value is kept.
			text = this.row.GetAttr("SystemDataType");
			bool hasType = !StringUtil.eI(text);
			if (!hasType)
			{
				text = this.row.GetAttr("TYPE_NAME");
			}
		}
		catch (MelmeTroException)
		{
		}
		result = text;
		return result;
	}

	public string GetColumnSize()
	{
		string text = "2000";
		try
		{
			text = this.row.GetAttr("ColumnSize");
		}
		catch (MelmeTroException)
		{
		}
		string result = text;
		return result;
	}

	public string GetPrecision()
	{
		string text = null;
		try
		{
			text = this.row.GetAttr("NumericPrecision");
		}
		catch (Exception)
		{
		}
		string result;
		// Missing or empty precision becomes "38"; unlike the other reads, this one swallows any
		// exception.
		bool flag = text == null || text.Length <= 0;
		if (flag)
		{
			text = 38.ToString();
		}
		result = text;
		return result;
	}

	public string GetScale()
	{
		string text = null;
		try
		{
			text = this.row.GetAttr("NumericScale");
		}
		catch (MelmeTroException)
		{
		}
		string result;
		bool flag = text == null || text.Length <= 0;
		if (flag)
		{
			text = 6.ToString();
		}
		result = text;
		return result;
	}

	public ColumnInfo4 Clone()
	{
		// The copy shares the same row and sourceColumn reference, so only later assignments to
		// sourceColumn stay separate.
		ColumnInfo4 copy = new ColumnInfo4(this.row);
		copy.sourceColumn = this.sourceColumn;
		ColumnInfo4 result = copy;
		return result;
	}
}
