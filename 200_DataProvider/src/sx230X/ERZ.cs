/*
 * Parses and holds a table update statement in one of two forms. First ReadTableName records the
 * target in the inherited bzv and bzw. A "(" then starts the column-list form, which reads the
 * columns and may read a select; the select's column count must match, and neither side may use
 * "*". Otherwise ReadAssignments fills the columns, and EmB helpers read the update table, an
 * optional FROM list into tables, and the condition expression. BZ reports the statement, its
 * table, each column and the condition, and lG deep-copies everything through Sy.
 */
using EvdeFen.ODBCm.amazonS3;
using sx3082;
using System;

namespace sx230X
{
	//UPDATE table SET col=value,... [FROM range_of_tables] [WHERE ...]
	//UPDATE table SET (col,...) = (select_statement)

	public class ERZ : EII
	{
		private ERh selectStatement;

		private EIZ<EvW> columns;

		private Eva tableExpression;

		private ERW updateTable;

		private EIZ<ERR> tables = new EIZ<ERR>();

		public ERZ(IU schema): base(schema)
		{
		}

		public ERW r()
		{
			ERW b = this.updateTable;
			return b;
		}

		public ERZ(ERs scanner, IU schema): base(schema)
		{
			scanner.d();
			ReadTableName(scanner);
			ERm token = scanner.t();
			ERF query;

			// SET is optional and is skipped only when it is present.
			bool q = !token.C("SET");
			if (!q)
			{
				scanner.d();
				token = scanner.t();
			}

			// In the column-list form the update table and the condition expression stay null.
			q = !token.C("(");
			if (!q)
			{
				scanner.d();
				columns = EmB.Y(scanner, (EII)this);
				scanner.k(ERm.V.A);
				q = !scanner.t().C("=");
				if (!q)
				{
					scanner.d();
				}

				// When EmB.o(scanner) is false, no select is read and selectStatement stays null.
				q = !EmB.o(scanner);
				if (!q)
				{
					selectStatement = EmB.Ki(scanner, schema);
					// The column counts must match: for (a, b) = (SELECT x FROM t) the counts are
					// 2 and 1, so this throws.
					q = selectStatement.lK().a() == columns.a();
					if (!q)
					{
						throw scanner.o(EKU.L("SQL column count does not match.", new object[0]));
					}

					for (int index = 0; index < columns.a(); index++)
					{
						q = !columns.o(index).r().Equals("*") && !selectStatement.lK().o(index).r().Equals("*");
						if (!q)
						{
							throw EKU.a("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
						}
					}
				}
			}
			else
			{
				ReadAssignments(scanner);
				this.updateTable = EmB.n(scanner, (EII)this);
				token = scanner.t();
				q = !token.C("FROM");
				if (!q)
				{
					scanner.d();
					// A separate ERF, built with no schema, is used only to collect the FROM
					// tables through X().
					query = new ERF((IU)null);
					EmB.bD(schema, query, scanner);
					tables = query.X();
				}

				this.tableExpression = EmB.KG(scanner, this);
				EmB.v(this, scanner);
			}
		}

		public override void BZ(EIx visitor)
		{
			visitor.SA((EII)this);

			visitor.SA(bzw);

			using (EvE<EvW> iterator = columns.t())
			{
				while (iterator.MoveNext())
				{
					EvW column = iterator.Current;
					visitor.SA(column);
				}
			}

			visitor.SA(this.tableExpression);
		}

		public override EIZ<EvW> lK()
		{
			EIZ<EvW> t;
			bool c = columns == null;
			if (!c)
			{
				t = columns;
			}
			else
			{
				t = base.lK();
			}
			return t;
		}

		public override void SR(EIZ<EvW> newColumns)
		{
			columns = newColumns;
		}

		public override Eva lc()
		{
			Eva t = this.tableExpression;
			return t;
		}

		public override void Sq(Eva expression)
		{
			this.tableExpression = expression;
		}

		public override void Se(Eva expression)
		{
			bool c = !(this.tableExpression == null);
			if (!c)
			{
				this.tableExpression = expression;
			}
			else
			{
				// An existing condition is combined with AND. With a = 1 already set, adding b = 2
				// gives Evh(a = 1, And, b = 2).
				this.tableExpression = new Evh(this.tableExpression, EgJ.And, expression);
			}
		}

		public ERh i()
		{
			ERh t = selectStatement;
			return t;
		}

		public EIZ<ERR> d()
		{
			EIZ<ERR> t = tables;
			return t;
		}

		public override object lG()
		{
			ERZ t = new ERZ((IU)null);
			t.Sy(this);
			object e = t;
			return e;
		}

		protected override void Sy(EII source)
		{
			base.Sy(source);
			ERZ other = (ERZ)source;
			selectStatement = other.selectStatement == null ? null : (ERh)other.selectStatement.lG();
			columns = other.columns == null ? null : (EIZ<EvW>)other.columns.lG();
			this.tableExpression = other.tableExpression == null ? null : (Eva)other.tableExpression.lG();
			tables = (EIZ<ERR>)other.tables.lG();
			this.updateTable = other.updateTable == null ? null : (ERW)other.updateTable.lG();
		}

		private void ReadTableName(ERs scanner)
		{
			ERR table = EmB.Kd(scanner, bzt);
			bool e = !Ba.ik(table.s());
			if (!e)
			{
				throw scanner.o(EKU.L("Expected table name but statement ended prematurely.", new object[0]));
			}

			bzv = table.s();
			// The catalog and schema are kept, but the alias is set to the name, so any alias that
			// EmB.Kd read is dropped.
			bzw = new ERR(table.m(), table.r(), bzv, bzv);
		}

		private void ReadAssignments(ERs scanner)
		{
			columns = new EIZ<EvW>();
			while (true)
			{
				// Each item must be an Evo whose n() is an EgT, or the casts throw. The new EgT
				// keeps the column's Tq() and r() and carries the assignment's m().
				Evo assignment = (Evo)EmB.C(scanner, this);
				EgT column = (EgT)assignment.n();
				EgT expression = new EgT(column.Tq(), column.r(), assignment.m());
				columns.Add(expression);
				ERm token = scanner.t();
				// The loop continues while a comma follows, so "SET a = 1, b = 2" yields two
				// entries.
				if (!token.C(","))
				{
					break;
				}
				scanner.d();
			}
		}
	}
}
