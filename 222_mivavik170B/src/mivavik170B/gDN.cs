using System;
using EvdeFen.Sql;

namespace mivavik170B {
	/// <summary>
	/// This SqlModifier replaces the table name and the columns that have a bson path.
	/// </summary>
	internal sealed class gDN : SqlModifier {
		/// <summary>
		/// The qualified table name.
		/// </summary>
		private readonly string tableName;
		/// <summary>
		///  Information from the table schema.
		/// </summary>
		private readonly xP schema;

		protected internal gDN(xP schema, string tableName){
			this.tableName = tableName;
			this.schema = schema;
		}
		/// <summary>
		/// Replaces a column that has a bson path by a column named after that path.
		/// </summary>
		protected override SqlColumn Visit(SqlColumn column){
			ColumnInfo info = schema.J(column.GetColumnName());

			// Only columns whose schema entry has a bson path are renamed; all others go through
			// the default visit.
			bool flag = info.GetExtraInfo("other:bsonpath") == null;
			SqlColumn result;
			if (!flag){
				string bsonPath = info.GetExtraInfo("other:bsonpath");
				string name = RemoveEscapes(bsonPath);

				SqlColumn replacement;
				flag = column.GetValueExpr() == null;
				if (!flag){
					// A value expression takes precedence over the alias.
					replacement = new SqlGeneralColumn(name, column.GetValueExpr());
				} else{
					replacement = new SqlGeneralColumn(name, column.GetAlias());
				}

				SqlColumnMeta meta = new SqlColumnMeta(info);
				replacement.SetMetadata(meta);

				result = replacement;
			} else{
				result = base.Visit(column);
			}
			return result;
		}
		/// <summary>
		/// Replaces the name of the table by the qualified table name.
		/// </summary>
		protected override SqlTable Visit(SqlTable table){
			// The catalog, schema and alias are kept; only the table name is replaced.
			SqlTable replacement = new SqlTable(table.GetCatalog(), table.GetSchema(), tableName, table.GetAlias());
			SqlTable result = replacement;
			return result;
		}
		/// <summary>
		/// Splits a bson path and joins its parts again, leaving out the "$" parts.
		/// </summary>
		private static string RemoveEscapes(string path){
			object[] parts = new object[0];
			// When splitting fails the result is an empty string, not the original path.
			try{
				parts = VD.vB(path, "."[0]);
			} catch (System.Exception){
			}

			wuq builder = new wuq();
			int index = 0;
			while (true){
				bool flag = index < parts.Length;
				if (!flag){
					break;
				}

				object part = parts[index];
				// Only parts that are exactly "$" are dropped; for example "a.$.b" becomes "a.b".
				flag = !part.Equals((object)"$");
				if (!flag){
					index++;
					continue;
				}

				flag = builder.C() <= 0;
				if (!flag){
					builder.rp(".");
				}
				builder.rp(part);

				index++;
			}

			string result = builder.ToString();
			return result;
		}
	}
}
