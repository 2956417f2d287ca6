/*
 * Visitor that checks column references in a statement against that statement's sources. vu(EnZ)
 * takes the source list of an ERm, clears the shared sources collection and runs each source
 * through two Eql collectors built over that collection, one with SourceRule and one with
 * AliasRule. Later visits to column expressions (Eow) search those sources, narrowing by table
 * when the column has a qualifier, and throw "Unknown column" when no source gives a match. EoX
 * lists and ERX binaries are walked recursively through x.
 */
using System;

namespace eg220n
{
	internal sealed class EIo : Enw
	{

		private readonly Eql sourceCollector;
		private readonly Eql aliasCollector;
		private readonly EIT<ERZ> sources = new EIT<ERZ>();

		public EIo() : base()
		{
			// Both collectors are given the same sources list, which vu(EnZ) clears before each
			// statement so entries from an earlier statement cannot satisfy a check.
			this.sourceCollector = new Eql(sources, new SourceRule());
			this.aliasCollector = new Eql(sources, new AliasRule());
		}

		public void vu(ERZ source)
		{
		}

		public void vu(EnZ statement)
		{
			EIT<ERZ> statementSources;
			ERZ source;
			if (statement is ERm)
			{
				statementSources = ((ERm)statement).p();
				sources.Clear();
				EIS<ERZ> enumerator = statementSources.Q();
				try
				{
					while (enumerator.MoveNext())
					{
						source = enumerator.Current;
						try
						{
							source.vn(sourceCollector);
							source.vn(aliasCollector);
						}
						catch (System.Exception ex)
						{
							// Any failure while collecting is rethrown as cXD tagged
							// SqlColumnSourceChecker.
							throw new cXD("SqlColumnSourceChecker", cwn.aF(ex));
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
		}

		public void t(EoX expression)
		{
			EID item;
			EIS<EID> enumerator = expression.Y().Q();
			try
			{
				while (enumerator.MoveNext())
				{
					item = enumerator.Current;
					x(item);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}

		public void x(EID expression)
		{
			ERX binary;
			if (expression is EIJ)
			{
				vu((EIJ)expression);
			}
			else if (expression is EIq)
			{
				vu((EIq)expression);
			}
			else if (expression is ERX)
			{
				binary = (ERX)expression;
				x(binary.x());
				x(binary.U());
			}
		}

		public void vu(EIJ expression)
		{
			Eow column;
			EIT<ERZ> candidates;
			ERZ source;
			EIT<EIJ> matches;
			// An EoX is walked item by item; EqI references are accepted without any check.
			if (expression is EoX)
			{
				t((EoX)expression);
			}
			else if (expression is EqI)
			{
			}
			else if (expression is Eow)
			{
				column = (Eow)expression;
				candidates = new EIT<ERZ>();
				EIS<ERZ> enumerator = sources.Q();
				try
				{
					while (enumerator.MoveNext())
					{
						source = enumerator.Current;
						// If any source reports Vx, the check ends without error for this column.
						if (source.Vx())
						{
							return;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}

				// A qualified column narrows the candidates with TableFilter on its qualifier's
				// i() value; an unqualified column searches every source.
				if (column.PC() != null)
				{
					EqT.c<ERZ>(sources, candidates, new TableFilter<ERZ>(column.PC().i()));
				}
				else
				{
					candidates = sources;
				}
				matches = new EIT<EIJ>();
				enumerator = candidates.Q();
				try
				{
					while (enumerator.MoveNext())
					{
						source = enumerator.Current;
						// A candidate reporting VV ends the check without error; only candidates
						// where a() holds have their t().Xz() columns matched by name, and the
						// loop stops at the first candidate that yields a match.
						if (source.VV())
						{
							return;
						}
						if (source.a())
						{
							EqT.c<EIJ>(source.t().Xz(), matches, new ColumnFilter<EIJ>(column.K()));
							if (matches.M() > 0)
							{
								break;
							}
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}

				// With no match among the candidates, the error reports the column's label from V
				// rather than its name.
				if (0 == matches.M())
				{
					string message = "Unknown column \'{0}\'.";
					object[] args = new object[1];
					args[0] = column.V();
					throw EVb.j(null, message, args);
				}
			}
		}

		public void vu(EIq expression)
		{
		}

		private sealed class SourceRule : clI
		{

			public SourceRule() : base()
			{
			}

			public ERZ qX(ERZ source, Eqm clause)
			{
				ERZ parent;
				// For a Z source, climbs j() parents while they are Z and uses the first parent
				// with a() for t(), keeping this source's i(); otherwise it uses the source's own
				// t().
				if (source.Z())
				{
					parent = source.j();
					while (null != parent)
					{
						if (parent.a())
						{
							return new ERZ(parent.t(), source.i());
						}
						if (parent.Z())
						{
							parent = parent.j();
						}
						else
						{
							break;
						}
					}
				}
				ERZ result = new ERZ(source.t(), source.i());
				return result;
			}

			public bool qP(ERZ source, Eqm clause)
			{
				ERZ parent;
				bool result;
				// WHERE is always accepted; SELECT is accepted only if the climb through Z parents
				// that are not VG reaches one with a(); every other clause is rejected.
				if (Eqm.Where == clause)
				{
					result = true;
				}
				else if (Eqm.Select == clause)
				{
					parent = source.j();
					while (null != parent)
					{
						if (parent.a())
						{
							return true;
						}
						if (parent.Z() && !parent.VG())
						{
							parent = parent.j();
						}
						else
						{
							break;
						}
					}
					result = false;
				}
				else
				{
					result = false;
				}

				return result;
			}

			public bool qh(ERZ source, Eqm clause)
			{
				bool result;
				if (Eqm.Select == clause)
				{
					result = true;
				}
				else
				{
					result = false;
				}

				return result;
			}
		}

		private sealed class AliasRule : clI
		{

			public AliasRule() : base()
			{
			}

			public ERZ qX(ERZ source, Eqm clause)
			{
				ERZ result = new ERZ((string)null, (string)null, source.x(), source.i());
				return result;
			}

			public bool qP(ERZ source, Eqm clause)
			{
				// Alias entries apply only in ORDER BY, HAVING and GROUP BY.
				bool result = Eqm.OrderBy == clause || Eqm.Having == clause || Eqm.GroupBy == clause;
				return result;
			}

			public bool qh(ERZ source, Eqm clause)
			{
				bool result;
				if (clause == Eqm.Select)
				{
					result = true;
				}
				else
				{
					result = false;
				}

				return result;
			}
		}

		private sealed class TableFilter<T> : EEa<T> where T : EnX
		{

			private readonly string tableName;

			public TableFilter(string tableName) : base()
			{
				this.tableName = tableName;
			}

			public int Ao(T item)
			{
				// Ao returns 0 for a match and -1 for a null or non-matching item.
				int result;
				if (null == (object)item)
				{
					result = -1;
				}
				else if (cwn.@is(this.tableName, ((ERZ)(object)item).i()))
				{
					result = 0;
				}
				else
				{
					result = -1;
				}

				return result;
			}
		}

		private sealed class ColumnFilter<T> : EEa<T> where T : EIJ
		{

			private readonly string columnName;

			public ColumnFilter(string columnName) : base()
			{
				this.columnName = columnName;
			}

			public int Ao(T item)
			{
				int result;
				if (null == (object)item)
				{
					result = -1;
				}
				else if (cwn.@is(this.columnName, item.V()))
				{
					result = 0;
				}
				else if (item is EqI)
				{
					// Any EqI item matches regardless of its name.
					result = 0;
				}
				else
				{
					result = -1;
				}

				return result;
			}
		}
	}
}
