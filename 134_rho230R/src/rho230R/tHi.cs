/*
 * Base class for the strategies that build an LGK table for a command from a tHM analysis. M picks
 * the subclass from the analyzer's level, and f calls the subclass's Ob only once per instance,
 * then returns the cached table. The static helpers resolve call info, wrap a query as the source
 * of a new LGy and collect table expressions from an expression tree. K produces unique names from
 * a counter shared by all instances.
 */
using rho176373AF;

namespace rho230R
{
	internal abstract class tHi
	{
		private tHM analyzer;
		private LGK table;
		/// <summary>
		/// Called only through f, at most once per instance while the result stays non-null.
		/// </summary>
		protected abstract LGK Ob(tHM analyzer, tOt command);
		public tHi(tHM analyzer)
		{
			this.analyzer = analyzer;
		}
		public LGK f(tOt command)
		{
			if (table == null)
			{
				table = this.Build(command);
			}
			return table;
		}
		private LGK Build(tOt command)
		{
			return Ob(this.analyzer, command);
		}
		public virtual bool kl()
		{
			bool result = false;
			return result;
		}
		/// <summary>
		/// Resolves the call against the resolver that the analyzer's provider returns for the
		/// analyzer's query.
		/// </summary>
		protected static GQ H(LBz expression, tHM analyzer)
		{
			LOA query = analyzer.J();
			ix provider = analyzer.V();
			Nj resolver;
			resolver = provider.bY(query);
			GQ info = resolver.EW(expression);
			GQ result = info;
			return result;
		}
		/// <summary>
		/// The new select reads from a source named name over query, with a single LUp table built
		/// from that source, and uses condition as its y expression.
		/// </summary>
		internal static LGy c(LGy query, string name, LBL condition)
		{
			LGB source = new LGB(query, name);
			LBt table = new LUp(source.Wl());
			LOj<LBt> tables = new LOj<LBt>();
			tables.Add(table);
			LGy select = new LGy(query.e());
			select.Ud(tables);
			select.Un(source);
			select.y(condition);
			LGy result = select;
			return result;
		}
		/// <summary>
		/// Walks an expression tree and appends each usable LBt node to tables without descending
		/// further into it. LUS and LGO nodes are skipped entirely. Children are checked against
		/// items only when their parent was not usable, so once a node passes, its subtree is not
		/// matched against the items again.
		/// </summary>
		protected static void u(LBL expression, LAQ<object> items, LOj<LBt> tables, tHM analyzer, bool checkItems)
		{
			if ((expression is LUS) == true || (expression is LGO) == true)
			{
				return;
			}
			bool usable;
			usable = true;
			if (checkItems && items != null)
			{
				foreach (object item in items)
				{
					if (tHM.K(expression, item) != tHM.ir.clr)
					{
						usable = false;
						break;
					}
				}
			}
			if (expression is LBz)
			{
				GQ info;
				info = H((LBz)expression, analyzer);
				if (info.Em() == false)
				{
					usable = false;
				}
			}
			// An LBt that failed either check is not added, but is still descended into if it is
			// also one of the composite kinds below.
			if (usable == true && expression is LBt)
			{
				tables.Add((LBt)expression);
				return;
			}
			if (expression is LBz)
			{
				foreach (LBL argument in ((LBz)expression).Q())
				{
					u(argument, items, tables, analyzer, !usable);
				}
				return;
			}
			if (expression is LBK)
			{
				LBK binary = (LBK)expression;
				u(binary.g(), items, tables, analyzer, !usable);
				u(binary.J(), items, tables, analyzer, !usable);
				return;
			}
			if (expression is LBF)
			{
				LBF pair = (LBF)expression;
				u(pair.H(), items, tables, analyzer, !usable);
				u(pair.I(), items, tables, analyzer, !usable);
				return;
			}
			if (expression is LBA)
			{
				u(((LBA)expression).J(), items, tables, analyzer, !usable);
				return;
			}
			if (expression is LBE)
			{
				LBL[] parts = ((LBE)expression).I();
				LBL part;
				int index;
				for (index = 0; index < parts.Length; index++)
				{
					part = parts[index];
					u(part, items, tables, analyzer, !usable);
				}
			}
		}
		/// <summary>
		/// Maps each analyzer level to one strategy subclass; any unlisted level gets tHO.
		/// </summary>
		public static tHi M(tHM analyzer)
		{
			tHi strategy;
			switch (analyzer.D())
			{
				case tCD.ckk:
				strategy = new tHB(analyzer);
				break;
				case tCD.clc:
				strategy = new tHG(analyzer);
				break;
				case tCD.cld:
				strategy = new tHH(analyzer);
				break;
				case tCD.cle:
				strategy = new tHU(analyzer);
				break;
				case tCD.clf:
				strategy = new tHN(analyzer);
				break;
				case tCD.clg:
				strategy = new tHQ(analyzer);
				break;
				case tCD.clj:
				strategy = new tHE(analyzer);
				break;
				case tCD.cli:
				strategy = new tHj(analyzer);
				break;
				case tCD.cla:
				strategy = new tHz(analyzer);
				break;
				case tCD.clb:
				strategy = new tGC(analyzer);
				break;
				case tCD.clh:
				strategy = new tGL(analyzer);
				break;
				case tCD.ckl:
				strategy = new tGt(analyzer);
				break;
				default:
				strategy = new tHO(analyzer);
				break;
			}
			return strategy;
		}
		/// <summary>
		/// The counter is static and starts at 1000, so the first call with "t" returns "t1000" and
		/// the next returns "t1001".
		/// </summary>
		public static string K(string prefix)
		{
			string name = prefix + (counter++);
			return name;
		}
		private static int counter = 1000;
		/// <summary>
		/// Maps expressions to table lists; P returns null for keys that were never stored.
		/// </summary>
		public sealed class ie
		{
			private tAG<LBL, LOj<LBt>> map = new tAG<LBL, LOj<LBt>>();
			public void OG(LBL key, LOj<LBt> tables)
			{
				this.map.e(key, tables);
			}
			public LOj<LBt> P(LBt key)
			{
				LOj<LBt> tables = (this.map.ContainsKey(key)) ? this.map.o(key) : null;
				return tables;
			}
		}
	}
}
