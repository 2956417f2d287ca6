/*
 * Builds the ReportEntityFilter element, writing an entity-type tag or, while the type is None,
 * the inherited ListFilter body.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class EntityFilter : ListFilter
{
	private EntityTypeFilterType entityType = EntityTypeFilterType.None;

	public EntityFilter()
		: base("ReportEntityFilter")
	{
	}

	public void SetEntityType(EntityTypeFilterType type)
	{
		entityType = type;
	}

	protected override void WriteBody(QbXmlBuffer writer)
	{
		// A chosen entity type takes precedence, so any names or IDs added through ListFilter are
		// not written.
		if (entityType != EntityTypeFilterType.None)
		{
			entityType.WriteTo(writer);
		}
		else
		{
			base.WriteBody(writer);
		}
	}

	public override bool IsActive()
	{
		bool result = entityType != EntityTypeFilterType.None || base.IsActive();
		return result;
	}
}
