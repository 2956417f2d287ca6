/*
 * Resolves a row item to one of the schema's column definitions, returning null when the schema
 * lookup gives a negative position.
 */
namespace XmlDataProvider
{
	internal sealed class IndexedItemResolver : ItemResolver
	{
		private SchemaDefinition schema;

		internal IndexedItemResolver(SchemaDefinition schema)
		{
			this.schema = schema;
		}

		public override ColumnDefinition Resolve(ErrorCode errorCode, IRowItem item)
		{
			int num = schema.T(item.H(), null);
			ColumnDefinition result;
			// Zero is a valid position; only negative values mean no match.
			if (num > -1)
			{
				result = ((ItemList2<ColumnDefinition>)schema).u(num);
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
