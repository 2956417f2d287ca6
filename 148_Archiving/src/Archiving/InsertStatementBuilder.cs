/*
 * Turns row events for one statement into SQL text. Rows of a statement whose kind is Insert are
 * packed into multi-row INSERT ... VALUES (...),(...) text. Rows of any other kind, and rows
 * without parameters, are rendered one statement at a time through a driver provider. WriteRows
 * runs once per row: StartInsert writes the header and first tuple, WriteValues renders a tuple,
 * and WriteStatement renders other statements. Pending text lives in sqlBuilder and is moved into
 * batches whenever it has to be closed off, so callers read GetBatchCount/GetBatch first and then
 * GetSql for the text still pending.
 */
using Archiving;
using System.Data.Common;
namespace Archiving
{
	internal sealed class InsertStatementBuilder : ResultWriterBase
	{
		private readonly HtmlWriter sqlBuilder = new HtmlWriter();

		/// <summary>
		/// Table columns are looked up only on the first insert row. They are reused for every
		/// later row and for every INSERT header started after a flush.
		/// </summary>
		private ColumnDefinition[] columns = null;

		/// <summary>
		/// Holds one flag per value position, in the order of the statement's column list or,
		/// without a list, of the table's columns. StartInsert sets it and WriteValues reads it for
		/// every tuple, including later rows.
		/// </summary>
		private bool[] quoteFlags = null;

		private DriverProvider provider = null;

		/// <summary>
		/// Scratch buffer that WriteValues clears and reuses for each value it quotes.
		/// </summary>
		private HtmlWriter quoteBuilder = new HtmlWriter();

		/// <summary>
		/// Holds one ",(...)" tuple until its size has been checked against the packet limit.
		/// </summary>
		private HtmlWriter rowBuilder = new HtmlWriter();

		private ItemList2<string> batches = new ItemList2<string>();

		/// <summary>
		/// Cleared the first time a row with parameters belongs to a non-Insert statement, and
		/// never set back.
		/// </summary>
		private bool isInsertOnly = true;

		public InsertStatementBuilder(BinlogSession session, SqlStatement statement) : base(session, statement)
		{
		}

		/// <summary>
		/// Returns true until WriteRows has seen a row with parameters whose statement kind is not
		/// Insert.
		/// </summary>
		public bool IsFirst()
		{
			bool result = this.isInsertOnly;
			return result;
		}

		public override void WriteRows(CommandParameterList parameters)
		{
			base.RowCount++;
			// A row with no parameters is rendered as a plain statement after the pending SQL.
			bool flag = parameters != null && parameters.L() != 0;
			if (flag)
			{
				flag = StatementKind.Insert == base.Factory.GetKind();
				if (flag)
				{
					InsertStatement2 insert = base.Factory.AsDelete();
					flag = this.columns == null;
					if (flag)
					{
						// isDone decides which argument position of GetColumns gets the
						// statement's NN().n() name part; the other position gets null.
						flag = this.isDone;
						if (flag)
						{
							this.columns = this.Connection.GetSessionInfo().GetColumns(null, insert.NN().n(), insert.NN().H());
						}
						else
						{
							this.columns = this.Connection.GetSessionInfo().GetColumns(insert.NN().n(), null, insert.NN().H());
						}
					}
					// A new INSERT header is needed when sqlBuilder.al() is 0, which is the case
					// on the first insert row and after a flush. Any other row becomes an extra
					// tuple.
					flag = this.sqlBuilder.al() == 0;
					if (flag)
					{
						this.StartInsert(insert, parameters);
					}
					else
					{
						this.rowBuilder.pv(0);
						this.rowBuilder.pF(",").pF("(");
						this.WriteValues(this.rowBuilder, this.quoteBuilder, this.quoteFlags, parameters, insert);
						this.rowBuilder.pF(")");
						CharsetInfo charset = this.Connection.GetConnection().GetSession().GetClientCharset();
						// The size check multiplies the combined al() values by the client
						// charset's maximum char length and adds 5. For example, values 1000 and
						// 50 with a maximum of 4 give 4200 + 5 = 4205, which is compared with the
						// connection's max allowed packet.
						int num = (this.sqlBuilder.al() + this.rowBuilder.al()) * charset.GetMaxCharLength();
						flag = num + 4 + 1 > this.Connection.GetConnection().GetMaxAllowedPacket();
						if (flag)
						{
							// The oversized pending statement is stored as a finished batch. The
							// current row then opens a fresh INSERT, so the row that caused the
							// flush is not lost.
							this.batches.Add(this.sqlBuilder.ToString());
							this.sqlBuilder.pv(0);
							this.StartInsert(insert, parameters);
						}
						else
						{
							this.sqlBuilder.pF(this.rowBuilder.ToString());
						}
					}
				}
				else
				{
					this.isInsertOnly = false;
					this.WriteStatement(parameters);
				}
			}
			else
			{
				this.WriteStatement(parameters);
			}
		}
		private void StartInsert(InsertStatement2 insert, CommandParameterList parameters)
		{
			// Maps each listed column name to its table column so that its type code from
			// Precision() can set the quote flag.
			ColumnCollection columnCollection = new ColumnCollection(this.columns);
			this.sqlBuilder.pF("INSERT INTO ");
			bool flag = insert.NN().n() != null;
			if (flag)
			{
				this.sqlBuilder.pF("`").pF(insert.NN().n()).pF("`").pF(".");
			}
			this.sqlBuilder.pF("`").pF(insert.NN().H()).pF("`").pF(" ");
			BufferList<Clause> columnList = insert.NQ();
			// With an explicit column list, the flags and the header follow the listed order.
			// Without one, only flags are built, in table column order, and no column list is
			// written.
			flag = columnList != null && columnList.L() > 0;
			if (flag)
			{
				this.sqlBuilder.pF("(");
				this.quoteFlags = new bool[columnList.L()];
				for (int i = 0; i < columnList.L(); i++)
				{
					Clause column = columnList.w(i);
					int index = columnCollection.GetColumnByName(column.D()).Precision();
					this.quoteFlags[i] = IsQuotedType(index);
					// Each listed column name goes through SqlEncoder.s before it is placed inside
					// backticks.
					this.sqlBuilder.pF("`").pF(SqlEncoder.s(column.D())).pF("`");
					flag = i < columnList.L() - 1;
					if (flag)
					{
						this.sqlBuilder.pF(",");
					}
				}
				this.sqlBuilder.pF(")");
			}
			else
			{
				this.quoteFlags = new bool[this.columns.Length];
				for (int j = 0; j < this.columns.Length; j++)
				{
					int index2 = this.columns[j].Precision();
					this.quoteFlags[j] = IsQuotedType(index2);
				}
			}
			this.sqlBuilder.pF(" VALUES ");
			this.sqlBuilder.pF("(");
			this.WriteValues(this.sqlBuilder, this.quoteBuilder, this.quoteFlags, parameters, insert);
			this.sqlBuilder.pF(")");
		}

		private void WriteStatement(CommandParameterList parameters)
		{
			// The provider is created on first use and its metadata cache is configured once. It
			// is reused for every later statement.
			bool flag = this.provider == null;
			if (flag)
			{
				this.provider = DriverProvider.D("MySQL");
				MetadataCache cache = this.provider.Qd();
				cache.M(true);
				this.provider.I(cache);
			}
			flag = parameters != null;
			if (flag)
			{
				TimeZoneConverter converter = this.Connection.GetConnection().GetSession().GetConverter();
				using (BufferEnumerator<CommandParameter> enumerator = parameters.M())
				{
					while (enumerator.MoveNext())
					{
						CommandParameter parameter = enumerator.Current;
						// Parameters whose q() is not 1 and whose value is a DateTimeValue get
						// that value replaced by its formatted text, with b(16), before the
						// statement is rendered. The caller's parameter objects are changed by
						// this.
						flag = parameter.q() != 1;
						if (flag)
						{
							flag = parameter.A() is DateTimeValue;
							if (flag)
							{
								DateTimeValue dateTime = (DateTimeValue)parameter.A();
								string value = DateTimeHelper.FormatTimeValue(dateTime, converter);
								parameter.M(value);
								parameter.b(16);
							}
						}
					}
				}
			}
			ConnectionFactory3.r(base.Factory, parameters, ((ConnectionBase2)this.Connection.GetSessionInfo()).GetConnectionInfo());
			// Pending INSERT text is moved to batches before the new statement is stored, so batch
			// order follows row order.
			flag = this.sqlBuilder.al() > 0;
			if (flag)
			{
				this.batches.Add(this.sqlBuilder.ToString());
				this.sqlBuilder.pv(0);
			}
			this.sqlBuilder.pF(this.provider.pJ(base.Factory.GetNode()));
		}
		private void WriteValues(HtmlWriter target, HtmlWriter quoted, bool[] quote, CommandParameterList parameters, InsertStatement2 insert)
		{
			// Only the first value row of the parsed statement is used as the template for every
			// event row. Each element must be a ParameterExpression, or the cast throws.
			BufferList<Expression[]> rows = insert.O();
			Expression[] array = rows.w(0);
			// Counts template elements whose NJ() is false. Each of them takes the next parameter
			// in order.
			int num = 0;
			HtmlWriter hexBuilder = new HtmlWriter();
			TimeZoneConverter converter = this.Connection.GetConnection().GetSession().GetConverter();
			for (int i = 0; i < array.Length; i++)
			{
				ParameterExpression expression = (ParameterExpression)array[i];
				// When NJ() is true, the expression's own s() text is written. It is quoted when
				// the position's flag is set, and becomes NULL when quoting is requested and the
				// text is null.
				bool flag = expression.NJ();
				if (flag)
				{
					flag = quote[i];
					if (flag)
					{
						string text = expression.s();
						flag = text != null;
						if (flag)
						{
							quoted.pv(0);
							FFV.D(quoted, text);
							target.pF(quoted.ToString());
						}
						else
						{
							target.pF("NULL");
						}
					}
					else
					{
						target.pF(expression.s());
					}
				}
				else
				{
					object obj = parameters.w(num).A();
					string text;
					if (obj != null)
					{
						flag = obj is DateTimeValue;
						if (flag)
						{
							DateTimeValue dateTime = (DateTimeValue)obj;
							text = DateTimeHelper.FormatTimeValue(dateTime, converter);
						}
						else
						{
							flag = obj is TimeInterval;
							if (flag)
							{
								TimeInterval interval = (TimeInterval)obj;
								text = interval.ToString();
							}
							else
							{
								flag = obj is ByteBlob;
								if (flag)
								{
									hexBuilder.pv(0);
									// Blob values are written as X'...' around the parameter's U()
									// text.
									text = hexBuilder.pF("X'").pF(parameters.w(num).U()).pF("'").ToString();
								}
								else
								{
									text = parameters.w(num).U();
								}
							}
						}
						// A value is quoted when its column's flag is set, and also when it is a
						// string even though the column flag is unset.
						flag = quote[i] || obj is string;
						if (flag)
						{
							quoted.pv(0);
							FFV.D(quoted, text);
							target.pF(quoted.ToString());
						}
						else
						{
							target.pF(text);
						}
					}
					else
					{
						// A null parameter becomes an unquoted NULL and still takes up its
						// parameter slot.
						target.pF("NULL");
					}
					num++;
				}
				flag = i < array.Length - 1;
				if (flag)
				{
					target.pF(",");
				}
			}
		}
		/// <summary>
		/// Returns true only for type codes 5, 6, 16, 17 and 23. Every other code is written
		/// unquoted.
		/// </summary>
		private static bool IsQuotedType(int type)
		{
			int num = type;
			bool result;
			if (num != 5 && num != 6 && num != 16 && num != 17 && num != 23)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Returns only the text still pending, which has not yet been moved into batches.
		/// </summary>
		public string GetSql()
		{
			string value = this.sqlBuilder.ToString();
			return value;
		}
		public int GetBatchCount()
		{
			int num = this.batches.GetLength();
			return num;
		}
		public string GetBatch(int index)
		{
			string value = this.batches.GetItem(index);
			return value;
		}
	}
}
