/*
 * Handles SELECT INTO whose target is an export URL with a scheme. Configure splits the target
 * into scheme and connection string. When a scheme is found, it replaces E with a command
 * generated from b.L() in a dialect chosen from W. BuildQuery runs that command through the base
 * class and has a CSV export provider run a table-definition statement built from the result
 * columns. It then inserts each row through a parameterised INSERT and returns the summed count.
 * Without a scheme it behaves as MetadataCachedQuery.
 */
using System;
using rxo224B;
namespace App.Failures
{
	internal sealed class SelectIntoExportQuery : MetadataCachedQuery
	{
		private Expr intoTable;
		private string intoTarget;
		private string exportScheme;
		private string exportConnection;
		protected internal override void Configure()
		{
			nBB b = this.E.g();
			this.intoTable = b.x();
			this.intoTarget = b.e();
			string text = this.intoTarget;
			Expr table = this.intoTable;
			// The URL is the first non-blank of intoTarget, table.j(), table.q() and table.K().
			bool flag = !StringUtil2.TU(text);
			if (!flag)
			{
				text = table.j();
			}
			flag = !StringUtil2.TU(text);
			if (!flag)
			{
				text = table.q();
			}
			flag = !StringUtil2.TU(text);
			if (!flag)
			{
				text = table.K();
			}
			string[] array = SelectIntoExportQuery.SplitUrl(text);
			flag = (array != null && array.Length == 2);
			if (flag)
			{
				this.exportScheme = array[0];
				this.exportConnection = array[1];
			}
			flag = StringUtil2.TU(this.exportScheme);
			if (!flag)
			{
				// W option 46 picks the dialect: null means "Sqlite", a MetadataReader builds one
				// from itself, and anything else is cast to a dialect name string.
				object obj = base.W.no((PgY)46);
				bool flag2 = null == obj;
				if (flag2)
				{
					this.E = NativeCommand.M(SqlDialect.N("Sqlite").yN(b.L()));
				}
				else
				{
					bool flag3 = obj is MetadataReader;
					if (flag3)
					{
						this.E = NativeCommand.M(SqlDialect.b(obj as MetadataReader).yN(b.L()), obj as MetadataReader);
					}
					else
					{
						this.E = NativeCommand.M(SqlDialect.N((string)obj).yN(b.L()));
					}
				}
			}
			base.Configure();
		}
		protected internal override void PrepareExecution()
		{
			base.PrepareExecution();
			// Rejected only when eld is set and W does not report ngl.I.
			bool flag = this.eld && !base.W.jH(ngl.I);
			if (flag)
			{
				throw nnn.N("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new object[]
				{
					"SELECT INTO"
				});
			}
		}
		protected internal override IQueryResult BuildQuery()
		{
			IQueryResult source = base.BuildQuery();
			bool flag = StringUtil2.TU(this.exportScheme);
			IQueryResult result;
			if (flag)
			{
				result = source;
			}
			else
			{
				try
				{
					// The connection string is rewritten pair by pair, and OutputBom is set from
					// W's "OutputBom" setting, which defaults to true.
					ConnectionStringWriter writer = new ConnectionStringWriter();
					ConnectionStringReader reader = new ConnectionStringReader(this.exportConnection);
					ConnectionPair pair;
					while ((pair = reader.L()) != null)
					{
						writer.F(pair.J, pair.A);
					}
					writer.F("OutputBom", StringUtil2.TK(base.W.vG("OutputBom", true)));
					this.exportConnection = writer.j();
					ExportProvider provider = SelectIntoExportQuery.CreateExportProvider(this.exportScheme, this.exportConnection);
					provider.Qt();
					ColumnInfo[] array = source.GetRows();
					NativeCommand createCommand = NativeCommand.M(SelectIntoExportQuery.BuildCreateTableSql(this.intoTable, array));
					// The table-definition statement runs on its own session, held in ekv.
					this.ekv = this.Jo(provider, new DbCommandRequest(createCommand, 1, null, null));
					IQueryResult createResult = provider.rD(this.ekv, null, 0);
					createResult.MoveNext();
					NativeCommand insertCommand = NativeCommand.M(SelectIntoExportQuery.BuildInsertSql(this.intoTable, array));
					DbCommandRequest request = new DbCommandRequest(insertCommand, 1, null, null);
					// One prepared INSERT session serves every row. On each pass while
					// source.HasPrevious() is true, parameter i receives source.GetColumn(i), and
					// num adds the insert result's GetColumnCount.
					ISessionContext session = provider.En(request);
					provider.Ek(session);
					CommandParameters parameters = SelectIntoExportQuery.CreateParameters(array);
					int num = 0;
					while (source.HasPrevious())
					{
						for (int i = 0; i < parameters.K(); i++)
						{
							parameters.T(i).q(source.GetColumn(i));
						}
						IQueryResult insertResult = provider.rD(session, parameters, 0);
						num += insertResult.GetColumnCount();
						insertResult.MoveNext();
					}
					provider.Ql();
					result = new nHm(base.W, null).j(num).j();
					return result;
				}
				finally
				{
					// MoveNext on source runs whether or not the export succeeded.
					source.MoveNext();
				}
			}
			return result;
		}
		private static string BuildCreateTableSql(Expr a, ColumnInfo[] b)
		{
			SqlDialect dialect = SqlDialect.N();
			dialect.a(new nIO((MetadataReader)null));
			dialect.Jb(a);
			ExpressionList<ColumnDefinition> definitions = new ExpressionList<ColumnDefinition>();
			for (int i = 0; i < b.Length; i++)
			{
				ColumnInfo column = b[i];
				ColumnDefinition item = new ColumnDefinition
				{
					r = column.fH(),
					i = string.Concat(column.d()),
					X = string.Concat(column.U()),
					C = SelectIntoExportQuery.GetSqlTypeName(column.q()),
					F = column.VF()
				};
				definitions.Add(item);
			}
			dialect.z(definitions);
			return dialect.a();
		}
		private static string GetSqlTypeName(int type)
		{
			string result;
			// Codes not listed, such as 2 or 4, map to VARCHAR, as 16 does.
			switch (type)
			{
			case 1:
				result = "BINARY";
				break;
			case 3:
				result = "BIT";
				break;
			case 5:
				result = "DATE";
				break;
			case 6:
				result = "TIMESTAMP";
				break;
			case 7:
				result = "DECIMAL";
				break;
			case 8:
				result = "DOUBLE";
				break;
			case 10:
				result = "SMALLINT";
				break;
			case 11:
				result = "INT";
				break;
			case 12:
				result = "BIGINT";
				break;
			case 15:
				result = "FLOAT";
				break;
			case 16:
				result = "VARCHAR";
				break;
			case 17:
				result = "TIME";
				break;
			default:
				result = "VARCHAR";
				break;
			}
			return result;
		}
		/// <summary>
		/// Each column gets a "?" placeholder in result column order. CreateParameters keeps the
		/// same order, so parameter i fills column i.
		/// </summary>
		private static string BuildInsertSql(Expr b, ColumnInfo[] f)
		{
			SqlDialect dialect = SqlDialect.N();
			dialect.c(new nIQ((MetadataReader)null));
			dialect.Jb(b);
			ExpressionList<ColumnExpression> columns = new ExpressionList<ColumnExpression>();
			for (int i = 0; i < f.Length; i++)
			{
				ColumnInfo column = f[i];
				columns.Add(new ColumnReference(column.fH(), new nms("?")));
			}
			dialect.d(columns);
			dialect.JN(columns);
			return dialect.a();
		}
		private static CommandParameters CreateParameters(ColumnInfo[] b)
		{
			CommandParameters parameters = new CommandParameters();
			for (int i = 0; i < b.Length; i++)
			{
				ColumnInfo column = b[i];
				parameters.Add(new PnK(column.fH(), column.q(), null));
			}
			return parameters;
		}
		private static ExportProvider CreateExportProvider(string b, string f)
		{
			// Every pair from the connection string becomes a setting, as does the whole string
			// under "_connection". Reading stops at the end or at the first parse error. Only a
			// scheme that PathUtil.w accepts as "csv" yields a provider, and any other throws
			// "Invalid database URL".
			gmt settings = new gmv("Data Export Provider");
			settings.vS("_connection", f);
			ConnectionStringReader reader = new ConnectionStringReader(f);
			bool flag;
			do
			{
				try
				{
					ConnectionPair pair = reader.L();
					if (pair == null)
					{
						break;
					}
					settings.vS(pair.i, pair.A);
				}
				catch (System.Exception)
				{
					break;
				}
				flag = true;
			}
			while (flag);
			flag = PathUtil.w(b, "csv");
			ExportProvider result;
			if (flag)
			{
				result = new nPg(settings, null);
			}
			else
			{
				throw new QueryWrapperException("", nnn.F("Invalid database URL: '{0}'", new object[]
				{
					b
				}));
			}
			return result;
		}
		private static string[] SplitUrl(string b)
		{
			// Splits at the first "://" and returns null when b is null or has no "://".
			string[] result;
			if (b != null)
			{
				string text = b.ToLower();
				int num = text.IndexOf("://");
				if (num > -1)
				{
					result = new string[]
					{
						PathUtil.N(b, 0, num),
						PathUtil.N(b, num + 3, b.Length)
					};
					return result;
				}
			}
			result = null;
			return result;
		}
	}
}
