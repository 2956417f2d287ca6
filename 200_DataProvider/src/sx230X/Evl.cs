/*
 * Visitor that checks the column references of an ERF statement against the row sources that
 * statement names. For each statement it clears the sources list and passes every source token to
 * two Epo visitors that share this list: one uses the subquery resolver, the other the table
 * resolver. It then walks the select columns, the lc criteria, the group items, the i criteria and
 * the order items. Each reference is looked up in the sources, filtered by alias when it is
 * qualified, and for unqualified ORDER BY items also in the select list. A reference that matches
 * nothing throws "Unknown column". The other SA overloads do nothing.
 */
using System;

namespace sx230X
{
	internal sealed class Evl : EIx
	{
		private readonly Epo subquerySources;
		private readonly Epo tableSources;
		/// <summary>
		/// Shared with both Epo visitors built in the constructor, so whatever they gather lands in
		/// this list.
		/// </summary>
		private readonly EIZ<ERR> sources = new EIZ<ERR>();
		public Evl()
		{
			this.subquerySources = new Epo(this.sources, new Evl.SubquerySourceResolver());
			this.tableSources = new Epo(this.sources, new Evl.TableSourceResolver());
		}
		public void SA(ERR token)
		{
		}
		public void SA(EII node)
		{
			if(!(node is ERF))
			{
				return ;
			}
			ERF statement = (ERF)node;
			EIZ<ERR> list = statement.X();
			// Clearing here keeps sources gathered for an earlier statement from satisfying
			// references in this one.
			this.sources.Clear();
			EvE<ERR> tokens = list.t();
			try
			{
				while(tokens.MoveNext())
				{
					ERR token = tokens.Current;
					try
					{
						token.BZ(this.subquerySources);
						token.BZ(this.tableSources);
					}
					catch(System.Exception e)
					{
						// Any failure while resolving a source is wrapped in an lU error tagged
						// SqlColumnSourceChecker, which ends the whole check.
						throw new lU("SqlColumnSourceChecker", Ba.ji(e));
					}
				}
			}
			finally
			{
				if(tokens != null)
				{
					((IDisposable)tokens).Dispose();
				}
			}
			EvE<EvW> columns = statement.lK().t();
			try
			{
				while(columns.MoveNext())
				{
					EvW column = columns.Current;
					CheckColumn(column, EJv.Select, statement.lK());
				}
			}
			finally
			{
				if(columns != null)
				{
					((IDisposable)columns).Dispose();
				}
			}
			if(statement.lc() != null)
			{
				CheckExpression(statement.lc(), EJv.Criteria, statement.lK());
			}
			if(statement.TI() != null)
			{
				EvE<EvT> groupItems = statement.TI().t();
				try
				{
					while(groupItems.MoveNext())
					{
						EvT expression = groupItems.Current;
						if(expression is EvW)
						{
							CheckColumn((EvW)expression, EJv.GroupBy, statement.lK());
						}
					}
				}
				finally
				{
					if(groupItems != null)
					{
						((IDisposable)groupItems).Dispose();
					}
				}
			}
			if(statement.i() != null)
			{
				CheckExpression(statement.i(), EJv.Criteria, statement.lK());
			}
			if(statement.TS() != null)
			{
				EvE<ERT> orderItems = statement.TS().t();
				try
				{
					while(orderItems.MoveNext())
					{
						ERT item = orderItems.Current;
						if(item.X() is EvW)
						{
							CheckColumn((EvW)item.X(), EJv.OrderBy, statement.lK());
						}
					}
				}
				finally
				{
					if(orderItems != null)
					{
						((IDisposable)orderItems).Dispose();
					}
				}
			}
		}
		/// <summary>
		/// EgE columns are checked through each of their arguments, EpB columns are accepted
		/// without a check, and EgT references are looked up. Every other EvW kind is ignored.
		/// </summary>
		private void CheckColumn(EvW column, EJv clause, EIZ<EvW> list)
		{
			if(column is EgE)
			{
				EvE<EvT> arguments = ((EgE)column).Y().t();
				try
				{
					while(arguments.MoveNext())
					{
						EvT argument = arguments.Current;
						CheckExpression(argument, clause, list);
					}
				}
				finally
				{
					if(arguments != null)
					{
						((IDisposable)arguments).Dispose();
					}
				}
			}
			else if(column is EpB)
			{
			}
			else if(column is EgT)
			{
				this.CheckColumnReference((EgT)column, clause, list);
			}
		}
		/// <summary>
		/// Recurses through Evh operands, both parts of an Evo and both sides of an ERE comparison
		/// until it reaches columns. Other Eva kinds, such as EvN, are not inspected.
		/// </summary>
		private void CheckExpression(EvT expression, EJv clause, EIZ<EvW> list)
		{
			if(expression is EvW)
			{
				CheckColumn((EvW)expression, clause, list);
			}
			else if(expression is Eva)
			{
				if(expression is Evh)
				{
					CheckExpression(((Evh)expression).d(), clause, list);
					CheckExpression(((Evh)expression).P(), clause, list);
				}
				else if(expression is Evo)
				{
					CheckExpression(((Evo)expression).n(), clause, list);
					CheckExpression(((Evo)expression).m(), clause, list);
				}
			}
			else if(expression is ERE)
			{
				ERE lhsRhsCompareExpression = (ERE)expression;
				CheckExpression(lhsRhsCompareExpression.k(), clause, list);
				CheckExpression(lhsRhsCompareExpression.n(), clause, list);
			}
		}
		private void CheckColumnReference(EgT column, EJv clause, EIZ<EvW> selectColumns)
		{
			EIZ<ERR> list = new EIZ<ERR>();
			// If any source reports Ac(), the check stops and the column is accepted.
			EvE<ERR> iterator = this.sources.t();
			try
			{
				while(iterator.MoveNext())
				{
					ERR source = iterator.Current;
					if(source.Ac())
					{
						return ;
					}
				}
			}
			finally
			{
				if(iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}
			// A qualified column looks only at sources whose E() matches its qualifier through
			// Ba.nB. An unqualified column looks at every source.
			if(column.Tq() != null)
			{
				Epd.g<ERR>(this.sources, list, new Evl.AliasMatcher<ERR>(column.Tq().E()));
			}
			else
			{
				list = this.sources;
			}
			EIZ<EvW> matches = new EIZ<EvW>();
			iterator = list.t();
			try
			{
				while(iterator.MoveNext())
				{
					ERR source = iterator.Current;
					// A source with As() set stops the search and accepts the column. Sources
					// without Am() cannot supply columns and are skipped.
					if(source.As())
					{
						return ;
					}
					if(!source.Am())
					{
						continue;
					}
					// Compares the reference's id r() with each candidate's name m(). Matches
					// gather in one list, so the first source holding a column of that name, or
					// any EpB column, accepts the reference.
					Epd.g<EvW>(source.Q().lK(), matches, new Evl.ColumnNameMatcher<EvW>(column.r()));
					if(matches.a() > 0)
					{
						return ;
					}
				}
			}
			finally
			{
				if(iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}
			// An unqualified ORDER BY name may also match a column of the statement's own select
			// list, as in ORDER BY total where total names a select item.
			if(clause == EJv.OrderBy && column.Tq() == null)
			{
				Epd.g<EvW>(selectColumns, matches, new Evl.ColumnNameMatcher<EvW>(column.r()));
				if(matches.a() > 0)
				{
					return ;
				}
			}
			// Reached only when no source and no select column matched. The message uses the
			// column's name m().
			throw EKU.a(null, "Unknown column '{0}'.", new object[] { column.m() });
		}
		public void SA(EvW column)
		{
		}
		public void SA(Eva condition)
		{
		}
		public void SA(EvB definition)
		{
		}
		private sealed class SubquerySourceResolver : pZ
		{
			/// <summary>
			/// Follows o() through Ar() tokens and returns a new ERR made from the Q() of the first
			/// Am() token it meets, keeping the original token's E(). When no such token is found,
			/// it uses the token's own Q().
			/// </summary>
			public ERR eI(ERR token, EpF kind)
			{
				if(token.Ar())
				{
					ERR relatedToken = token.o();
					while(true)
					{
						if(relatedToken == null)
						{
							break;
						}
						if(relatedToken.Am())
						{
							return new ERR(relatedToken.Q(), token.E());
						}
						if(relatedToken.Ar())
						{
							relatedToken = relatedToken.o();
						}
						else
						{
							break;
						}
					}
				}
				return new ERR(token.Q(), token.E());
			}
			/// <summary>
			/// Accepts every Hm kind. An Ho kind is accepted only when following o() through Ar()
			/// tokens that are not AE() reaches an Am() token.
			/// </summary>
			public bool eD(ERR token, EpF kind)
			{
				if(EpF.Hm == kind)
				{
					return true;
				}
				if(EpF.Ho == kind)
				{
					ERR node = token.o();
					while(null != node)
					{
						if(node.Am())
						{
							return true;
						}
						if(node.Ar() && !node.AE())
						{
							node = node.o();
						}
						else
						{
							break;
						}
					}
					return false;
				}
				return false;
			}
			public bool eJ(ERR token, EpF kind)
			{
				if(EpF.Ho == kind)
				{
					return true;
				}
				return false;
			}
		}
		private sealed class TableSourceResolver : pZ
		{
			/// <summary>
			/// Keeps only the token's s() and E(), passing null for the first two constructor
			/// arguments.
			/// </summary>
			public ERR eI(ERR token, EpF kind)
			{
				return new ERR((string)null, (string)null, token.s(), token.E());
			}
			public bool eD(ERR token, EpF kind)
			{
				return EpF.Hn == kind || EpF.Hr == kind || EpF.Hq == kind;
			}
			public bool eJ(ERR token, EpF kind)
			{
				if(EpF.Ho == kind)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Returns 0 for a match and -1 otherwise. Null items never match.
		/// </summary>
		private sealed class AliasMatcher<T> : ETN<T> where T : EJK
		{
			private readonly string alias;
			public AliasMatcher(string alias)
			{
				this.alias = alias;
			}
			public int OR(T item)
			{
				if(null == item)
				{
					return -1;
				}
				if(Ba.nB(this.alias, ((ERR)((EJK)item)).E()))
				{
					return 0;
				}
				return -1;
			}
		}
		private sealed class ColumnNameMatcher<T> : ETN<T> where T : EvW
		{
			private readonly string columnName;
			public ColumnNameMatcher(string columnName)
			{
				this.columnName = columnName;
			}
			public int OR(T item)
			{
				if(null == item)
				{
					return -1;
				}
				if(Ba.nB(this.columnName, item.m()))
				{
					return 0;
				}
				// An EpB item matches any name.
				if(item is EpB)
				{
					return 0;
				}
				return -1;
			}
		}
	}
}
