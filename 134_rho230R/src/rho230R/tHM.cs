/*
 * Sorts the items of a query plan into tCD categories and uses those categories to choose how a
 * command is built. L must run first: it fills the category map from the plan, classifies each
 * item against the parts of the query and sets level to the smallest category present. The query
 * methods (r, T, A, M, GetState) then compare level and list contents against particular
 * categories. g tries a fixed chain of builders and returns index N of the first non-null result,
 * passing itself to tNC and, through tHi.M, to a level-specific strategy.
 */
using rho176373AF;
using rho230R;
using System;

namespace rho230R
{
	internal partial class tHM
	{
		private LOA query;
		private bool hasGroups;
		private tAG<object, object> settings;
		private tBM helper;
		private tOD context;
		private ix provider;
		/// <summary>
		/// Starts at tCD.ckl and is only ever lowered by UpdateLevel, so it holds the smallest
		/// category seen so far.
		/// </summary>
		private tCD level = tCD.ckl;
		/// <summary>
		/// Each category maps to the objects classified under it; lists are created on first use by
		/// D.
		/// </summary>
		private tAG<tCD, LAQ<object>> groups = new tAG<tCD, LAQ<object>>();
		private tCF mode = tCF.cks;
		public tHM(LOA statement, ix source, tOD state)
		{
			this.query = statement;
			helper = new tBM(source);
			context = state;
			provider = source;
		}
		/// <summary>
		/// If the plan supplies no groups, the map is rebuilt here. An empty clj list is added
		/// unless mode is cks, or mode is ckt with no items; in those two cases addDefault is
		/// forced on. The clc default list holding LDt.a is added only when no clc list exists yet.
		/// </summary>
		internal void L(LDW plan, bool addDefault)
		{
			this.groups = plan.UW();
			LAQ<object> items = plan.UX();
			mode = plan.UY();
			settings = plan.Ua();
			hasGroups = (this.groups != null);
			if (hasGroups == false)
			{
				this.groups = new tAG<tCD, LAQ<object>>();
				if (mode != tCF.cks && (mode != tCF.ckt || items != null))
				{
					this.groups.e(tCD.clj, new LAQ<object>());
				}
				else
				{
					addDefault = true;
				}
			}
			if (addDefault && (this.groups.ContainsKey(tCD.clc) == false))
			{
				LAQ<object> defaults;
				defaults = new LAQ<object>();
				defaults.Add(LDt.a);
				this.groups.e(tCD.clc, defaults);
			}
			// Items are classified before the table pass, so the clh list that AddTables filters
			// already includes items placed there by Classify.
			this.AddItems(items);
			// Only plan-supplied groups are reclassified; in that case the clh and clf lists come
			// from the plan rather than from Classify.
			if (hasGroups)
			{
				this.Reclassify(tCD.clh);
				this.Reclassify(tCD.clf);
			}
			// UpdateLevel must run after every list has been added, or level would miss categories
			// added later.
			this.AddTables(this.query.Wq());
			this.UpdateLevel();
		}
		private void AddItems(LAQ<object> items)
		{
			if (items == null)
			{
				return;
			}
			foreach (object item in items)
			{
				tCD category = this.Classify(item);
				this.D(item, category);
			}
		}
		/// <summary>
		/// Each LBM table is filed under ckk. LBM entries are then filtered out of the clh list,
		/// but the list is replaced only when at least one non-LBM entry remains; otherwise the
		/// original list is kept as it is.
		/// </summary>
		private void AddTables(LOj<LBt> tables)
		{
			foreach (LBt table in tables)
			{
				if (table is LBM)
				{
					this.D(table, tCD.ckk);
				}
			}
			LAQ<object> existing;
			existing = this.groups.o(tCD.clh);
			if (existing != null)
			{
				LAQ<object> remaining;
				remaining = new LAQ<object>();
				foreach (object item in existing)
				{
					if ((item is LBM) == false)
					{
						remaining.Add(item);
					}
				}
				if (remaining.Wa() > 0)
				{
					this.groups.e(tCD.clh, remaining);
				}
			}
		}
		/// <summary>
		/// Appends to the category's list, creating and storing the list first if w finds none.
		/// </summary>
		protected void D(object item, tCD category)
		{
			LAQ<object> list = this.w(category);
			if (list == null)
			{
				list = new LAQ<object>();
				this.groups.e(category, list);
			}
			list.Add(item);
		}
		/// <summary>
		/// Enum values are compared by CompareTo, so the level is the category with the smallest
		/// underlying value among the map's keys, never higher than the current level.
		/// </summary>
		private void UpdateLevel()
		{
			tCD lowest = tCD.ckl;
			foreach (tCD category in this.groups.D())
			{
				if (lowest.CompareTo(category) > 0)
				{
					lowest = category;
				}
			}
			if (level.CompareTo(lowest) > 0)
			{
				level = lowest;
			}
		}
		/// <summary>
		/// Checks run in a fixed order and the first hit wins, so an item matching both the WR
		/// expression and a table is filed under clc. For matches found by K, cls maps to the more
		/// specific category and clt to cle; for example, an item that matches T() with cls becomes
		/// clf.
		/// </summary>
		private tCD Classify(object item)
		{
			if (item == LDt.a)
			{
				return tCD.clc;
			}
			if (item == LDt.c)
			{
				return tCD.cle;
			}
			if (K(this.query.WR(), item) != ir.clr)
			{
				return tCD.clc;
			}
			if (this.query is LGy)
			{
				ir match = K(((LGy)this.query).T(), item);
				if (match != ir.clr)
				{
					return (match == ir.cls) ? tCD.clf : tCD.cle;
				}
			}
			if ((item is LGO) || (item is LBx) || (item is LBy))
			{
				return tCD.cla;
			}
			if (item is LHr)
			{
				return tCD.cld;
			}
			LGB source;
			LHr link;
			source = this.query.Wk();
			link = source.V();
			// Walks the chain of links starting from Wk(): each LHr gives the next source through
			// B(), and the loop stops when V() returns null.
			while (link != null)
			{
				source = link.B();
				if (K(link.P(), item) != ir.clr)
				{
					return tCD.cld;
				}
				link = source.V();
			}
			if (item is LHz)
			{
				return tCD.ckm;
			}
			if (item is LBL)
			{
				ir tableMatch;
				foreach (LBL table in this.query.Wq())
				{
					tableMatch = K(table, item);
					if (tableMatch != ir.clr)
					{
						return (tableMatch == ir.cls) ? tCD.clh : tCD.cle;
					}
				}
			}
			if (item is LGL)
			{
				return tCD.clg;
			}
			// LGy and LGM are checked the same way for y, J and the join conditions; only LGy also
			// checks its aW conditions.
			if (this.query is LGy)
			{
				if (((LGy)this.query).y() == item)
				{
					return tCD.cli;
				}
				if (((LGy)this.query).J() == item)
				{
					return tCD.clj;
				}
				ir joinMatch = this.FindInJoins(((LGy)this.query).aY(), item);
				if (joinMatch != ir.clr)
				{
					return (joinMatch == ir.cls) ? tCD.clg : tCD.cle;
				}
				LOj<LBL> conditions = ((LGy)this.query).aW();
				if (conditions != null)
				{
					foreach (LBL condition in conditions)
					{
						if (K(condition, item) != ir.clr)
						{
							return tCD.cle;
						}
					}
				}
			}
			if (this.query is LGM)
			{
				if (((LGM)this.query).y() == item)
				{
					return tCD.cli;
				}
				if (((LGM)this.query).J() == item)
				{
					return tCD.clj;
				}
				ir joinMatch = this.FindInJoins(((LGM)this.query).aY(), item);
				if (joinMatch != ir.clr)
				{
					return (joinMatch == ir.cls) ? tCD.clg : tCD.cle;
				}
			}
			// Anything unmatched falls back to ckm, the same category given to LHz items earlier.
			return tCD.ckm;
		}
		/// <summary>
		/// Items are never removed from the list being read. An item is copied into its newly found
		/// category only when that category is smaller, so D never adds to the list being iterated.
		/// </summary>
		private void Reclassify(tCD category)
		{
			LAQ<object> items = this.groups.o(category);
			if (items == null)
			{
				return;
			}
			foreach (object item in items)
			{
				tCD found = this.Classify(item);
				// Because only strictly smaller categories count, an item that classifies back
				// into its own category is left alone.
				if (category.CompareTo(found) > 0)
				{
					this.D(item, found);
				}
			}
		}
		private ir FindInJoins(LOj<LGL> joins, object item)
		{
			if (joins != null)
			{
				ir match;
				foreach (LGL join in joins)
				{
					match = K(join.r(), item);
					if (match != ir.clr)
					{
						return match;
					}
				}
			}
			return ir.clr;
		}
		private tBi TryBuild(tMx builder, tiz options)
		{
			tBi result = builder.T(options);
			return result;
		}
		private void Release(tBi result)
		{
		}
		/// <summary>
		/// Returns cll only when level equals the category and that category has a non-empty list
		/// other than cli or clj. Returns clm when level is above the category, and clk in every
		/// other case, including when level is below it.
		/// </summary>
		private im GetState(tCD category)
		{
			if (level.CompareTo(category) == 0)
			{
				LAQ<object> items = this.w(category);
				if (items == null)
				{
					return im.clk;
				}
				if (items.Wa() > 0 && category != tCD.cli && category != tCD.clj)
				{
					return im.cll;
				}
				return im.clk;
			}
			return (level.CompareTo(category) > 0) ? im.clm : im.clk;
		}
		/// <summary>
		/// Returns clr when the target is not found in the expression tree, cls when it is found
		/// directly, and clt when it is found as, or inside the arguments of, an LBz whose N()
		/// satisfies tGG.D. Binary nodes and pairs search their left child first and use the right
		/// one only on clr.
		/// </summary>
		public static ir K(LBL expression, object target)
		{
			if (expression != null)
			{
				if (target == expression)
				{
					bool grouped = (expression is LBz) && tGG.D(((LBz)expression).N());
					return (grouped) ? ir.clt : ir.cls;
				}
				if (expression is LBK)
				{
					LBK binary = (LBK)expression;
					ir match = tHM.K(binary.g(), target);
					return (match != tHM.ir.clr) ? match : tHM.K(binary.J(), target);
				}
				if (expression is LBF)
				{
					LBF pair = (LBF)expression;
					ir match = tHM.K(pair.H(), target);
					return (match != tHM.ir.clr) ? match : tHM.K(pair.I(), target);
				}
				if (expression is LBA)
				{
					return tHM.K(((LBA)expression).J(), target);
				}
				if (expression is LGO)
				{
					if (((LGO)expression).V() == target)
					{
						return tHM.ir.cls;
					}
				}
				if (expression is LBz)
				{
					LBz call = (LBz)expression;
					bool grouped = tGG.D(call.N());
					ir argumentMatch;
					foreach (LBL argument in call.Q())
					{
						argumentMatch = tHM.K(argument, target);
						if (argumentMatch != tHM.ir.clr)
						{
							return (grouped) ? tHM.ir.clt : argumentMatch;
						}
					}
				}
				else if (expression is LHz)
				{
					LHz nested = (LHz)expression;
					ir match;
					match = tHM.K(nested.y(), target);
					if (match != tHM.ir.clr)
					{
						return match;
					}
					ir secondMatch;
					secondMatch = tHM.K(nested.r(), target);
					if (secondMatch != tHM.ir.clr)
					{
						return secondMatch;
					}
				}
			}
			return tHM.ir.clr;
		}
		public bool L()
		{
			return hasGroups;
		}
		/// <summary>
		/// Without plan groups this is true only when the cli list is missing or empty, mode is ckt
		/// and count is at most zero; with groups it asks whether level lies above cli.
		/// </summary>
		public bool r(int count)
		{
			bool empty;
			if (hasGroups == false)
			{
				LAQ<object> items;
				items = this.w(tCD.cli);
				empty = items == null || items.Wa() == 0;
				return empty && mode == tCF.ckt && count <= 0;
			}
			return this.GetState(tCD.cli) == im.clm;
		}
		public bool T()
		{
			return this.GetState(tCD.clj) == im.clm;
		}
		/// <summary>
		/// Any non-empty list in clg, cle, clf or cld rules this out before the LGy checks run.
		/// Plan-supplied groups pass at that point. Otherwise the query needs joins, no Wd, no T()
		/// and no aW conditions, plus a non-empty cli or clj list whose matching y or J expression
		/// is set.
		/// </summary>
		public bool A()
		{
			if (this.GetState(tCD.clg) == im.clm)
			{
				return true;
			}
			if (mode == tCF.cks)
			{
				return false;
			}
			if (this.GetState(tCD.clc) == im.clk)
			{
				return false;
			}
			LAQ<object> items;
			items = this.w(tCD.clg);
			if (items != null && items.Wa() > 0)
			{
				return false;
			}
			items = this.w(tCD.cle);
			if (items != null && items.Wa() > 0)
			{
				return false;
			}
			items = this.w(tCD.clf);
			if (items != null && items.Wa() > 0)
			{
				return false;
			}
			items = this.w(tCD.cld);
			if (items != null && items.Wa() > 0)
			{
				return false;
			}
			if (hasGroups)
			{
				return true;
			}
			if ((this.query is LGy) == false)
			{
				return false;
			}
			LGy select;
			select = (LGy)this.query;
			if (select.Wd())
			{
				return false;
			}
			if (select.T() != null)
			{
				return false;
			}
			LOj<LBL> conditions;
			conditions = select.aW();
			if (conditions != null && conditions.x() > 0)
			{
				return false;
			}
			LOj<LGL> joins;
			joins = select.aY();
			if (joins == null || joins.x() == 0)
			{
				return false;
			}
			LBL first;
			first = select.y();
			if (first != null)
			{
				items = this.w(tCD.cli);
				if (items != null && items.Wa() > 0)
				{
					return true;
				}
			}
			LBL second;
			second = select.J();
			if (second != null)
			{
				items = this.w(tCD.clj);
				if (items != null && items.Wa() > 0)
				{
					return true;
				}
			}
			return false;
		}
		public bool M()
		{
			return this.GetState(tCD.clc) != im.clk;
		}
		public LAQ<object> w(tCD category)
		{
			LAQ<object> items = (this.groups.ContainsKey(category)) ? this.groups.o(category) : null;
			return items;
		}
		public tCF H()
		{
			return mode;
		}
		public LOA J()
		{
			return this.query;
		}
		public tCD D()
		{
			return level;
		}
		/// <summary>
		/// Builders are tried in a fixed order, and a null result moves to the next one; tNC needs
		/// groups and a tUL, and tUK needs groups or a level of ckk. Returns null if every builder
		/// yields null.
		/// </summary>
		public yt g(tOt command, int index, tiz options, ix source)
		{
			tBi result = null;
			tMx builder;
			try
			{
				LGK table;
				table = command.GR().L().w();
				Nj resolver;
				resolver = source.bY(table);
				builder = new tUp(command, resolver);
				result = this.TryBuild(builder, options);
				if (result != null)
				{
					return result.N(index);
				}
				builder = new tUr(command, resolver);
				result = this.TryBuild(builder, options);
				if (result != null)
				{
					return result.N(index);
				}
				builder = new tUx(command, resolver);
				result = this.TryBuild(builder, options);
				if (result != null)
				{
					return result.N(index);
				}
				builder = new tMy(command, resolver);
				result = this.TryBuild(builder, options);
				if (result != null)
				{
					return result.N(index);
				}
				if (hasGroups)
				{
					if (command.GR().L().K() is tUL)
					{
						builder = new tNC(command, resolver, this);
						result = this.TryBuild(builder, options);
						if (result != null)
						{
							return result.N(index);
						}
					}
				}
				if (hasGroups || level == tCD.ckk)
				{
					tHi strategy = tHi.M(this);
					builder = new tUK(strategy, command, resolver);
					result = this.TryBuild(builder, options);
					if (result != null)
					{
						return result.N(index);
					}
				}
				return null;
			}
			finally
			{
				// Runs on every exit path, including exceptions, with the last result built, which
				// may be null.
				this.Release(result);
			}
		}
		/// <summary>
		/// Returns null when there are no settings or the key is absent.
		/// </summary>
		public object H(LiU key)
		{
			object value = (settings != null && settings.ContainsKey(key)) ? settings.o(key) : null;
			return value;
		}
		public tBM y()
		{
			return helper;
		}
		public tOD I()
		{
			return context;
		}
		public ix V()
		{
			return provider;
		}
	}
}
