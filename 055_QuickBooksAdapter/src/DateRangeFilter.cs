/*
 * Holds an optional start and end date and writes each one that is set as its own child element,
 * under tag names the caller supplies, formatted as yyyy-MM-dd. ParseRange reads a from:to string
 * into the two bounds and ToString writes the same shape back.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class DateRangeFilter : TagElement
{
	public static readonly string DateFormat = "yyyy-MM-dd";

	private string fromTagName;

	private string toTagName;

	/// <summary>
	/// Null means the bound is unset; IsActive and WriteBody both test this.
	/// </summary>
	public DateTime? FromDate = null;

	public DateTime? ToDate = null;

	public DateRangeFilter(string tagName, string fromTag, string toTag)
		: base(tagName)
	{
		fromTagName = fromTag;
		toTagName = toTag;
	}

	public void SetFromDate(DateTime date)
	{
		FromDate = date;
	}

	/// <summary>
	/// DateTime.Parse uses the current culture and throws FormatException for text it cannot read.
	/// </summary>
	public void ParseFromDate(string value)
	{
		DateTime date = DateTime.Parse(value);
		SetFromDate(date);
	}

	public DateTime? GetFromDate()
	{
		DateTime? result = FromDate;
		return result;
	}

	public string FormatFromDate()
	{
		string result = "";
		if (FromDate.HasValue)
		{
			result = FromDate.Value.ToString(DateFormat);
		}
		return result;
	}

	public void SetToDate(DateTime date)
	{
		ToDate = date;
	}

	public void ParseToDate(string value)
	{
		DateTime date = DateTime.Parse(value);
		SetToDate(date);
	}

	public DateTime? GetToDate()
	{
		DateTime? result = ToDate;
		return result;
	}

	public string FormatToDate()
	{
		string result = "";
		if (ToDate.HasValue)
		{
			result = ToDate.Value.ToString(DateFormat);
		}
		return result;
	}

	protected override void WriteBody(QbXmlBuffer writer)
	{
		if (FromDate.HasValue)
		{
			new TagElement(fromTagName, FormatFromDate()).WriteTo(writer);
		}
		if (ToDate.HasValue)
		{
			new TagElement(toTagName, FormatToDate()).WriteTo(writer);
		}
	}

	public override bool IsActive()
	{
		bool result = GetFromDate().HasValue || GetToDate().HasValue;
		return result;
	}

	/// <summary>
	/// The split requires exactly one colon, so a time such as 10:30 inside a part makes three or
	/// more pieces and is rejected. Each piece is parsed only when StringHelper2.No returns false
	/// for it, and a bound not parsed keeps any value it already had.
	/// </summary>
	public void ParseRange(string value)
	{
		if (value == null)
		{
			throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value cannot be null.", new object[1] { "DateRange" });
		}
		string[] array = value.Split(new char[1] { ':' });
		if (array.Length != 2)
		{
			throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value [{1}] is not a valid date range.", new object[2] { "DateRange", value });
		}
		if (!StringHelper2.No(array[0]))
		{
			ParseFromDate(array[0]);
		}
		if (!StringHelper2.No(array[1]))
		{
			ParseToDate(array[1]);
		}
	}

	/// <summary>
	/// Unset bounds appear as empty text on their side of the colon.
	/// </summary>
	public override string ToString()
	{
		string result = FormatFromDate() + ":" + FormatToDate();
		return result;
	}
}
