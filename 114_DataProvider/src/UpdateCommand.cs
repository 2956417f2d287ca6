/*
 * Builds an update command with one entry per property bag, or a single entry from the statement
 * when no bags are given. Per bag, the _id field becomes the entry's match filter and every other
 * field becomes a $set assignment of its text value. multi and upsert come from Config for every
 * entry.
 */
using System;

namespace DataProvider
{
	internal sealed class UpdateCommand : QueryTranslatorBase
	{
		private readonly IPropertyBag[] values;

		protected internal UpdateCommand (IDataSource c, ConnectionSettings it, IPropertyBag[] values)
			: base (c, it)
		{
			this.values = values;
		}

		protected internal override byte[] GetOpeningBytes ()
		{
			BsonDocumentWriter msb = new BsonDocumentWriter (null);
			msb.BeginDocument ();
			msb.BeginElement ("update", 2);
			msb.SetValue (Schema.GetName ());
			msb.EndElement ();

			msb.BeginElement ("updates", 4);

			if (values != null && values.Length > 0) {
				for (int i = 0; i < values.Length; i++) {
					Collection<ColumnDefinition> cwpexps = new Collection<ColumnDefinition> ();
					BinaryExpression cOExp = null;

					// Example: fields _id and name with a bag holding 7 and x give q as _id equal
					// to 7 and u as $set with name equal to x, both values sent as strings.
					foreach (ColumnDefinition item in Fields) {
						String cName = NameUtil.NormalizeName (item.GetName ());

						// A lookup that throws is rethrown, so the field is not set to "" over the
						// stored value.
						String uValue = "";

						try {
							uValue = this.values [i].GetValue (cName);
						} catch (Exception) {
							throw;
						}

						TableSource updateValue = new BindingExpression (new SqlValue (ValueKind.String, uValue));

						// The _id test uses the raw column name, case-insensitively, while the
						// lookup above uses the normalized name.
						if (NameUtil.EqualsIgnoreCase ("_id", item.GetName ())) {
							cOExp = new BinaryExpression (new SourceMapping ("_id"), OperatorKind.Equal, updateValue);
						} else {
							ColumnDefinition updateColumn = new SourceMapping (item.GetName (), updateValue);
							cwpexps.Add (updateColumn);
						}
							
					}

					msb.BeginElement (i + "", 3);

					msb.BeginElement ("q", 3);
					WriteExpression (msb, cOExp);
					msb.EndElement ();

					msb.BeginElement ("u", 3);
					updateSet (msb, cwpexps);
					msb.EndElement ();

					msb.BeginElement ("multi", 8);
					msb.SetValue (Config.MultiUpdate + "");
					msb.EndElement ();

					msb.BeginElement ("upsert", 8);
					msb.SetValue (Config.Upsert + "");
					msb.EndElement ();

					msb.EndElement ();
				}

			} else {
				// Without bags, the statement's own filter and field expressions are used as they
				// stand.
				msb.BeginElement ("0", 3);

				msb.BeginElement ("q", 3);
				WriteExpression (msb, Options);
				msb.EndElement ();

				msb.BeginElement ("u", 3);
				updateSet (msb, Fields);
				msb.EndElement ();

				msb.BeginElement ("multi", 8);
				msb.SetValue (Config.MultiUpdate + "");
				msb.EndElement ();

				msb.BeginElement ("upsert", 8);
				msb.SetValue (Config.Upsert + "");
				msb.EndElement ();

				msb.EndElement ();
			}
			msb.EndElement ();

			msb.EndDocument ();

			byte[] bytes = msb.ToBytes ();

			return bytes;
		}

		/// <summary>
		/// Wraps each column as name = expression and lets WriteExpression write it inside $set, so
		/// the update assigns only the listed fields.
		/// </summary>
		private void updateSet (BsonDocumentWriter msb, Collection<ColumnDefinition> columns)
		{
			msb.BeginElement ("$set", 3);
			foreach (ColumnDefinition column in columns) {
				BinaryExpression setExp = new BinaryExpression (new SourceMapping (column.GetName ()), OperatorKind.Equal, column.GetExpression ());
				WriteExpression (msb, setExp);
			}
			msb.EndElement ();
		}
	}
}
