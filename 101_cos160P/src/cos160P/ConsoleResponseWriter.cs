/*
 * Formats result items as console text. WriteItem resets the per-item state and calls FormatItem,
 * which builds a header and a value line from the item's sorted attribute names. The header is
 * written only for the first item. Send then converts the buffer to bytes, hands them to the
 * context's blm target when one exists, and starts a new buffer. Configure chooses list or table
 * layout and the column width. In table layout, the columns picked from the first item are reused
 * for every later item.
 */
using System;

namespace cos160P {
internal sealed class ConsoleResponseWriter : ResultWriterBase, IResultCallback
{
	/// <summary>
	/// Column width
	/// </summary>
	private int columnWidth = 20;
	/// <summary>
	/// Output layout: 0 lists each item, otherwise a table
	/// </summary>
	private int layout = 0;
	/// <summary>
	/// Number of columns in the current line
	/// </summary>
	private int columnCount = 0;
	/// <summary>
	/// Null until the first item arrives in table layout. After that it fixes the attribute names
	/// and their order, so later items are printed only under these names.
	/// </summary>
	private ObjectList columns = null;
	private TextBuilder buffer = new TextBuilder();
	/// <summary>
	/// Never reset, so only the first item emits the header, and the listing numbers items 1, 2, 3
	/// because WriteItem increments the counter before formatting.
	/// </summary>
	private int itemCount = 0;
	/// <summary>
	/// Both strings are rebuilt for each item; the header is kept only for the first one.
	/// </summary>
	private String header = "";
	private String line = "";

	/// <summary>
	/// Formats an item
	/// </summary>
	private void FormatItem( ColumnCopier item)
	{
		ObjectList names = item.TK(null, false);
		String[] keys = new String[names.Or()];
		int i = 0;
		while (i < names.Or())
		{
			keys[i] = (String)(names.u(i));
			++i;
		}

		String key;
		Hvk column;
		String name;
		String columnName;
		// Sorting makes both layouts alphabetical by attribute name, independent of the item's own
		// order.
		System.Array.Sort<String>(keys);
		if (this.layout == 0)
		{
			this.line = this.line + "\n  ##### Item " + this.itemCount + "#####\n";
			i = 0;
			while (i < keys.Length)
			{
				key = keys[i];
				// Names for which PathUtil.OU returns null are left out of the listing.
				column = PathUtil.OU(key);
				if (column != null)
				{
					this.line = this.line + "\n" + this.Pad(key) + " : " + this.JoinValues(item.TC(key, true));
				} 

				++i;
			}
		}
		else
		{
			if (this.columns == null)
			{
				this.columns = new ObjectList();
				i = 0;
				while (i < keys.Length)
				{
					name = keys[i];
					column = PathUtil.OU(name);
					// The first pass skips names PathUtil.OU rejects and those whose U part equals
					// rss.
					if (column == null || (column.U != null && column.U.Equals("rss")))
					{
						++i;
						continue;
					} 

					this.columns.Add(name);
					this.header = this.header + this.Pad(column.y);
					this.line = this.line + this.Pad(this.JoinValues(item.TC(name, true)));
					++this.columnCount;
					++i;
				}

				// If that pass kept nothing, every name is taken instead, including the ones
				// skipped above.
				if (this.columnCount == 0)
				{
					i = 0;
					while (i < keys.Length)
					{
						name = keys[i];
						column = PathUtil.OU(name);
						this.columns.Add(name);
						this.header = this.header + this.Pad(column.y);
						this.line = this.line + this.Pad(this.JoinValues(item.TC(name, true)));
						++this.columnCount;
						++i;
					}
				} 
			}
			else
			{
				// Later items follow the stored column list, so their values line up under the
				// first item's header.
				i = 0;
				while (i < this.columns.Or())
				{
					columnName = (String)(this.columns.u(i));
					this.line = this.line + this.Pad(this.JoinValues(item.TC(columnName, true)));
					++i;
				}
			} 
		} 
	}

	/// <summary>
	/// Writes an item
	/// </summary>
	public void WriteItem( ExecutionContext context,  ColumnCopier item)
	{
		// The per-item fields are cleared first because FormatItem only appends to them.
		this.columnCount = 0;
		++this.itemCount;
		this.header = "";
		this.line = "";
		this.FormatItem(item);
		if (this.itemCount == 1)
		{
			//only the first item writes the column header
			this.buffer.UC(this.header + "\n");
		} 

		this.buffer.UC(this.line + "\n");
		// Each item is sent at once, so after a successful send Flush writes out an empty buffer.
		this.Send(context);
	}

	/// <summary>
	/// Sends the buffered output
	/// </summary>
	public void Flush( ExecutionContext context )
	{
		this.Send(context);
	}

	/// <summary>
	/// Writes the buffered output to the console
	/// </summary>
	private void Send( ExecutionContext context)
	{
		try
		{
			Byte[] bytes = ByteText.G(this.buffer.ToString());
			// With no blm target the bytes are dropped, but the buffer is still replaced.
			if (context.blm != null)
			{
				context.blm.OK(bytes);
				context.blm.OT();
			} 

			this.buffer = new TextBuilder();
		}
		catch (Exception ex)
		{
			// Any failure, including the conversion, is rethrown as a MelmeTroException with the
			// original error text appended.
			throw new MelmeTroException("rsb:console_repsonse", "Unable to write to the console." + "The write failed because of the following error." + ErrorFormatter.N(ex));
		}
	}

	/// <summary>
	/// Joins the values of an attribute
	/// </summary>
	private String JoinValues( ObjectList values)
	{
		String result = "";
		int i;
		if (values != null)
		{
			// Null gives an empty string, and a single value is returned unchanged. Several values
			// are each passed through PathUtil.V with ',' and '/' and then joined with commas.
			if (values.Or() == 1)
			{
				result = (String)(values.u(0));
			}
			else
			{
				i = 0;
				while (i < values.Or())
				{
					if (i != 0)
					{
						result = result + ',';
					} 

					result = result + PathUtil.V((String)(values.u(i)), new char[] {','}, '/');
					++i;
				}
			} 
		} 

		return result;
	}

	/// <summary>
	/// Pads a value to the column width
	/// </summary>
	private String Pad( String value)
	{
		int width = this.columnWidth;
		String format;
		// Values of width characters or longer are shortened through TextUtil.u with width-6, and
		// " ..." is appended. With the default width of 20, this applies from 20 characters.
		if (value.Length > width - 1)
		{
			//cut off
			value = TextUtil.u(value, 0, width - 6) + " ...";
		} 

		// This builds a composite format such as {0,-20}, which left-aligns in the list layout, or
		// {0,20}, which right-aligns in the table. Both pad to the width.
		format = "{0,";
		//left alignment for the item listing
		if (this.layout == 0)
		{
			format = format + "-";
		} 

		format = format + width + "}";
		String result = string.Format(format, value);
		return result;
	}

	/// <summary>
	/// Errors are not written to the console; they go straight back to the caller.
	/// </summary>
	public void Fail( ExecutionContext context, MelmeTroException error )
	{
		throw error;
	}

	/// <summary>
	/// Reads the output settings
	/// </summary>
	public void Configure( ExecutionContext context )
	{
		// A true blf.y switches to table layout; nothing here switches back.
		if (context.blf.y)
		{
			this.layout = 1;
		} 

		String width = context.blf.u;
		if (width != null)
		{
			// A parsed value of 0 keeps the current width, and any width below 10 is raised to 10.
			// For example, "5" gives 10.
			int value = PathUtil.k(width);
			if (value != 0)
			{
				this.columnWidth = value;
			} 

			//min value
			if (this.columnWidth < 10)
			{
				this.columnWidth = 10;
			} 
		} 
	}
}
}
