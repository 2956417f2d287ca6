/*
 * Keeps table metadata under lower-cased table names, so Store, Find and ContainsName treat names
 * that differ only in case as one key. SetByTable and ContainsTable pass the entity's L() string
 * into them.
 */
namespace SalesforceConnector
{
	internal sealed class CaseInsensitiveMap : LookupMap<string, FieldTable>
	{
		public FieldTable SetByTable(EventEntity tableName, FieldTable tableMetadata)
		{
			FieldTable result = Store(tableName.L(), tableMetadata);
			return result;
		}

		public override FieldTable Store(string tableName, FieldTable tableMetadata)
		{
			// SetByTable also stores through this override, so its keys are lower-cased too.
			FieldTable result = base.Store(tableName.ToLower(), tableMetadata);
			return result;
		}

		public FieldTable Find(string tableName)
		{
			FieldTable result = t(tableName.ToLower());
			return result;
		}

		public bool ContainsTable(EventEntity tableName)
		{
			bool result = ContainsName(tableName.L());
			return result;
		}

		public bool ContainsName(string tableName)
		{
			bool result = base.ContainsKey(tableName.ToLower());
			return result;
		}
	}
}
