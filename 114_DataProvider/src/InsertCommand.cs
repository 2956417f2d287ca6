/*
 * Builds an insert command whose documents array holds one document per property bag, or a single
 * document from the fields' own evaluated expressions when no bags are given. IterateOnColumns
 * picks a type code for each value and places the formatted value into the document's node tree,
 * which FilterWriter then writes out.
 */
using System;

namespace DataProvider
{
	internal sealed class InsertCommand : QueryTranslatorBase
	{
		private readonly IPropertyBag[] values;
		protected internal InsertCommand (IDataSource c, ConnectionSettings it, IPropertyBag[] values)
			: base (c, it)
		{
			this.values = values;
		}
		protected internal override byte[] GetOpeningBytes ()
		{
			BsonDocumentWriter msb = new BsonDocumentWriter (null);
			msb.BeginDocument ();
			msb.BeginElement ("insert", 2);
			msb.SetValue (Request.GetTableName ());
			msb.EndElement ();
			msb.BeginElement ("documents", 4);
			if (values != null && values.Length > 0) {
				for (int i = 0; i < values.Length; i++) {
					QueryNode kp = new QueryNode ();
					kp.Name = i + "";
					kp.Offset = 3;
					IPropertyBag value = values [i];

					foreach (ColumnDefinition item in Fields) {
						// A lookup that throws keeps an empty string, which is stored as text;
						// only a null result becomes a SQL null.
						string idValue = "";

						try {
							string cName = NameUtil.NormalizeName (item.GetName ());
							idValue = value.GetValue (cName);
						} catch (Exception) {
						}

						SqlValue valueToAdd;
						if (idValue != null) {
							valueToAdd = new SqlValue (ValueKind.String, idValue);
						} else {
							valueToAdd = SqlValue.GetNull ();
						}

						IterateOnColumns (kp, item, valueToAdd);
					}
					FilterWriter.WriteTree (kp, msb);

				}
			} else {
				QueryNode kp = new QueryNode ();
				kp.Name = "0";
				kp.Offset = 3;
				for (int i = 0; i < Fields.Count (); i++) { 
					ColumnDefinition item = Fields.GetItem (i);
					SqlValue d = item.GetExpression ().Evaluate ();
					IterateOnColumns (kp, item, d);
				}
				FilterWriter.WriteTree (kp, msb);
			}

			msb.EndElement ();

			// The ordered flag is added, as false, only when ContinueOnError is set; otherwise it
			// is omitted.
			if (Config.ContinueOnError) {
				msb.BeginElement ("ordered", 8);
				msb.SetValue ("false");
				msb.EndElement ();
			}

			msb.EndDocument ();

			byte[] bytes = msb.ToBytes ();

			return bytes;
		}

		private void IterateOnColumns (QueryNode kp, ColumnDefinition item, SqlValue d)
		{
			
			String alias_name = SearchHelpers.ResolveCollectionName (Schema, Config);
			
			// Type precedence: a null value gives 10. Otherwise a schema column reference gives
			// its SQL type code, or else the code is computed from the collection metadata and the
			// value's type code. A result of 7 is then adjusted from the value itself.
			int type;
			String columnValue;
			
			//Check if the column value is null
			if (ReferenceEquals (d, SqlValue.GetNull ()) || d.GetValueKind () == ValueKind.Null) {
				type = 10;
			} else if (item.GetColumnRef () != null) {
				type = SchemaReader.GetSqlTypeCode (item.GetColumnRef ().GetColumnInfo ().GetDataType ());
			} else {
				type = FilterWriter.ComputeBsonType (Database, alias_name, Schema.GetName (), item.GetName (), d.GetTypeCode ());
			}

			if (type == 7) {
				type = FilterWriter.AdjustBsonType (type, d);
			}

			// Requires PeriodsSeparator to have at least one element. The column name is split on
			// commas and on that first character into the path where TreeBuilder places the value.
			PathNode path = PathNode.ParseDelimited (item.GetName (), item.GetName (), ",", Config.PeriodsSeparator [0]);
			columnValue = FilterWriter.FormatValue (d, type, false);
			TreeBuilder.BuildNodes (path, kp, type, columnValue);
		}
	}
}
