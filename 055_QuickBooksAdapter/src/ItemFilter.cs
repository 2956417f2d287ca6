/*
 * Builds the ReportItemFilter element, writing the chosen item-type value or, while it is None,
 * the inherited ListFilter body.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class ItemFilter : ListFilter
{
	private ItemTypeFilterType itemType = ItemTypeFilterType.None;

	internal ItemFilter()
		: base("ReportItemFilter")
	{
	}

	public void SetItemType(ItemTypeFilterType type)
	{
		itemType = type;
	}

	protected override void WriteBody(QbXmlBuffer writer)
	{
		// Any type other than None replaces the list entries in the output and makes IsActive
		// true.
		if (itemType != ItemTypeFilterType.None)
		{
			itemType.WriteTo(writer);
		}
		else
		{
			base.WriteBody(writer);
		}
	}

	public override bool IsActive()
	{
		bool result = itemType != ItemTypeFilterType.None || base.IsActive();
		return result;
	}
}
