/*
 * Rewrites and checks parsed statements in several passes. Four PQZ steps (PFu, PFe, PFO, PFs)
 * each pair a PHD kind with a test Tg for whether the step applies and an action TO; three of them
 * hand the statement to a PRP chain, and PFe runs a validator. PFM qualifies bare column
 * references with their owning table, and PFT cuts long default aliases to 128 characters. PFL and
 * PFc rewrite GROUP BY or ORDER BY items to point at select-list aliases, and PFH is a PHI visitor
 * that clears the select's L flag or its grouping list when key columns make them redundant. Each
 * PRP pass first sends a PQX over the statement's nested queries, then handles the outer select,
 * and takes a PcR's two branches one at a time.
 */
using System;
using System.Collections.Generic;

namespace dgp230B {

	internal sealed class PFu : PQZ {

		public PFu( FR context, IList<Exception> errors ) : base( PHD.RewriteStatement, context, errors ) {
		}

		protected internal override void TO( PHR statement ) {
			// The rewriter gets a null next link, so it is the only pass in this chain; its errors
			// go into this step's shared list q.
			PRj rewriter = new PRj( null, this.q );
			rewriter.L( statement, this.N );
		}

		protected internal override bool Tg( PHR statement ) {
			// The step applies when either PQZ.h or PQZ.k accepts the statement; the other three
			// steps here test only PQZ.h.
			bool applies = PQZ.h( statement ) || PQZ.k( statement );
			return applies;
		}
	}

	internal sealed class PFe : PQZ {

		public PFe( FR context, IList<Exception> errors ) : base( PHD.ValidateStatement, context, errors ) {
		}

		protected internal override void TO( PHR statement ) {
			// Validation failures are collected into q instead of thrown, so later steps still run
			// and the caller sees every error.
			try {
				PFR validator = new PFR();
				validator.wZ( new Pcu( statement ) );
			} catch ( Exception ex ) {
				this.q.Add( ex );
			}
		}

		protected internal override bool Tg( PHR statement ) {
			bool applies = PQZ.h( statement );
			return applies;
		}
	}

	internal sealed class PFO : PQZ {

		public PFO( FR context, IList<Exception> errors ) : base( PHD.TruncateAliases, context, errors ) {
		}

		protected internal override void TO( PHR statement ) {
			PFT rewriter = new PFT( null, this.q );
			rewriter.L( statement, this.N );
		}

		protected internal override bool Tg( PHR statement ) {
			bool applies = PQZ.h( statement );
			return applies;
		}
	}

	internal sealed class PFs : PQZ {

		public PFs( FR context, IList<Exception> errors ) : base( PHD.RewriteSelect, context, errors ) {
		}

		protected internal override void TO( PHR statement ) {
			PRc rewriter = new PRc( null, this.q );
			rewriter.L( statement, this.N );
		}

		protected internal override bool Tg( PHR statement ) {
			bool applies = PQZ.h( statement );
			return applies;
		}
	}

	internal sealed class PFM : PRP {

		public PFM( PRP next, IList<Exception> errors ) : base( next, errors ) {
		}

		/// <summary>
		/// Takes a table for which ck() holds and runs HC on its inner table i(), wrapped in a new
		/// Pcc whose column list is empty, so the select-list loop does nothing and only FROM, join
		/// and clause handling run. If HC leaves the wrapper's FROM as the same object, the
		/// original table is returned. Otherwise a new PcF is built around the rewritten inner
		/// table, carrying over D(), o() and h().
		/// </summary>
		private PcF RewriteNested( PcF table, FR context ) {
			if ( !table.ck() ) {
				return table;
			}
			Pcc wrapper = new Pcc( null );
			wrapper.TC( new PTk<PTG>() );
			wrapper.TT( table.i() );
			this.HC( wrapper, context );
			PcF rewritten = wrapper.AY();
			if ( object.ReferenceEquals( rewritten, table.i() ) ) {
				return table;
			}
			return new PcF( null, null, table.D(), table.o(), table.h(), rewritten, null, null, null, null );
		}

		/// <summary>
		/// Qualifies each bare column in the select list, join conditions and the clauses handled
		/// under PMQ.ck, PMQ.d, PMQ.g and PMQ.h, using one YY whose clause is switched before each
		/// part. Nested queries are visited first. If the statement has no tables, nothing changes.
		/// </summary>
		public override void HC( PHR statement, FR context ) {
			if ( !( statement is PcH ) ) {
				return;
			}
			if ( statement is PcR ) {
				PcR union = (PcR)statement;
				this.HC( union.X(), context );
				this.HC( union.b(), context );
				return;
			}
			PQX subqueryVisitor = new PQX( this, this.e, context );
			statement.TN( subqueryVisitor );
			// TableFinder is a static PQu shared by every call; FindOwner uses it the same way.
			PTk<PcF> tables = PNy.U( statement, (RI)PFM.TableFinder );
			if ( tables.m() == 0 ) {
				return;
			}
			Pcc select = (Pcc)statement;
			PTk<PTG> columns = select.Al();
			PTk<PTG> aliased = new PTk<PTG>();
			YY qualifier = new YY();
			qualifier.SetClause( PMQ.Hr );
			qualifier.SetContext( context );
			qualifier.SetTables( tables );
			// count is read once and then adjusted by hand, because expanding a star changes the
			// list's length inside the loop.
			int count = select.Al().m();
			int index = 0;
			while ( index < count ) {
				PTG column = columns.f( index );
				if ( column.sj() ) {
					aliased.Add( column );
				}
				// Columns with a non-null sw() are skipped. This test comes before the PNs test,
				// so a star with sw() set is not expanded.
				if ( column.sw() != null ) {
					index++;
				} else if ( column is PNs ) {
					// Splits one star into one star per table. With columns a, *, b and two
					// tables, stars for both tables are placed from index 1 on, the original star
					// ends up at index 3 and is removed, count goes from 3 to 4, and index jumps
					// to 3, where b is.
					for ( int tableIndex = 0; tableIndex < tables.m(); tableIndex++ ) {
						PcF starTable = new PcF( tables.f( tableIndex ).o() );
						columns.k( index + tableIndex, new PNs( starTable ) );
					}
					int added = tables.m();
					columns.RemoveAt( index + added );
					count--;
					index += added;
					count += added;
				} else {
					PTG rewritten = (PTG)PQj.c( column, null, qualifier );
					if ( !object.ReferenceEquals( column, rewritten ) ) {
						columns.c( index, rewritten );
					}
					index++;
				}
			}
			// The aliases are set only after the select list is done. HM does not look at them for
			// PMQ.Hr, but the clauses after this point need them.
			qualifier.SetAliases( aliased );
			select.TC( columns );
			PcF from = select.AY();
			if ( from.ck() ) {
				from = this.RewriteNested( from, context );
			}
			// Walks the join chain from the rewritten FROM. Each step moves on through the
			// possibly rewritten right table. A join is rebuilt and spliced in with PQj.W only
			// when its right side or its condition actually changed.
			PLM join = from.h();
			while ( join != null ) {
				PcF right = join.R();
				if ( right.ck() ) {
					right = this.RewriteNested( right, context );
				}
				PTM condition = (PTM)PQj.c( join.q(), null, qualifier );
				if ( !object.ReferenceEquals( condition, join.q() ) || !object.ReferenceEquals( right, join.R() ) ) {
					PLM replacement = new PLM( join.f(), right, condition, join.b(), join.W() );
					from = PQj.W( from, join, replacement );
				}
				join = right.h();
			}
			if ( !object.ReferenceEquals( from, select.AY() ) ) {
				select.TT( from );
			}
			if ( select.AQ() != null ) {
				qualifier.SetClause( PMQ.ck );
				select.TM( (PTM)PQj.c( select.AQ(), null, qualifier ) );
			}
			PTk<PTX> groupBy = select.sI();
			if ( groupBy != null && groupBy.m() > 0 ) {
				qualifier.SetClause( PMQ.d );
				for ( index = 0; index < groupBy.m(); index++ ) {
					PTX item = groupBy.f( index );
					PTX rewritten = PQj.c( item, null, qualifier );
					if ( !object.ReferenceEquals( item, rewritten ) ) {
						groupBy.c( index, rewritten );
					}
				}
				select.U( groupBy, select.sr() );
			}
			if ( select.f() != null ) {
				qualifier.SetClause( PMQ.g );
				select.U( (PTM)PQj.c( select.f(), null, qualifier ) );
			}
			PTk<PcX> orderBy = select.sA();
			if ( orderBy != null && orderBy.m() > 0 ) {
				qualifier.SetClause( PMQ.h );
				for ( index = 0; index < orderBy.m(); index++ ) {
					PcX item = orderBy.f( index );
					PTX expression = item.y();
					PTX rewritten = PQj.c( expression, null, qualifier );
					if ( !object.ReferenceEquals( expression, rewritten ) ) {
						orderBy.c( index, new PcX( rewritten, item.q(), item.o(), item.U() ) );
					}
				}
				select.Td( orderBy );
			}
			// YY keeps only the first ambiguous or unknown column. It is thrown only when
			// select.AV() holds; otherwise that column is left unqualified and the error is
			// dropped.
			if ( select.AV() && qualifier.GetError() != null ) {
				throw qualifier.GetError();
			}
		}

		private static readonly PQu TableFinder = new PQu( true );

		/// <summary>
		/// A PRD that tells PQj.c which expressions to replace (HM) and builds each replacement
		/// (Hj). It holds the tables, select aliases, current clause and first error for a single
		/// PFM.HC call.
		/// </summary>
		internal sealed class YY : PRD {

			private PTk<PcF> tables;

			private PTk<PTG> aliases;

			private FR context;

			private System.Exception error = null;

			public void SetClause( PMQ value ) {
				clause = value;
			}

			public void SetContext( FR value ) {
				this.context = value;
			}

			public void SetTables( PTk<PcF> value ) {
				tables = value;
			}

			public void SetAliases( PTk<PTG> value ) {
				aliases = value;
			}

			/// <summary>
			/// Accepts only bare PLX columns, that is with sw() null, and never a star that has a
			/// parent. Under PMQ.Hr and PMQ.ck every such column is qualified. In other clauses, a
			/// column is left alone when its name matches a select-list alias under Ga.uQ, so
			/// references to aliases stay as they are.
			/// </summary>
			public bool HM( PTX expression, PTX parent ) {
				if ( expression is PNs && parent != null ) {
					return false;
				}
				if ( !( expression is PLX ) ) {
					return false;
				}
				PLX column = (PLX)expression;
				if ( column.sw() != null ) {
					return false;
				}
				if ( clause == PMQ.Hr || clause == PMQ.ck ) {
					return true;
				}
				if ( aliases == null || aliases.m() == 0 ) {
					return true;
				}
				PTb<PTG> enumerator = aliases.o();
				try {
					while ( enumerator.MoveNext() ) {
						PTG alias = enumerator.get_Current();
						if ( Ga.uQ( alias.X(), column.U() ) ) {
							return false;
						}
					}
				} finally {
					if ( enumerator != null ) {
						( (IDisposable)enumerator ).Dispose();
					}
				}
				return true;
			}

			/// <summary>
			/// Looks for every table that owns the column. Exactly one owner yields a qualified
			/// copy. Zero or several owners record an error, but only if none is stored yet, so the
			/// first problem wins and later ones are lost.
			/// </summary>
			public PTX Hj( PTX expression, PTX parent ) {
				PLX column = (PLX)expression;
				PTk<PcF> owners = new PTk<PcF>();
				for ( int index = 0; tables != null && index < tables.m(); index++ ) {
					PcF owner = FindOwner( tables.f( index ), column, this.context );
					if ( owner != null ) {
						owners.Add( owner );
					}
				}
				if ( owners.m() > 1 ) {
					if ( error == null ) {
						error = PFa.q( "Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[ 1 ] {
							column.U()
						} );
					}
				} else if ( owners.m() == 0 ) {
					if ( error == null ) {
						error = PFa.q( "Column Ambiguous Exception", "Unknown column '{0}'.", new object[ 1 ] {
							column.U()
						} );
					}
				}
				// A column without exactly one owner is returned unqualified.
				if ( owners.m() != 1 ) {
					return expression;
				}
				return Qualify( column, owners.f( 0 ) );
			}

			/// <summary>
			/// For a table where E() holds, it is the owner when its subquery selects a star or a
			/// column whose X() matches. For a ck table, it searches the tables inside the wrapped
			/// inner table. For a cD table, it checks the metadata columns from context.uP. With a
			/// null context, cD tables never match, so such columns end up reported as unknown.
			/// </summary>
			private PcF FindOwner( PcF table, PLX column, FR context ) {
				if ( table.E() ) {
					PTb<PTG> columns = table.X().Al().o();
					try {
						while ( columns.MoveNext() ) {
							PTG candidate = columns.get_Current();
							if ( candidate is PNs ) {
								return table;
							}
							if ( Ga.uQ( candidate.X(), column.U() ) ) {
								return table;
							}
						}
					} finally {
						if ( columns != null ) {
							( (IDisposable)columns ).Dispose();
						}
					}
				} else if ( table.ck() ) {
					Pcc wrapper = new Pcc( null );
					wrapper.TC( new PTk<PTG>() );
					wrapper.TT( table.i() );
					PTk<PcF> innerTables = PNy.U( wrapper, (RI)PFM.TableFinder );
					PTb<PcF> enumerator = innerTables.o();
					try {
						while ( enumerator.MoveNext() ) {
							PcF innerTable = enumerator.get_Current();
							if ( null != FindOwner( innerTable, column, context ) ) {
								return table;
							}
						}
					} finally {
						if ( enumerator != null ) {
							( (IDisposable)enumerator ).Dispose();
						}
					}
				} else if ( table.cD() && context != null ) {
					jWj[] tableColumns = context.uP( table.k(), table.c(), table.D() );
					foreach ( jWj tableColumn in tableColumns ) {
						if ( Ga.uQ( tableColumn.a(), column.U() ) ) {
							return table;
						}
					}
				}
				return null;
			}

			/// <summary>
			/// The new reference points at a fresh PcF made from the owner's o(). When sj() holds,
			/// the column's X() is passed on as well.
			/// </summary>
			private PLX Qualify( PLX column, PcF table ) {
				if ( column.sj() ) {
					return new PLX( new PcF( table.o() ), column.U(), column.X() );
				} else {
					return new PLX( new PcF( table.o() ), column.U() );
				}
			}

			public System.Exception GetError() {
				System.Exception result = error;
				return result;
			}

			private PMQ clause = PMQ.Hr;
		}
	}

	internal sealed class PFH : PHI {
		private FR context;

		public PFH( FR context ) {
			this.context = context;
		}

		/// <summary>
		/// Visits a FROM table. A subquery gets its own visitor, and any exception from it is
		/// swallowed, so one bad nested query does not stop the outer one. It then descends into
		/// the inner table for ck and into the join's right side for co.
		/// </summary>
		public void TH( PcF table ) {
			if ( table.E() ) {
				PcH subquery = table.X();
				try {
					subquery.TN( new PFH( this.context ) );
				} catch ( Exception ) {
				}
			}
			if ( table.ck() ) {
				PcF inner = table.i();
				this.TH( inner );
			}
			if ( table.co() ) {
				PLM join = table.h();
				this.TH( join.R() );
			}
		}

		/// <summary>
		/// Works only on a Pcc that has the L flag set or grouping items, whose columns PZI.J
		/// rejects, and whose FROM is a single cD table with no join. If the metadata lookup fails
		/// or context is null, the key list is empty, and every simplification below needs at least
		/// one key.
		/// </summary>
		public void TH( PHR statement ) {
			if ( !( statement is Pcc ) ) {
				return;
			}
			Pcc select = (Pcc)statement;
			if ( !select.L() && select.sI().m() == 0 ) {
				return;
			}
			if ( PZI.J( select.Al() ) ) {
				return;
			}
			PcF from = statement.AY();
			if ( !from.cD() || from.co() ) {
				return;
			}
			jWj[] tableColumns = new jWj[ 0 ];
			if ( this.context != null ) {
				try {
					tableColumns = this.context.uP( from.k(), from.c(), from.D() );
				} catch ( Exception ) {
				}
			}
			Psk<jWj> keyColumns = new Psk<jWj>();
			foreach ( jWj tableColumn in tableColumns ) {
				if ( tableColumn.wR() ) {
					keyColumns.Add( tableColumn );
				}
			}
			PvL<PTG> keyFilter = new PFH.Yx<PTG>( keyColumns );
			PTk<PTG> matches = new PTk<PTG>();
			PNy.b<PTG>( statement.Al(), matches, keyFilter );
			// When the selected PLX columns cover every key column by distinct name, L is cleared.
			// The check that the key count is above zero stops a table with no keys from passing
			// as 0 == 0.
			if ( CountDistinctNames( matches ) == keyColumns.Ar() && keyColumns.Ar() > 0 ) {
				select.k( false );
			}
			// Counts grouping items in order until the first one that is not a PTG or whose X()
			// has no match in the select list. With GROUP BY a, b and select a, b the count is 2
			// of 2 and L is cleared; with GROUP BY a, f(x) it stops at 1 of 2.
			if ( select.L() && select.sI().m() > 0 ) {
				int selectedCount = 0;
				PTb<PTX> groupItems = select.sI().o();
				try {
					while ( groupItems.MoveNext() ) {
						PTX groupItem = groupItems.get_Current();
						// A grouping item that is not a column keeps DISTINCT.
						if ( !( groupItem is PTG ) ) {
							break;
						}
						bool found = false;
						PTG groupColumn = (PTG)groupItem;
						PTb<PTG> selectColumns = select.Al().o();
						try {
							while ( selectColumns.MoveNext() ) {
								PTG selectColumn = selectColumns.get_Current();
								if ( Ga.uQ( groupColumn.X(), selectColumn.X() ) ) {
									found = true;
									break;
								}
							}
						} finally {
							if ( selectColumns != null ) {
								( (IDisposable)selectColumns ).Dispose();
							}
						}
						if ( found ) {
							selectedCount++;
						} else {
							break;
						}
					}
				} finally {
					if ( groupItems != null ) {
						( (IDisposable)groupItems ).Dispose();
					}
				}
				if ( selectedCount == select.sI().m() ) {
					select.k( false );
				}
			}
			// Each PLX grouping item is swapped for the non-star PLX select column with the same
			// X(), so the key filter sees select-side columns. Grouping items that are not PLX are
			// left out of this list altogether.
			PTk<PTG> groupColumns = new PTk<PTG>();
			for ( int index = 0; index < select.sI().m(); index++ ) {
				PTX item = select.sI().f( index );
				if ( !( item is PLX ) ) {
					continue;
				}
				PLX groupColumn = (PLX)item;
				PTb<PTG> columns = statement.Al().o();
				try {
					while ( columns.MoveNext() ) {
						PTG column = columns.get_Current();
						if ( column is PNs ) {
							continue;
						}
						if ( !( column is PLX ) ) {
							continue;
						}
						if ( Ga.uQ( column.X(), groupColumn.X() ) ) {
							groupColumn = (PLX)column;
							break;
						}
					}
				} finally {
					if ( columns != null ) {
						( (IDisposable)columns ).Dispose();
					}
				}
				groupColumns.Add( groupColumn );
			}
			matches.Clear();
			PNy.b<PTG>( groupColumns, matches, keyFilter );
			// The grouping list is emptied only when the keys are fully covered and select.f() is
			// null.
			if ( CountDistinctNames( matches ) == keyColumns.Ar() && keyColumns.Ar() > 0 && select.f() == null ) {
				select.sI().Clear();
			}
		}

		public void TH( PTG column ) {
		}

		/// <summary>
		/// Counts U() names, with a name counted once when Ga.uQ matches it to one already seen.
		/// The columns a, a, b give 2, so listing a key twice cannot make up for a missing one.
		/// </summary>
		private static int CountDistinctNames( PTk<PTG> columns ) {
			List<string> names = new List<string>();
			PTb<PTG> enumerator = columns.o();
			try {
				while ( enumerator.MoveNext() ) {
					PTG column = enumerator.get_Current();
					if ( !names.Exists( name => Ga.uQ( name, column.U() ) ) ) {
						names.Add( column.U() );
					}
				}
			} finally {
				if ( enumerator != null ) {
					( (IDisposable)enumerator ).Dispose();
				}
			}
			return names.Count;
		}

		/// <summary>
		/// Finds a nested query in a PTT through m() or in a PTc through b(). The PTc test comes
		/// second, so it wins if both apply. The nested query is visited with a fresh PFH and its
		/// exceptions are swallowed.
		/// </summary>
		public void TH( PTM condition ) {
			PcH subquery = null;
			if ( condition is PTT ) {
				PTT test = (PTT)condition;
				subquery = test.m();
			}
			if ( condition is PTc ) {
				PTc comparison = (PTc)condition;
				subquery = comparison.b();
			}
			if ( subquery == null ) {
				return;
			}
			try {
				subquery.TN( new PFH( this.context ) );
			} catch ( Exception ) {
			}
		}

		public void TH( PTs source ) {
			this.TH( new PcF( source.L(), source.h() ) );
		}

		internal sealed class Yx<T> : PvL<T> where T : PTG {
			private readonly Psk<jWj> keyColumns;

			public Yx( Psk<jWj> keyColumns ) {
				this.keyColumns = keyColumns;
			}

			/// <summary>
			/// Returns 0 for a PLX whose U() names one of the key columns with wR() set, and -1 for
			/// anything else, including every expression that is not a PLX.
			/// </summary>
			public int MZ( T column ) {
				if ( !( column is PLX ) ) {
					return -1;
				}
				jWj keyColumn = this.FindColumn( column.U() );
				if ( null == keyColumn ) {
					return -1;
				}
				if ( keyColumn.wR() ) {
					return 0;
				}
				return -1;
			}

			/// <summary>
			/// Returns the first key column whose a() matches under Ga.uQ, or null when none does.
			/// </summary>
			private jWj FindColumn( string name ) {
				vvc<jWj> enumerator = keyColumns.c();
				try {
					while ( enumerator.MoveNext() ) {
						jWj candidate = enumerator.get_Current();
						if ( Ga.uQ( name, candidate.a() ) ) {
							return candidate;
						}
					}
				} finally {
					if ( enumerator != null ) {
						( (IDisposable)enumerator ).Dispose();
					}
				}
				return null;
			}
		}
	}

	internal sealed class PFT : PRP {

		public PFT( PRP next, IList<Exception> errors ) : base( next, errors ) {
		}

		public override void HC( PHR statement, FR context ) {
			if ( !( statement is PcH ) ) {
				return;
			}
			if ( statement is PcR ) {
				PcR union = (PcR)statement;
				this.HC( union.X(), context );
				this.HC( union.b(), context );
				return;
			}
			PQX subqueryVisitor = new PQX( this, this.e, context );
			statement.TN( subqueryVisitor );
			Pcc select = (Pcc)statement;
			PTk<PTG> columns = new PTk<PTG>();
			bool truncated = false;
			PTb<PTG> enumerator = select.Al().o();
			try {
				while ( enumerator.MoveNext() ) {
					PTG column = enumerator.get_Current();
					// An alias is cut only when the column is a PLb, its X() matches the X() of a
					// new PLb built from the same U() and y(), and it is longer than 128
					// characters. A 150-character name like that becomes a new PLb with the first
					// 128 kept through vkW.o, and sj(), y() and E() are carried over.
					if ( column is PLb && Ga.uQ( column.X(), new PLb( column.U(), ( (PLb)column ).y() ).X() ) && column.X().Length > 128 ) {
						truncated = true;
						PLb expression = (PLb)column;
						string alias = column.X();
						alias = vkW.o( alias, 0, 128 );
						columns.Add( new PLb( column.U(), alias, expression.y(), column.sj(), expression.E() ) );
					} else {
						columns.Add( column );
					}
				}
			} finally {
				if ( enumerator != null ) {
					( (IDisposable)enumerator ).Dispose();
				}
			}
			// The select list is replaced only if at least one alias was cut.
			if ( truncated ) {
				select.TC( columns );
			}
		}
	}

	internal sealed class PFL : PRP {
		private readonly PMQ clause;
		private readonly PFL.YV replacer;

		public PFL( PRP next, IList<Exception> errors, PMQ clause ) : base( next, errors ) {
			this.clause = clause;
			// Builds the replacer once; each HC call resets its aliases before using it.
			this.replacer = new PFL.YV( this.clause );
		}

		public override void HC( PHR statement, FR context ) {
			if ( !( statement is PcH ) ) {
				return;
			}
			if ( statement is PcR ) {
				PcR union = (PcR)statement;
				this.HC( union.X(), context );
				this.HC( union.b(), context );
				return;
			}
			Pcc select = (Pcc)statement;
			if ( select.AY() == null ) {
				return;
			}
			PQX subqueryVisitor = new PQX( this, this.e, context );
			// Nested queries are rewritten before the early returns below, so they are handled
			// even when the outer select has nothing in the target clause.
			statement.TN( subqueryVisitor );
			if ( this.clause == PMQ.d && select.sI().m() == 0 ) {
				return;
			}
			if ( this.clause == PMQ.h && select.sA().m() == 0 ) {
				return;
			}
			PTk<PTG> aliased = new PTk<PTG>();
			PTb<PTG> enumerator = select.Al().o();
			try {
				while ( enumerator.MoveNext() ) {
					PTG column = enumerator.get_Current();
					if ( column.sj() ) {
						aliased.Add( column );
					}
				}
			} finally {
				if ( enumerator != null ) {
					( (IDisposable)enumerator ).Dispose();
				}
			}
			// The shared replacer must get this statement's aliases before any PQj.c call, or it
			// would match against the previous statement's list.
			this.replacer.SetAliases( aliased );
			if ( this.clause == PMQ.d ) {
				PTk<PTX> groupBy = select.sI();
				for ( int index = 0; index < groupBy.m(); index++ ) {
					PTX rewritten = PQj.c( groupBy.f( index ), null, this.replacer );
					if ( !object.ReferenceEquals( rewritten, groupBy.f( index ) ) ) {
						groupBy.c( index, rewritten );
					}
				}
				select.U( groupBy, select.sr() );
			}
			if ( this.clause == PMQ.h ) {
				PTk<PcX> orderBy = select.sA();
				for ( int index = 0; index < orderBy.m(); index++ ) {
					PcX item = orderBy.f( index );
					PTX expression = item.y();
					PTX rewritten = PQj.c( expression, null, this.replacer );
					if ( !object.ReferenceEquals( rewritten, expression ) ) {
						orderBy.c( index, new PcX( rewritten, item.q(), item.o(), item.U() ) );
					}
				}
				select.Td( orderBy );
			}
		}

		internal sealed class YV : PRD {
			private PTk<PTG> aliases;

			private readonly PMQ clause;

			public void SetAliases( PTk<PTG> value ) {
				aliases = value;
			}

			public YV( PMQ clause ) {
				this.clause = clause;
			}

			/// <summary>
			/// Under PMQ.d, only a top-level PLX (null parent) is matched; under PMQ.h, a PLX at
			/// any depth is. It matches when its X() equals a select-list alias name.
			/// </summary>
			public bool HM( PTX expression, PTX parent ) {
				bool applies = expression is PLX && ( ( parent == null && this.clause == PMQ.d ) || this.clause == PMQ.h );
				if ( applies ) {
					string name = ( (PLX)expression ).X();
					PTb<PTG> enumerator = this.aliases.o();
					try {
						while ( enumerator.MoveNext() ) {
							PTG alias = enumerator.get_Current();
							string aliasName = alias.X();
							if ( Ga.uQ( aliasName, name ) ) {
								return true;
							}
						}
					} finally {
						if ( enumerator != null ) {
							( (IDisposable)enumerator ).Dispose();
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Returns what PZM builds from the first alias with the same name, with X set to null.
			/// If no alias matches, the expression is returned unchanged.
			/// </summary>
			public PTX Hj( PTX expression, PTX parent ) {
				string name = ( (PLX)expression ).X();
				PTb<PTG> enumerator = this.aliases.o();
				try {
					while ( enumerator.MoveNext() ) {
						PTG alias = enumerator.get_Current();
						string aliasName = alias.X();
						if ( Ga.uQ( aliasName, name ) ) {
							PZM builder = new PZM();
							return builder.k( alias ).X( (string)null ).W();
						}
					}
				} finally {
					if ( enumerator != null ) {
						( (IDisposable)enumerator ).Dispose();
					}
				}
				return expression;
			}
		}
	}

	internal sealed class PFc : PRP {
		private readonly PMQ clause;
		private readonly PFc.YU matcher = new PFc.YU();

		public PFc( PRP next, IList<Exception> errors, PMQ clause ) : base( next, errors ) {
			this.clause = clause;
		}

		/// <summary>
		/// Works like PFL, but matches whole PLb expressions by their formatted signature and turns
		/// a match into a reference to the alias name.
		/// </summary>
		public override void HC( PHR statement, FR context ) {
			if ( !( statement is PcH ) ) {
				return;
			}
			if ( statement is PcR ) {
				PcR union = (PcR)statement;
				this.HC( union.X(), context );
				this.HC( union.b(), context );
				return;
			}
			Pcc select = (Pcc)statement;
			if ( select.AY() == null ) {
				return;
			}
			PQX subqueryVisitor = new PQX( this, this.e, context );
			statement.TN( subqueryVisitor );
			if ( this.clause == PMQ.d && select.sI().m() == 0 ) {
				return;
			}
			if ( this.clause == PMQ.h && select.sA().m() == 0 ) {
				return;
			}
			PTk<PTG> aliased = new PTk<PTG>();
			PTb<PTG> enumerator = select.Al().o();
			try {
				while ( enumerator.MoveNext() ) {
					PTG column = enumerator.get_Current();
					if ( column.sj() ) {
						aliased.Add( column );
					}
				}
			} finally {
				if ( enumerator != null ) {
					( (IDisposable)enumerator ).Dispose();
				}
			}
			this.matcher.SetAliases( aliased );
			if ( this.clause == PMQ.d ) {
				PTk<PTX> groupBy = select.sI();
				for ( int index = 0; index < groupBy.m(); index++ ) {
					PTX rewritten = PQj.c( groupBy.f( index ), null, this.matcher );
					if ( !object.ReferenceEquals( rewritten, groupBy.f( index ) ) ) {
						groupBy.c( index, rewritten );
					}
				}
				select.U( groupBy, select.sr() );
			}
			if ( this.clause == PMQ.h ) {
				PTk<PcX> orderBy = select.sA();
				for ( int index = 0; index < orderBy.m(); index++ ) {
					PcX item = orderBy.f( index );
					PTX expression = item.y();
					PTX rewritten = PQj.c( expression, null, this.matcher );
					if ( !object.ReferenceEquals( rewritten, expression ) ) {
						orderBy.c( index, new PcX( rewritten, item.q(), item.o(), item.U() ) );
					}
				}
				select.Td( orderBy );
			}
		}

		internal sealed class YU : PRD {
			private PTk<PTG> aliases;

			private Psk<string> signatures;

			private PHF formatter;

			/// <summary>
			/// If PHF.E() throws, formatter stays null, and HM and Hj then never replace anything.
			/// </summary>
			public YU() {
				try {
					this.formatter = PHF.E();
				} catch ( Exception ) {
				}
			}

			/// <summary>
			/// Builds signatures in step with aliases: one entry per alias, with null where the
			/// alias is not a PLb or formatting failed. This keeps index i pointing at the same
			/// alias in both lists, which HM and Hj rely on.
			/// </summary>
			public void SetAliases( PTk<PTG> value ) {
				aliases = value;
				signatures = new Psk<string>();
				PTb<PTG> enumerator = value.o();
				try {
					while ( enumerator.MoveNext() ) {
						PTG alias = enumerator.get_Current();
						bool added = false;
						try {
							if ( this.formatter != null && alias is PLb ) {
								signatures.Add( this.formatter.YY( alias ) );
								added = true;
							}
						} catch ( Exception ) {
						}
						if ( !added ) {
							signatures.Add( null );
						}
					}
				} finally {
					if ( enumerator != null ) {
						( (IDisposable)enumerator ).Dispose();
					}
				}
			}

			/// <summary>
			/// Formats the expression and looks for an alias whose stored signature is equal;
			/// entries for which Ga.UG holds are skipped. A formatting exception counts as no
			/// match.
			/// </summary>
			public bool HM( PTX expression, PTX parent ) {
				string signature;
				if ( this.formatter == null || !( expression is PLb ) ) {
					return false;
				}
				try {
					signature = this.formatter.YY( expression );
				} catch ( Exception ) {
					return false;
				}
				for ( int index = 0; index < aliases.m(); index++ ) {
					string aliasSignature = signatures.xg( index );
					if ( Ga.UG( aliasSignature ) ) {
						continue;
					}
					if ( signature.Equals( aliasSignature ) ) {
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// On the first alias at index i whose signature equals the expression's, returns a new
			/// PLX named by that alias's X(); otherwise the expression is returned as it was.
			/// </summary>
			public PTX Hj( PTX expression, PTX parent ) {
				string signature;
				if ( this.formatter == null || !( expression is PLb ) ) {
					return expression;
				}
				try {
					signature = this.formatter.YY( expression );
				} catch ( Exception ) {
					return expression;
				}
				for ( int index = 0; index < aliases.m(); index++ ) {
					PTG alias = aliases.f( index );
					string aliasSignature = signatures.xg( index );
					if ( Ga.UG( aliasSignature ) ) {
						continue;
					}
					if ( signature.Equals( aliasSignature ) ) {
						return new PLX( alias.X() );
					}
				}
				return expression;
			}
		}
	}
}
