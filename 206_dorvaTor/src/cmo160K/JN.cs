/*
 * Runs the gettablecolumns command. It reads the column schema of the table named in the request
 * context and writes one record per visible column back to the context. The data source comes
 * either from the context or from a named pool that is opened first and closed in finally. The
 * listpseudocolumns flag chooses between the plain column lookup and the fuller X lookup.
 * WriteColumn then emits a fixed set of attributes for each column, followed by any other:*
 * attributes.
 */
using cmo160K;
using System;

namespace cmo160K
{
	/// <summary>
	/// gettablecolumns command handler
	/// </summary>
	internal class JN
	{
		public static void a(LO connection, QkD context, string poolName)
		{
			OF dataSource = null;
			bool opened = false;
			Exception closeError = null;
			try
			{
				if (poolName == null || poolName.Length <= 0)
				{
					// Without a pool name the data source is taken from the context and left open.
					dataSource = Ht.j(context);
				}
				else
				{
					dataSource = Ht.t(poolName);
					connection.B(dataSource);
					dataSource.Mj();
					opened = true;
				}
				// The listpseudocolumns value is turned into a flag by QWD.M; when it is set, X is
				// called with JZ.WC.Simple and two true flags instead of VD.
				bool listPseudoColumns = QWD.M(context.nl("listpseudocolumns"));
				QaL<Qtt> columns = null;
				if (!listPseudoColumns)
				{
					columns = dataSource.VD(context.nl("table"));
				}
				else
				{
					columns = dataSource.X(context.nl("table"), JZ.WC.Simple, true, true);
				}
				using (QaO<Qtt> iterator = columns.V())
				{
					while (iterator.MoveNext())
					{
						Qtt column = iterator.Current;
						JN.WriteColumn(context, column);
					}
				}
			}
			catch (Exception ex)
			{
				throw new Qkt("gettablecolumns", ex.Message);
			}
			finally
			{
				try
				{
					if (opened && dataSource != null)
					{
						dataSource.MY();
					}
				}
				catch (Exception ex)
				{
					closeError = ex;
				}
			}
			// A close failure is raised only after a successful run, since an exception from the
			// catch block leaves the method before this check.
			if (closeError != null)
			{
				throw new Qkt("gettablecolumns", closeError.Message);
			}
		}

		/// <summary>
		/// Emits one record per column: each iQ call adds a field, and nf() closes the record, so
		/// it must come after every field. Columns whose IsHidden text is "true" in any case
		/// produce no record. The key attribute is read under the name "ISKEY", and a missing
		/// Description is replaced by an empty string. Every attribute matching other:* is copied
		/// under its own name.
		/// </summary>
		private static void WriteColumn(QkD context, Qtt column)
		{
			string isHidden = column.GetAttr("IsHidden").ToString();
			if (isHidden.ToLower().Equals("true"))
			{
				return;
			}
			context.iQ("type", column.GetAttr("type"));
			context.iQ("columnname", column.GetAttr("ColumnName").ToString());
			context.iQ("datatype", column.GetAttr("DataType").ToString());
			context.iQ("ordinal", column.GetAttr("Ordinal").ToString());
			context.iQ("iskey", column.GetAttr("IsKey".ToUpper()).ToString());
			context.iQ("tablename", column.GetAttr("TableName").ToString());
			context.iQ("columnsize", column.GetAttr("ColumnSize").ToString());
			context.iQ("isnullable", column.GetAttr("IsNullable").ToString());
			context.iQ("isreadonly", column.GetAttr("IsReadOnly").ToString());
			context.iQ("description", QVi.xx(column.GetAttr("Description"), ""));
			context.iQ("scale", column.GetAttr("NumericScale").ToString());
			context.iQ("precision", column.GetAttr("NumericPrecision").ToString());
			context.iQ("info:required", column.GetAttr("info:required"));
			string[] otherAttributes = column.ListAttrs("other:*");
			for (int i = 0; i < otherAttributes.Length; i++)
			{
				context.iQ(otherAttributes[i], column.GetAttr(otherAttributes[i]));
			}
			context.nf();
		}
	}
}
