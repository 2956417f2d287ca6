/*
 * Base for schema columns: each virtual member returns null or false until a subclass overrides
 * it, so a subclass defines only what it reports.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal abstract class SchemaColumnBase : SchemaNodeBase
	{
		protected SchemaColumnBase()
		{
		}

		public virtual object GetValue(SchemaContext context, MetadataRow row)
		{
			object result = null;
			return result;
		}

		public virtual TypeReference GetTypeRef(SchemaContext context)
		{
			TypeReference result = null;
			return result;
		}

		public virtual GroupingResult GetTable(SchemaContext context)
		{
			GroupingResult result = null;
			return result;
		}

		/// <summary>
		/// Columns are required unless a subclass overrides this.
		/// </summary>
		public virtual bool IsOptional()
		{
			bool result = false;
			return result;
		}
	}
}
