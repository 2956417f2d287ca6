/*
 * Collects the list-based criteria of a report filter and writes one kind of them as child
 * elements. AddValues routes input by the current element type, so SetElementType must be called
 * before the values it should govern; WriteBody then emits only the first non-empty kind.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal class ListFilter : TagElement
{
	private LineItemList listIds = new LineItemList();

	private LineItemList fullNames = new LineItemList();

	private string listIdWithChildren = null;

	private string fullNameWithChildren = null;

	/// <summary>
	/// FullName is the default, so without a call to SetElementType the input becomes FullName
	/// entries.
	/// </summary>
	private ListElementType elementType = ListElementType.FullName;

	protected internal ListFilter(string tagName)
		: base(tagName)
	{
	}

	public LineItemList GetListIds()
	{
		LineItemList result = listIds;
		return result;
	}

	public LineItemList GetFullNames()
	{
		LineItemList result = fullNames;
		return result;
	}

	public void SetFullNameWithChildren(string value)
	{
		fullNameWithChildren = value;
	}

	public void SetListIdWithChildren(string value)
	{
		listIdWithChildren = value;
	}

	public void SetElementType(ListElementType type)
	{
		elementType = type;
	}

	public ListElementType GetElementType()
	{
		ListElementType result = elementType;
		return result;
	}

	/// <summary>
	/// For the two WithChildren types the whole value is kept as one string, replacing any earlier
	/// one. For ListId and FullName it goes through a DelimitedReader set up with comma and CRLF
	/// delimiters, and each entry of firstRow is appended to the matching list, so repeated calls
	/// add up rather than replace.
	/// </summary>
	public void AddValues(string value)
	{
		if (StringHelper2.No(value))
		{
			return;
		}
		bool num = GetElementType() == ListElementType.FullNameWithChildren;
		if (num)
		{
			SetFullNameWithChildren(value);
			return;
		}
		if (GetElementType() == ListElementType.ListIdWithChildren)
		{
			SetListIdWithChildren(value);
			return;
		}
		num = GetElementType() == ListElementType.ListId;
		bool flag = num || GetElementType() == ListElementType.FullName;
		if (!flag)
		{
			return;
		}
		DelimitedReader reader = new DelimitedReader(value, ",", "\r\n", false);
		LineItemList rows = reader.J();
		LineItemList firstRow = (LineItemList)rows.f(0);
		int num2 = 0;
		while (num2 < firstRow.VX())
		{
			num = GetElementType() == ListElementType.ListId;
			if (num)
			{
				GetListIds().Add(firstRow.O(num2));
			}
			else
			{
				num = GetElementType() == ListElementType.FullName;
				if (num)
				{
					GetFullNames().Add(firstRow.O(num2));
				}
			}
			num2++;
		}
	}

	/// <summary>
	/// Writes only one kind, checked in this order: ListID tags, FullName tags, ListIDWithChildren,
	/// FullNameWithChildren. If both lists hold entries, say two IDs and three names, only the two
	/// ListID tags are written.
	/// </summary>
	protected override void WriteBody(QbXmlBuffer writer)
	{
		bool num = listIds.VX() > 0;
		if (num)
		{
			for (int num2 = 0; num2 < listIds.VX(); num2++)
			{
				new TagElement("ListID", (string)listIds.O(num2)).WriteTo(writer);
			}
			return;
		}
		num = fullNames.VX() > 0;
		if (num)
		{
			for (int i = 0; i < fullNames.VX(); i++)
			{
				new TagElement("FullName", (string)fullNames.O(i)).WriteTo(writer);
			}
			return;
		}
		num = !StringHelper2.No(listIdWithChildren);
		if (num)
		{
			new TagElement("ListIDWithChildren", listIdWithChildren).WriteTo(writer);
			return;
		}
		num = !StringHelper2.No(fullNameWithChildren);
		if (num)
		{
			new TagElement("FullNameWithChildren", fullNameWithChildren).WriteTo(writer);
		}
	}

	public override bool IsActive()
	{
		bool result = listIds.VX() > 0 || fullNames.VX() > 0 || !StringHelper2.No(listIdWithChildren) || !StringHelper2.No(fullNameWithChildren);
		return result;
	}
}
