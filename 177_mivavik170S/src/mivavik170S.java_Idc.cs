/*
 * Rewrites a SQL tree for a document table. Every table reference is renamed to the stored table
 * name, keeping its catalog, schema and alias. A column whose metadata has an other:bsonpath entry
 * is replaced by a general column named by that path; other columns go to the base visitor.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace mivavik170S
{
	internal sealed class Idc : EvdeFen.Sql.SqlModifier
    {
		private readonly string tableName;
		private readonly Hs table;
		protected internal Idc(Hs table, string tableName)
		{
			this.tableName = tableName;
			this.table = table;
		}
		protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
		{
			EvdeFen.Sql.ColumnInfo info = table.f(column.GetColumnName());
			if (info.GetExtraInfo("other:bsonpath") != null)
			{
				string path = info.GetExtraInfo("other:bsonpath");
				path = ToFieldPath(path);
				EvdeFen.Sql.SqlColumn replacement;
				// The replacement keeps the value expression if there is one, otherwise the alias.
				// The original column metadata is attached either way.
				if (column.GetValueExpr() != null)
				{
					replacement = new EvdeFen.Sql.SqlGeneralColumn(path, column.GetValueExpr());
				} else
				{
					replacement = new EvdeFen.Sql.SqlGeneralColumn(path, column.GetAlias());
				}
				EvdeFen.Sql.SqlColumnMeta meta = new EvdeFen.Sql.SqlColumnMeta(info);
				replacement.SetMetadata(meta);
				EvdeFen.Sql.SqlColumn result = replacement;
				return result;
			} else
			{
				return base.Visit(column);
			}
		}
		protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable sourceTable)
		{
			EvdeFen.Sql.SqlTable renamed = new EvdeFen.Sql.SqlTable(sourceTable.GetCatalog(),sourceTable.GetSchema(), this.tableName, sourceTable.GetAlias());
			EvdeFen.Sql.SqlTable result = renamed;
			return result;
		}
		/// <summary>
		/// Drops "$" segments, so if Rz.xZ gives ["$", "a", "b"] the result is "a.b". If splitting
		/// throws, the result is empty.
		/// </summary>
		private static string ToFieldPath(string path)
		{
			object[] names = new object[0];
			try
			{
				names = Rz.xZ(path, '.');
			} catch (Exception)
			{

			}
			StringBuilder fieldPath = new StringBuilder();
			for (int index = 0; index < names.Length; index++)
			{
				object name = names[index];
				if (name.Equals("$"))
				{
					continue;
				}
				if (fieldPath.Length > 0)
				{
					fieldPath.Append(".");
				}
				fieldPath.Append(name);
			}
			return fieldPath.ToString();
		}
	}
}
