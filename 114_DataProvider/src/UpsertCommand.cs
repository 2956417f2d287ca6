/*
 * Builds an update command with upsert always on, one entry per property bag. In each bag the P_id
 * field becomes a filter on _id, typed from the collection's schema, and the other fields are
 * added as text values under $addToSet, keyed by the collection's qualified name. values must not
 * be null, and an empty array gives an empty updates list.
 */
using System;

namespace DataProvider
{
	internal sealed class UpsertCommand : QueryTranslatorBase
	{
		private readonly IPropertyBag[] values;

		protected internal UpsertCommand (IDataSource c, ConnectionSettings it, IPropertyBag[] values)
			: base (c, it)
		{
			this.values = values;
		}

		protected internal override byte[] GetOpeningBytes ()
		{
			CollectionInfo collection = CollectionInfo.Create (Schema);
			BsonDocumentWriter msb = new BsonDocumentWriter (null);
			msb.BeginDocument ();
			msb.BeginElement ("update", 2);
			msb.SetValue (collection.Name);
			msb.EndElement ();

			msb.BeginElement ("updates", 4);

			for (int i = 0; i < values.Length; i++) {
				Collection<ColumnDefinition> addedItems = new Collection<ColumnDefinition> ();
				BinaryExpression idExp = null;

				foreach (ColumnDefinition item in Fields) {
					// A lookup that throws is rethrown, which ends the build of the whole command.
					String cName = NameUtil.NormalizeName (item.GetName ());

					String uValue = "";

					try {
						uValue = values [i].GetValue (cName);
					} catch (Exception) {
						throw;
					}

					if (NameUtil.EqualsIgnoreCase ("P_id", item.GetName ())) {
						// If the schema lookup throws, the id keeps type 16 and no column
						// reference, and the filter is still written.
						int idType = 16;
						ColumnRef idRef = null;
						try {
							String alias_name = SearchHelpers.ResolveCollectionName (Schema, Config);
							ScriptText columns = BulkInserter.GetColumns (Database, null, alias_name, Schema.GetName ());
							ColumnInfo idInfo = columns.GetColumn ("P_id");
							idType = idInfo.GetDataType ();
							idRef = new ColumnRef (idInfo);
						} catch (Exception) {
						}

						SqlValue idValue = new SqlValue (idType, uValue, "yyyy-MM-dd'T'HH:mm:ss.fffzzz");
						ColumnDefinition idColumn = new SourceMapping ("_id");
						idColumn.SetColumnRef (idRef);
						idExp = new BinaryExpression (idColumn, OperatorKind.Equal, new BindingExpression (idValue));
					} else {
						TableSource addedValue = new BindingExpression (new SqlValue (ValueKind.String, uValue));
						ColumnDefinition addedColumn = new SourceMapping (item.GetName (), addedValue);
						addedItems.Add (addedColumn);
					}
				}

				// Example: fields P_id and tag with a bag holding 5 and a give q as _id equal to
				// 5, with the P_id column's schema type. They give u as $addToSet with tag equal
				// to a, under the qualified name.
				msb.BeginElement (i + "", 3);

				msb.BeginElement ("q", 3);
				WriteExpression (msb, idExp);
				msb.EndElement ();

				msb.BeginElement ("u", 3);
				addToSet (msb, addedItems, collection);
				msb.EndElement ();

				msb.BeginElement ("multi", 8);
				msb.SetValue (Config.MultiUpdate + "");
				msb.EndElement ();

				msb.BeginElement ("upsert", 8);
				msb.SetValue ("true");
				msb.EndElement ();

				msb.EndElement ();
			}

			msb.EndElement ();

			msb.EndDocument ();

			byte[] bytes = msb.ToBytes ();

			return bytes;
		}

		/// <summary>
		/// Two levels are opened, $addToSet and then the qualified collection name, and both are
		/// closed after the columns are written.
		/// </summary>
		private void addToSet (BsonDocumentWriter msb, Collection<ColumnDefinition> columns, CollectionInfo collection)
		{
			msb.BeginElement ("$addToSet", 3);
			msb.BeginElement (collection.GetQualifiedName (), 3);
			foreach (ColumnDefinition column in columns) {
				BinaryExpression setExp = new BinaryExpression (new SourceMapping (column.GetName ()), OperatorKind.Equal, column.GetExpression ());
				WriteExpression (msb, setExp);
			}
			msb.EndElement ();
			msb.EndElement ();
		}
	}
}
