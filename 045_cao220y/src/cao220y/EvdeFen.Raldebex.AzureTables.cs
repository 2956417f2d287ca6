/*
 * Defines the pieces of a parsed SQL-like statement tree and the checks run over it. A binary
 * expression node evaluates two operands with null propagation, string concatenation or double
 * arithmetic. DiB wraps one parsed statement and derives a kind from its runtime type. Its static
 * helpers parse one or many statements from text and run a normalizer over the tree. Din and DiG
 * are visitors that reject column qualifiers naming no table in scope, walking the FROM table and
 * then each join in order. DiQ is the abstract query base whose clone copies three expression
 * slots deeply and shares the rest.
 */
using System;
using System.Collections.Generic;

namespace cao220y
{
	/// <summary>
	/// Binary expression node: an operator plus two operand subtrees. Evaluation in yd delegates to
	/// the static L, which can also be called directly with already evaluated values.
	/// </summary>
	internal sealed class DiR : DaB
	{
		private readonly DiO op;

		private readonly DaB left;

		private readonly DaB right;

		public DiR(DiO op, DaB left, DaB right)
		{
			this.op = op;
			this.left = left;
			this.right = right;
		}

		public DiO F()
		{
			return this.op;
		}

		/// <summary>
		/// Maps the operator to its textual symbol. Concat renders as "||", and any operator not
		/// listed here yields null, so callers must handle a null symbol.
		/// </summary>
		public string v()
		{
			string result;
			if (DiO.Add == this.op)
			{
				result = "+";
			}
			else if (DiO.Subtract == this.op)
			{
				result = "-";
			}
			else if (DiO.Multiply == this.op)
			{
				result = "*";
			}
			else if (DiO.Divide == this.op)
			{
				result = "/";
			}
			else if (DiO.Modulo == this.op)
			{
				result = "%";
			}
			else if (DiO.Concat == this.op)
			{
				result = "||";
			}
			else if (DiO.BitwiseAnd == this.op)
			{
				result = "&";
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Recursive check that is true only when both operands exist and each operand reports
		/// true. yd uses it as a gate, so a missing operand anywhere below makes the whole node
		/// evaluate to DBB.x().
		/// </summary>
		public override bool yI()
		{
			bool result;
			if (left != null && right != null)
			{
				result = (left.yI() && right.yI());
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// A null reference or Null-typed value on either side returns DBB.x() before any
		/// conversion. Concat always joins the two textual forms. Add joins them only when both
		/// sides are String typed, otherwise it adds numerically: String "3" Add String "4" gives
		/// "34", but a non-String "3" Add String "4" gives 7.0.
		/// </summary>
		public static DBB L(DiO op, DBB leftValue, DBB rightValue)
		{
			DBB result;
			if (leftValue == null || DBy.Null == leftValue.N())
			{
				result = DBB.x();
			}
			else if (rightValue == null || DBy.Null == rightValue.N())
			{
				result = DBB.x();
			}
			else
			{
				string text = leftValue.E(null);
				string text2 = rightValue.E(null);
				if (DiO.Concat == op)
				{
					result = new DBB(DBy.String, text + text2);
				}
				else if (DiO.Add == op && DBy.String == leftValue.N() && DBy.String == rightValue.N())
				{
					result = new DBB(DBy.String, text + text2);
				}
				else
				{
					// If tEv.W throws, the exception is swallowed and the operand stays 0.0, so
					// unconvertible text takes part in the arithmetic as zero.
					double num = 0.0;
					try
					{
						num = tEv.W(text, 0.0);
					}
					catch (Exception)
					{
					}
					double num2 = 0.0;
					try
					{
						num2 = tEv.W(text2, 0.0);
					}
					catch (Exception)
					{
					}
					double num3;
					if (DiO.Add == op)
					{
						num3 = num + num2;
					}
					else if (DiO.Subtract == op)
					{
						num3 = num - num2;
					}
					else if (DiO.Modulo == op)
					{
						// Remainder and division follow double rules rather than throwing: 5 % 0
						// is NaN and 5 / 0 is positive infinity.
						num3 = num % num2;
					}
					else if (DiO.Multiply == op)
					{
						num3 = num * num2;
					}
					else if (DiO.Divide == op)
					{
						num3 = num / num2;
					}
					else if (DiO.BitwiseAnd == op)
					{
						// Both operands are truncated to long before the AND and the result is
						// widened back to double. For example, 6.9 & 3.2 becomes 6 & 3, which is
						// 2.0.
						num3 = (double)((long)num & (long)num2);
					}
					else
					{
						// An operator with no arithmetic meaning, such as one v cannot render,
						// evaluates to 0.0 instead of failing.
						num3 = 0.0;
					}
					result = new DBB(8, num3, null);
				}
			}
			return result;
		}

		public override DBB yd()
		{
			DBB result;
			if (this.yI())
			{
				result = DiR.L(this.op, left.yd(), right.yd());
			}
			else
			{
				result = DBB.x();
			}
			return result;
		}

		public DaB q()
		{
			return left;
		}

		public DaB R()
		{
			return right;
		}

		/// <summary>
		/// The copy gets the same operator but the same operand references, so both nodes share
		/// their subtrees.
		/// </summary>
		public override object Ka()
		{
			return new DiR(this.op, left, right);
		}

		protected override void cH(DaB value)
		{
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// Holds an expression, a Das value and two flags, all fixed at construction.
	/// </summary>
	internal class Dia : DOj
	{
		private readonly DaB expression;

		private readonly Das setting;

		private readonly bool firstFlag;

		private readonly bool secondFlag;

		public Dia(DaB expression, Das setting, bool firstFlag, bool secondFlag)
		{
			this.expression = expression;
			this.setting = setting;
			this.firstFlag = firstFlag;
			this.secondFlag = secondFlag;
		}

		/// <summary>
		/// A Dav expression gives the text from its k(). A DBv expression is evaluated and rendered
		/// with "" as the fallback. Any other expression gives null.
		/// </summary>
		public string u()
		{
			string text;
			if (this.expression is Dav)
			{
				text = ((Dav)this.expression).k();
			}
			else if (this.expression is DBv)
			{
				text = ((DBv)this.expression).yd().E("");
			}
			else
			{
				text = null;
			}
			return text;
		}

		public Das P()
		{
			return this.setting;
		}

		public DaB B()
		{
			return this.expression;
		}

		public bool M()
		{
			return this.firstFlag;
		}

		public bool g()
		{
			return this.secondFlag;
		}

		/// <summary>
		/// Shallow copy: the expression and setting objects are shared with the original.
		/// </summary>
		public object Ka()
		{
			return new Dia(this.expression, this.setting, this.firstFlag, this.secondFlag);
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// A list of columns plus an optional expression; the single-argument constructor leaves the
	/// expression null.
	/// </summary>
	internal class Dik : DOj
	{
		private readonly DaO<Dav> columns;

		private DaB expression;

		public Dik(DaO<Dav> columns) : this(columns, null)
		{
		}

		public Dik(DaO<Dav> columns, DaB expression)
		{
			this.columns = columns;
			this.expression = expression;
		}

		public DaO<Dav> C()
		{
			return this.columns;
		}

		public DaB J()
		{
			return this.expression;
		}

		/// <summary>
		/// The column list is always cloned through its Ka. The expression is cloned only when
		/// present, so a copy of an instance without one keeps a null expression.
		/// </summary>
		public object Ka()
		{
			Dik result = new Dik((DaO<Dav>)this.columns.Ka());
			if (this.expression != null)
			{
				result.expression = (DaB)this.expression.Ka();
			}
			return result;
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// Copies the items of both arrays into its own lists, keeping their order. Null arrays make
	/// the constructor throw in foreach, while null items are stored as they are.
	/// </summary>
	internal sealed class Dii
	{
		private DkO kind;

		private DaO<Dia> bindings = new DaO<Dia>();

		private DaO<DaB> expressions = new DaO<DaB>();

		public Dii(DaB[] expressionItems, Dia[] bindingItems, DkO kind)
		{
			foreach (Dia binding in bindingItems)
			{
				this.bindings.Add(binding);
			}
			foreach (DaB expression in expressionItems)
			{
				this.expressions.Add(expression);
			}
			this.kind = kind;
		}

		public DaO<Dia> P()
		{
			return this.bindings;
		}

		public DaO<DaB> h()
		{
			return this.expressions;
		}

		public DkO Y()
		{
			return this.kind;
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// Wraps one parsed statement with its source text, its kind and an error slot y. A.A stops
	/// parsing further statements once it collects a DiB whose C() reports an error.
	/// </summary>
	internal sealed class DiB : DOj
	{
		private static tau defaultContext;

		private string statementText;

		private Dap statement;

		public Exception y = null;

		private DBQ kind = DBQ.Unknown;

		public DiB(string statementText, Dap statement, DBQ kind)
		{
			this.statement = statement;
			this.statementText = statementText;
			this.kind = kind;
		}

		/// <summary>
		/// Derives the kind from the runtime type and tests the types in the listed order. The
		/// first match wins, so a subtype of an earlier listed type gets the earlier kind. A null
		/// statement or an unmatched type gives Other.
		/// </summary>
		public DiB(Dap statement)
		{
			this.statement = statement;
			this.statementText = null;
			if (statement is DBt)
			{
				this.kind = DBQ.Insert;
			}
			else if (statement is DiQ)
			{
				this.kind = DBQ.Select;
			}
			else if (statement is DkE)
			{
				this.kind = DBQ.Update;
			}
			else if (statement is DkB)
			{
				this.kind = DBQ.Delete;
			}
			else if (statement is DBj)
			{
				this.kind = DBQ.Upsert;
			}
			else if (statement is DBx)
			{
				this.kind = DBQ.Execute;
			}
			else if (statement is Dim)
			{
				this.kind = DBQ.Merge;
			}
			else if (statement is Dax)
			{
				this.kind = DBQ.CreateTable;
			}
			else if (statement is DaR)
			{
				this.kind = DBQ.DropTable;
			}
			else if (statement is DiW)
			{
				this.kind = DBQ.AlterTable;
			}
			else if (statement is DkQ)
			{
				this.kind = DBQ.CacheQuery;
			}
			else if (statement is Dkk)
			{
				this.kind = DBQ.Replicate;
			}
			else if (statement is DiE)
			{
				this.kind = DBQ.SelectInto;
			}
			else if (statement is Dil)
			{
				this.kind = DBQ.InsertSelect;
			}
			else if (statement is Diz)
			{
				this.kind = DBQ.Truncate;
			}
			else if (statement is Dkx)
			{
				this.kind = DBQ.Commit;
			}
			else if (statement is Daj)
			{
				this.kind = DBQ.BeginTransaction;
			}
			else if (statement is Dkh)
			{
				this.kind = DBQ.CreateView;
			}
			else if (statement is Dku)
			{
				this.kind = DBQ.DropView;
			}
			else if (statement is DaQ)
			{
				this.kind = DBQ.CreateIndex;
			}
			else if (statement is DBG)
			{
				this.kind = DBQ.DropIndex;
			}
			else if (statement is Dah)
			{
				this.kind = DBQ.SetOption;
			}
			else if (statement is DBR)
			{
				this.kind = DBQ.Show;
			}
			else if (statement is Dkp)
			{
				this.kind = DBQ.Use;
			}
			else
			{
				this.kind = DBQ.Other;
			}
		}

		public static tau J()
		{
			return DiB.defaultContext;
		}

		public Dap R()
		{
			return this.statement;
		}

		public string i()
		{
			return this.statementText;
		}

		public DBQ v()
		{
			return this.kind;
		}

		/// <summary>
		/// True for the three transaction control kinds. The type-based constructor never assigns
		/// Rollback, so that kind comes only through the three-argument constructor.
		/// </summary>
		public bool M()
		{
			return DBQ.BeginTransaction == this.kind || DBQ.Commit == this.kind || DBQ.Rollback == this.kind;
		}

		public Exception C()
		{
			return this.y;
		}

		/// <summary>
		/// This and the following typed accessors use as-casts, returning null when the wrapped
		/// statement is of another type or is null.
		/// </summary>
		public DiQ L()
		{
			return this.statement as DiQ;
		}

		public DBt B()
		{
			return this.statement as DBt;
		}

		public Dkh q()
		{
			return this.statement as Dkh;
		}

		public Dkm P()
		{
			return this.statement as Dkm;
		}

		public DaQ N()
		{
			return this.statement as DaQ;
		}

		public Dku W()
		{
			return this.statement as Dku;
		}

		public DkE F()
		{
			return this.statement as DkE;
		}

		public DkB o()
		{
			return this.statement as DkB;
		}

		public DBj Y()
		{
			return this.statement as DBj;
		}

		public DBx x()
		{
			return this.statement as DBx;
		}

		public Dim RJ()
		{
			return this.statement as Dim;
		}

		public Dax RR()
		{
			return this.statement as Dax;
		}

		public DiW Ri()
		{
			return this.statement as DiW;
		}

		public DkQ RK()
		{
			return this.statement as DkQ;
		}

		public Dkk Rd()
		{
			return this.statement as Dkk;
		}

		public Diz Rv()
		{
			return this.statement as Diz;
		}

		public Dkx RM()
		{
			return this.statement as Dkx;
		}

		public Daj RG()
		{
			return this.statement as Daj;
		}

		public DiE Rt()
		{
			return this.statement as DiE;
		}

		public DiD RC()
		{
			return this.statement as DiD;
		}

		public Dil RL()
		{
			return this.statement as Dil;
		}

		public DBG RB()
		{
			return this.statement as DBG;
		}

		public Dah Rs()
		{
			return this.statement as Dah;
		}

		public Dam Rq()
		{
			return this.statement as Dam;
		}

		public DaR RP()
		{
			return this.statement as DaR;
		}

		public DBR RN()
		{
			return this.statement as DBR;
		}

		/// <summary>
		/// Clones the statement through its own Ka but shares the text, the kind value and the
		/// error object with the original.
		/// </summary>
		public object Ka()
		{
			DiB copy = new DiB(this.statementText, (this.statement == null) ? null : ((Dap)this.statement.Ka()), this.kind);
			copy.y = this.y;
			return copy;
		}

		/// <summary>
		/// Runs normalization and decides which failures stop the caller. A tmi whose text contains
		/// "Fatal error on normalization" is rethrown. Any other tmi, and any other exception, is
		/// logged as a level 2 warning when a logger exists and is swallowed. Because S assigns the
		/// statement before throwing, the statement may already be replaced when a warning is
		/// logged.
		/// </summary>
		public static void i(DiB parsed, tOu connection, tQE context, DOB options)
		{
			try
			{
				parsed.S(options, context);
			}
			catch (tmi ex)
			{
				if (tEv.Ay("Fatal error on normalization", ex.A()))
				{
					throw;
				}
				tWC logger = connection.ed();
				if (logger != null)
				{
					logger.Vt(2, "", DGE.S("Warning: {0}", new object[]
					{
						tEv.tM(ex)
					}));
				}
			}
			catch (Exception ex2)
			{
				tWC logger2 = connection.ed();
				if (logger2 != null)
				{
					logger2.z(2, "[ |Q-Id]\t[EXEC|Normlz] ", DGE.S("Warning: {0}", new object[]
					{
						tEv.tM(ex2)
					}), "EXEC", "Normlz");
				}
			}
		}

		/// <summary>
		/// The statement is replaced with the normalizer's result first, and only then is any error
		/// recorded by the normalizer thrown. Callers therefore see the new tree even when an
		/// exception follows.
		/// </summary>
		public void S(DOB options, tQE context)
		{
			DGj normalizer = new DGj();
			this.statement = normalizer.A(options, this.statement, context);
			if (normalizer.Y() != null)
			{
				throw normalizer.Y();
			}
		}

		public static DiB P(string sql)
		{
			return DiB.g(sql, DiB.defaultContext);
		}

		/// <summary>
		/// Dya.v is tried first, and a non-null result is returned as it is. Otherwise a DBE reader
		/// is built over the text, using the context's x() when a context is given, and exactly one
		/// statement is parsed from it.
		/// </summary>
		public static DiB g(string sql, tau context)
		{
			DiB parsed = Dya.v(sql, context);
			DiB result;
			if (parsed != null)
			{
				result = parsed;
			}
			else
			{
				DBE reader = null;
				if (context != null)
				{
					reader = new DBE(sql, context.x());
				}
				else
				{
					reader = new DBE(sql);
				}
				parsed = Dya.B(reader, context);
				result = parsed;
			}
			return result;
		}

		public static DiB[] h(string sql)
		{
			return DiB.A(sql, DiB.defaultContext);
		}

		/// <summary>
		/// The same Dya.v shortcut yields a single-element result. Otherwise the reader is consumed
		/// token by token. A token whose S() is true is skipped with i() unless the reader is at
		/// its end. A null parse result is skipped. Parsing stops after the first statement whose
		/// C() is non-null, keeping that statement in the result.
		/// </summary>
		public static DiB[] A(string sql, tau context)
		{
			Dji<DiB> statements = new Dji<DiB>();
			DiB parsed = Dya.v(sql, context);
			if (parsed != null)
			{
				statements.Add(parsed);
			}
			else
			{
				DBE reader = null;
				if (context != null)
				{
					reader = new DBE(sql, context.x());
				}
				else
				{
					reader = new DBE(sql);
				}
				while (!reader.Y())
				{
					DBf token = reader.N();
					if (token.S())
					{
						if (reader.Y())
						{
							break;
						}
						reader.i();
					}
					else
					{
						parsed = Dya.B(reader, context);
						if (parsed == null)
						{
							continue;
						}
						statements.Add(parsed);
						if (parsed.C() != null)
						{
							break;
						}
					}
				}
				// An empty result, for example text that yields only tokens whose S() is true,
				// raises the reader's error rather than returning an empty array.
				if (statements.KO() == 0)
				{
					throw reader.R(DGE.S("Empty statement.", new object[0]));
				}
			}
			return (DiB[])statements.J(typeof(DiB));
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// Statement kind that keeps the remaining input as raw text instead of parsing it.
	/// </summary>
	internal class Div : Dap
	{
		private string text;

		public Div(tau context) : base(context)
		{
		}

		/// <summary>
		/// Takes the input from the reader position k() to the end, trims it, then advances the
		/// reader until Y() so no further statement is parsed from the same text.
		/// </summary>
		public Div(DBE reader, tau context) : base(context)
		{
			string inputString = reader.o().Substring(reader.k());
			this.text = inputString.Trim();
			while (!reader.Y())
			{
				reader.i();
			}
		}

		/// <summary>
		/// Intentionally empty, so visitors walking the tree never descend into the raw text.
		/// </summary>
		public override void cd(DOa visitor)
		{
		}

		/// <summary>
		/// Builds an instance with a null context and copies the base fields and the text through
		/// cr.
		/// </summary>
		public override object Ka()
		{
			Div result = new Div((tau)null);
			result.cr(this);
			return result;
		}

		protected override void cr(Dap source)
		{
			base.cr(source);
			Div div = (Div)source;
			this.text = div.text;
		}

		public string J()
		{
			return this.text;
		}

		public void P(string value)
		{
			this.text = value;
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// Immutable holder of a DOG source, two columns, an argument array and a name; the array is
	/// stored by reference.
	/// </summary>
	internal class Diy
	{
		private readonly DOG source;

		private readonly Dav firstColumn;

		private readonly Dav secondColumn;

		private readonly DaB[] arguments;

		private readonly string name;

		public Diy(DOG source, Dav firstColumn, Dav secondColumn, DaB[] arguments, string name)
		{
			this.source = source;
			this.firstColumn = firstColumn;
			this.secondColumn = secondColumn;
			this.arguments = arguments;
			this.name = name;
		}

		public string Y()
		{
			return this.name;
		}

		public DOG N()
		{
			return this.source;
		}

		public Dav i()
		{
			return this.firstColumn;
		}

		public Dav L()
		{
			return this.secondColumn;
		}

		public DaB[] k()
		{
			return this.arguments;
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// Visitor that rejects qualified columns whose qualifier matches no table in the list it was
	/// given.
	/// </summary>
	internal sealed class Din : DOa
	{
		private readonly DaO<DBp> tables;

		public Din(DaO<DBp> tables)
		{
			this.tables = tables;
		}

		/// <summary>
		/// Collects the tables reachable from the first table, then walks the join chain while Ma()
		/// is true. For each join it collects the joined side and checks the join condition with
		/// DiG against the tables gathered so far plus the joined ones. The joined tables are
		/// appended only afterwards, so a later join condition can reference earlier tables but not
		/// later ones. Each table is also passed through DiG.W.
		/// </summary>
		public void cX(DBp table)
		{
			DaO<DBp> collected = new DaO<DBp>();
			DBz collector = new DBz(collected, new DBi());
			DiG.W(table);
			try
			{
				table.cd(collector);
			}
			catch (Exception ex)
			{
				throw new tmi("SqlQueryChecker", tEv.tM(ex));
			}
			while (table.Ma())
			{
				DkG join = table.k();
				DaO<DBp> joined = new DaO<DBp>();
				DBz joinCollector = new DBz(joined, new DBi());
				try
				{
					join.R().cd(joinCollector);
				}
				catch (Exception ex2)
				{
					throw new tmi("SqlQueryChecker", tEv.tM(ex2));
				}
				if (join.W() != null)
				{
					DiG checker = new DiG(collected, joined);
					try
					{
						join.W().cd(checker);
					}
					catch (Exception ex3)
					{
						throw new tmi("SqlQueryChecker", tEv.tM(ex3));
					}
				}
				table = join.R();
				DiG.W(table);
				collected.P((ICollection<DBp>)joined);
			}
		}

		public void cX(Dap statement)
		{
		}

		/// <summary>
		/// Only a qualified column is checked; an unqualified column always passes.
		/// </summary>
		public void cX(Dav column)
		{
			if (null != column.yX())
			{
				if (!Din.M(column.yX().i(), this.tables))
				{
					string tag = "SqlQueryChecker";
					string message = "No table found with the alias '{0}'.";
					object[] array = new object[]
					{
						column.yX().i()
					};
					throw DGE.B(tag, message, array);
				}
			}
		}

		/// <summary>
		/// Only Dkt conditions are inspected, and only the sides that are plain columns. Other
		/// condition types pass unchecked.
		/// </summary>
		public void cX(DaW condition)
		{
			if (condition is Dkt)
			{
				Dkt comparison = (Dkt)condition;
				if (comparison.S() is Dav)
				{
					this.cX((Dav)comparison.S());
				}
				if (comparison.W() is Dav)
				{
					this.cX((Dav)comparison.W());
				}
			}
		}

		/// <summary>
		/// An alias matches a table when tEv.Ap compares equal to either its i() or its J(). The
		/// search stops at the first match, and the enumerator is disposed in finally even when a
		/// comparison throws.
		/// </summary>
		public static bool M(string alias, DaO<DBp> tables)
		{
			bool result = false;
			Dak<DBp> enumerator = tables.S();
			try
			{
				while (enumerator.MoveNext())
				{
					DBp current = enumerator.Current;
					if (tEv.Ap(alias, current.i()))
					{
						result = true;
						break;
					}
					if (tEv.Ap(alias, current.J()))
					{
						result = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// Visitor for a single join condition: both qualifiers must be found among either the outer or
	/// the inner tables.
	/// </summary>
	internal sealed class DiG : DOa
	{
		private readonly DaO<DBp> outerTables;

		private readonly DaO<DBp> innerTables;

		public DiG(DaO<DBp> outerTables, DaO<DBp> innerTables)
		{
			this.outerTables = outerTables;
			this.innerTables = innerTables;
		}

		public void cX(DBp table)
		{
		}

		public void cX(Dap statement)
		{
		}

		public void cX(Dav column)
		{
		}

		public void cX(DaW condition)
		{
			// The check applies only when both sides are columns. A comparison with a literal on
			// either side returns before any alias is tested.
			if (condition is Dkt)
			{
				Dkt comparison = (Dkt)condition;
				if (!(comparison.S() is Dav))
				{
					return;
				}
				if (!(comparison.W() is Dav))
				{
					return;
				}
				Dav leftColumn = (Dav)comparison.S();
				Dav rightColumn = (Dav)comparison.W();
				if (leftColumn.yX() != null && !Din.M(leftColumn.yX().i(), this.outerTables) && !Din.M(leftColumn.yX().i(), this.innerTables))
				{
					string tag = "SqlQueryChecker";
					string message = "No table found with the alias '{0}'.";
					object[] array = new object[]
					{
						leftColumn.yX().i()
					};
					throw DGE.B(tag, message, array);
				}
				if (rightColumn.yX() != null && !Din.M(rightColumn.yX().i(), this.outerTables) && !Din.M(rightColumn.yX().i(), this.innerTables))
				{
					string tag = "SqlQueryChecker";
					string message = "No table found with the alias '{0}'.";
					object[] array = new object[]
					{
						rightColumn.yX().i()
					};
					throw DGE.B(tag, message, array);
				}
			}
		}

		/// <summary>
		/// A table for which MJ() is true has its query checked. A table for which Mi() is true is
		/// wrapped in a synthetic select of one DBn column over its inner table, so the same query
		/// check applies. Failures are rewrapped as tmi tagged "SqlTableRelationChecker". Any other
		/// table is not checked.
		/// </summary>
		public static void W(DBp table)
		{
			if (table.MJ())
			{
				DiQ query = table.T();
				try
				{
					DiG.F(query);
				}
				catch (Exception ex)
				{
					throw new tmi("SqlTableRelationChecker", tEv.tM(ex));
				}
			}
			else if (table.Mi())
			{
				DBp innerTable = table.h();
				try
				{
					DaO<Dav> columns = new DaO<Dav>();
					columns.Add(new DBn());
					DBl select = new DBl(columns, null, null, new DaO<Dia>(), new DaO<DaB>(), false, innerTable, new DaO<DBv>(), false, null, null, false, null);
					DiG.F(select);
				}
				catch (Exception ex2)
				{
					throw new tmi("SqlTableRelationChecker", tEv.tM(ex2));
				}
			}
		}

		/// <summary>
		/// Two passes over the query: the first fills the table list using a DBz collector with a
		/// DBk, and the second validates columns against that list. The order is required because
		/// Din reads the list the first pass fills.
		/// </summary>
		private static void F(DiQ query)
		{
			DaO<DBp> tables = new DaO<DBp>();
			DBz collector = new DBz(tables, new DBk());
			query.cd(collector);
			query.cd(new Din(tables));
		}
	}
}
namespace cao220y
{
	/// <summary>
	/// Abstract query base that holds three expression slots, a DBu, a Dix and a flag. Subclasses
	/// supply the binding list through yc and cc.
	/// </summary>
	internal abstract class DiQ : Dap
	{
		protected DaB ecq;

		protected DaB O;

		protected DaB ecr;

		protected DBu ect;

		protected DaB U;

		protected Dix ecu;

		public abstract void cc(DaO<Dia> bindings);

		public abstract DaO<Dia> yc();

		protected bool ecs = false;

		protected DiQ(tau context) : base(context)
		{
		}

		public virtual bool yK()
		{
			return false;
		}

		public virtual void cK(bool value)
		{
		}

		public virtual DaO<DkG> yy()
		{
			return new DaO<DkG>();
		}

		public virtual DaO<DaB> yn()
		{
			return new DaO<DaB>();
		}

		public virtual bool yO()
		{
			return false;
		}

		public void F(bool value)
		{
			this.ecs = value;
		}

		public bool W()
		{
			return this.ecs;
		}

		public void D(DaB value)
		{
			this.O = value;
		}

		public DaB v()
		{
			return this.O;
		}

		public void S(DaB value)
		{
			this.ecq = value;
		}

		public DaB F()
		{
			return this.ecq;
		}

		public void C(DaB value)
		{
			this.U = value;
		}

		public DaB T()
		{
			return this.U;
		}

		/// <summary>
		/// Evaluates O and reads it as an int with -1 as the fallback. The result is also -1 when O
		/// is null or when evaluation throws, since the exception is swallowed.
		/// </summary>
		public int x()
		{
			int result = -1;
			try
			{
				if (this.O != null)
				{
					result = this.O.yd().i(result);
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Same rule as x but applied to ecq: null or a failing evaluation gives -1.
		/// </summary>
		public int P()
		{
			int result = -1;
			try
			{
				if (this.ecq != null)
				{
					result = this.ecq.yd().i(result);
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		public DBu S()
		{
			return this.ect;
		}

		public void J(DBu value)
		{
			this.ect = value;
		}

		public bool Wy()
		{
			bool result = Dya.v(this.Kz());
			return result;
		}

		public void q(Dix value)
		{
			this.ecu = value;
		}

		public Dix WW()
		{
			return this.ecu;
		}

		/// <summary>
		/// ecq, O and ecr are cloned through Ka, so edits to the copy do not reach the source. ect,
		/// U and ecu are copied by reference and stay shared between the two queries.
		/// </summary>
		protected override void cr(Dap source)
		{
			base.cr(source);
			DiQ diQ = (DiQ)source;
			this.ecq = ((diQ.ecq == null) ? null : ((DaB)diQ.ecq.Ka()));
			this.O = ((diQ.O == null) ? null : ((DaB)diQ.O.Ka()));
			this.ecr = ((diQ.ecr == null) ? null : ((DaB)diQ.ecr.Ka()));
			this.ecs = diQ.ecs;
			this.ect = diQ.ect;
			this.U = diQ.U;
			this.ecu = diQ.ecu;
		}
	}
}
