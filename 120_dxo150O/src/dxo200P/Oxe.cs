/*
 * Checks that each column a query refers to can be found in the tables it selects from. Visiting a
 * select (ay(OxS)) fills the shared sourceTables list through two OGN collectors, one using table
 * paths and one using aliases. Later column visits (ay(OxP)) search only that list, so the select
 * must be visited first; with an empty list, every Oac reference throws "Unknown column". Joined
 * tables are walked node by node through aI, which sends columns back to ay(OxP).
 */
using System;
using vu;
using WMOxColumn = dxo200P.OxP;
namespace dxo200P
{
	/// <summary>
	/// Checks that every column a query refers to can be found in the tables
	/// the query selects from.
	/// </summary>
	internal sealed class Oxe : OFl
	{
		/// <summary>
		/// Table paths need no check.
		/// </summary>
		public void ay(OGO table)
		{
		}

		/// <summary>
		/// Collects the source tables of a SELECT command.
		/// </summary>
		public void ay(OxS select)
		{
			// Only an OyH replaces the collected tables; any other command leaves sourceTables
			// unchanged.
			bool flag = !(select is OyH);
			if (!flag)
			{
				Oxc<OGO> selectedTables = ((OyH)select).h();
				// Clearing first means the list holds only the tables of the most recently visited
				// select.
				this.sourceTables.Clear();
				Oxl<OGO> it = selectedTables.X();
				try
				{
					while (it.MoveNext())
					{
						OGO node = it.Current;
						try
						{
							// Both collectors were given sourceTables in the constructor, so each
							// table node is run through the table-path rule and then the alias
							// rule.
							node.aa(this.tableCollector);
							node.aa(this.aliasCollector);
						}
						catch (Exception e)
						{
							// Any failure in a collector is rethrown as vx tagged
							// "SqlColumnSourceChecker".
							throw new vx("SqlColumnSourceChecker", Fe.aY(e));
						}
					}
				}
				finally	{
					if (it != null)
					{
						((IDisposable)it).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Checks the nodes of an OaG.
		/// </summary>
		public void aP(OaG joinedTable)
		{
			OxU myNode;
			Oxl<OxU> it = joinedTable.C().X();
			try
			{
				while (it.MoveNext())
				{
					myNode = it.Current;
					this.aI(myNode);
				}
			}
			finally	{
				if (it != null)
				{
					((IDisposable)it).Dispose();
				}
			}
		}

		/// <summary>
		/// Checks an OxU by its kind.
		/// </summary>
		public void aI(OxU n)
		{
			// Columns and logical operators go to their ay overloads, and an OyG has both n() and
			// W() checked recursively; any other node kind is ignored.
			bool flag = n is OxP;
			if (flag)
			{
				this.ay((OxP)n);
			}
			else
			{
				flag = n is OxH;
				if (flag)
				{
					this.ay((OxH)n);
				}
				else
				{
					flag = n is OyG;
					if (flag)
					{
						OyG q = (OyG)n;
						this.aI(q.n());
						this.aI(q.W());
					}
				}
			}
		}

		/// <summary>
		/// Checks that a column reference matches a column of the source tables,
		/// and throws a query exception if it does not.
		/// </summary>
		public void ay(OxP column)
		{
			// OaG is tested first; its nodes are checked one by one instead of matching the join
			// itself as a column.
			bool flag = column is OaG;
			if (flag)
			{
				this.aP((OaG)column);
				return;
			}
			flag = column is OGD;
			if (flag)
			{
				return;
			}
			flag = !(column is Oac);
			if (flag)
			{
				return;
			}
			Oac reference = (Oac)column;
			Oxc<OGO> tables = null;
			// For a qualified reference such as t.col, only source tables whose d() matches "t"
			// under Fe.hW are searched.
			flag = reference.GR() != null;
			if (flag)
			{
				tables = new Oxc<OGO>();
				OGa.t<OGO>(this.sourceTables, tables, new Oxe.TableNameMatcher<OGO>(reference.GR().d()));
			}
			else
			{
				tables = this.sourceTables;
			}
			Oxc<WMOxColumn> colMatches = new Oxc<WMOxColumn>();
			Oxl<OGO> it = tables.X();
			try
			{
				while (it.MoveNext())
				{
					OGO s = it.Current;
					// A table for which sC() is true ends the check at once without error, even
					// before any match is found.
					flag = s.sC();
					if (flag)
					{
						return;
					}
					flag = !s.sy();
					if (flag)
					{
						continue;
					}
					// Columns are matched by label against the reference's s(), and the loop stops
					// at the first table that yields a match.
					OGa.t<WMOxColumn>(s.Q().ye(), colMatches, new Oxe.ColumnLabelMatcher<WMOxColumn>(reference.s()));
					flag = colMatches.K() > 0;
					if (flag)
					{
						break;
					}
				}
			}
			finally	{
				if (it != null)
				{
					((IDisposable)it).Dispose();
				}
			}
			// The message shows E(), the label, although the search used s().
			flag = 0 == colMatches.K();
			if (flag)
			{
				throw OwU.RN(null, "Unknown column '{0}'.", new object[]
				{
					reference.E()
				});
			}
		}

		/// <summary>
		/// Checks an OxH.
		/// </summary>
		public void ay(OxH expr)
		{
		}

		private readonly Oxc<OGO> sourceTables = new Oxc<OGO>();
		private readonly OGN tableCollector;
		private readonly OGN aliasCollector;
		public Oxe()
		{
			this.tableCollector = new OGN(this.sourceTables, new Oxe.TablePathStrategy());
			this.aliasCollector = new OGN(this.sourceTables, new Oxe.AliasPathStrategy());
		}
		private sealed class TablePathStrategy : wa
		{
			/// <summary>
			/// When item.ss() is true, the m() chain is followed through ss() nodes to the first
			/// sy() node, whose Q() is paired with item's d(); otherwise item's own Q() is used.
			/// </summary>
			public OGO Rq(OGO item, OGe arg)
			{
				OGO ret;
				bool flag = item.ss();
				if (flag)
				{
					OGO ci = item.m();
					while (null != ci)
					{
						flag = ci.sy();
						if (flag)
						{
							ret = new OGO(ci.Q(), item.d());
							return ret;
						}
						flag = ci.ss();
						if (flag)
						{
							ci = ci.m();
						}
						else
						{
							break;
						}
					}
				}
				ret = new OGO(item.Q(), item.d());
				return ret;
			}

			public bool Rc(OGO item, OGe arg)
			{
				// Argument 1 always passes; argument 0 passes only if the m() chain reaches an
				// sy() node through ss() nodes that are not su().
				bool flag_00000 = (OGe)1 == arg;
				if (flag_00000)
				{
					return true;
				}
				flag_00000 = (OGe)0 == arg;
				if (flag_00000)
				{
					OGO ci = item.m();
					while (null != ci)
					{
						bool flag = ci.sy();
						if (flag)
						{
							return true;
						}
						flag = ci.ss() && !ci.su();
						if (flag)
						{
							ci = ci.m();
						}
						else
						{
							break;
						}
					}
				}
				return false;
			}

			public bool Rw(OGO item, OGe arg)
			{
				bool ret;
				bool flag_00000 = (OGe)0 == arg;
				if (flag_00000)
				{
					ret = true;
				}
				else
				{
					ret = false;
				}
				return ret;
			}
		}
		private sealed class AliasPathStrategy : wa
		{
			public OGO Rq(OGO item, OGe arg)
			{
				// Keeps only item's C() and d(), leaving the first two parts null.
				OGO ret = new OGO((string)null, (string)null, item.C(), item.d());
				return ret;
			}

			public bool Rc(OGO item, OGe arg)
			{
				bool ret = (OGe)2 == arg;
				return ret;
			}

			public bool Rw(OGO item, OGe arg)
			{
				bool ret;
				bool flag = arg == (OGe)0;
				if (flag)
				{
					ret = true;
				}
				else
				{
					ret = false;
				}
				return ret;
			}
		}
		private sealed class TableNameMatcher<TNode> : eN<TNode> where TNode : OFc
		{
			private readonly string tableName;
			public TableNameMatcher(string p_table)
			{
				this.tableName = p_table;
			}
			/// <summary>
			/// Returns 0 on a match and -1 otherwise, including for a null node.
			/// </summary>
			public int Fy(TNode node)
			{
				int ret;
				bool flag = null == (object)node;
				if (flag)
				{
					ret = -1;
				}
				else
				{
					flag = Fe.hW(this.tableName, ((OGO)(object)node).d());
					if (flag)
					{
						ret = 0;
					}
					else
					{
						ret = -1;
					}
				}
				return ret;
			}
		}
		private sealed class ColumnLabelMatcher<TColumn> : eN<TColumn> where TColumn : OxP
		{
			private readonly string columnName;
			public ColumnLabelMatcher(string p_column)
			{
				this.columnName = p_column;
			}
			public int Fy(TColumn node)
			{
				int ret;
				bool flag = null == (object)node;
				if (flag)
				{
					ret = -1;
				}
				else
				{
					flag = Fe.hW(this.columnName, node.E());
					if (flag)
					{
						ret = 0;
					}
					else
					{
						// Any OGD column counts as a match whatever its label.
						flag = node is OGD;
						if (flag)
						{
							ret = 0;
						}
						else
						{
							ret = -1;
						}
					}
				}
				return ret;
			}
		}
	}
}
