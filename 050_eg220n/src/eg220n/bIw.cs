/*
 * Sorts the parts of a statement into categories, derives a planning level from them, then tries a
 * fixed sequence of plan builders. Y must run first: it loads categories, mode and options from an
 * EEu source, files each item under the category Categorize picks and lowers level to the smallest
 * key. The predicates a, N, M and R read that state through StateOf, and H uses it with bIS.c to
 * choose its last builders. V is the recursive search all matching relies on.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Forms;
using Microsoft.VisualBasic;
namespace eg220n
{
	internal partial class bIw
	{
		private EnZ statement;
		/// <summary>
		/// True only when Y received categories from its source; reclassification and the last two
		/// builders in H depend on it.
		/// </summary>
		private bool hasCategories;
		private bhw<object, object> options;
		private bnS support;
		private bJX settings;
		private cnX provider;
		/// <summary>
		/// Starts at sdC and is only ever lowered, by UpdateLevel; StateOf compares it by enum
		/// order.
		/// </summary>
		private EGb level = EGb.sdC;
		private bhw<EGb, EDh<object>> categories = new bhw<EGb, EDh<object>>();
		private EGS mode = EGS.kov;
		public bIw(EnZ statement, cnX provider, bJX settings)
		{
			this.statement = statement;
			support = new bnS(provider);
			this.settings = settings;
			this.provider = provider;
		}
		internal void Y(EEu source, bool selectAll)
		{
			categories = source.Wh();
			EDh<object> items = source.WP();
			mode = source.Wv();
			options = source.Wb();
			// Taken before a null map is replaced, so it records whether the source supplied
			// categories.
			hasCategories = categories != null;
			if (!hasCategories)
			{
				categories = new bhw<EGb, EDh<object>>();
				// Without source categories, mode kov, or mode skY with no items, forces an ela
				// entry; any other case registers an empty zmP list so zmP becomes a key
				// UpdateLevel sees.
				if (mode == EGS.kov || (mode == EGS.skY && items == null))
				{
					selectAll = true;
				}
				else
				{
					categories.K(EGb.zmP, new EDh<object>());
				}
			}
			if (selectAll && !categories.ContainsKey(EGb.ela))
			{
				EDh<object> all = new EDh<object>();
				all.Add(EEm.A);
				categories.K(EGb.ela, all);
			}
			Classify(items);
			// Only source-supplied nvD and skT lists are rechecked, after the new items are filed.
			if (hasCategories)
			{
				Reclassify(EGb.nvD);
				Reclassify(EGb.skT);
			}
			UpdateLevel();
		}
		private void Classify(EDh<object> items)
		{
			if (items == null)
			{
				return;
			}
			bZl<object> iterator = items.R();
			try
			{
				while (iterator.MoveNext())
				{
					object item = iterator.Current;
					U(item, Categorize(item));
				}
			}
			finally
			{
				if (iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}
		}
		/// <summary>
		/// Appends to the category's list, creating and registering it on first use; duplicates are
		/// kept.
		/// </summary>
		protected void U(object item, EGb category)
		{
			EDh<object> list = f(category);
			if (list == null)
			{
				list = new EDh<object>();
				categories.K(category, list);
			}
			list.Add(item);
		}
		/// <summary>
		/// Finds the smallest key by enum order, starting from sdC, and adopts it only if below the
		/// current level, so repeated Y calls never raise level. With keys ela and zmP and ela
		/// comparing lowest, level becomes ela and bIS.c then picks bIJ.
		/// </summary>
		private void UpdateLevel()
		{
			EGb lowest = EGb.sdC;
			IEnumerator<EGb> keys = categories.R().GetEnumerator();
			try
			{
				while (keys.MoveNext())
				{
					EGb category = keys.Current;
					if (category < lowest)
					{
						lowest = category;
					}
				}
			}
			finally
			{
				if (keys != null)
				{
					keys.Dispose();
				}
			}
			if (lowest < level)
			{
				level = lowest;
			}
		}
		/// <summary>
		/// Checks run in a fixed order and the first hit wins, so an item found in Pk is ela even
		/// if it also appears in a condition or ordering. Matching is by reference; anything
		/// unmatched ends as veI.
		/// </summary>
		private EGb Categorize(object item)
		{
			if (item == EEm.A)
			{
				return EGb.ela;
			}
			if (item == EEm.ehh)
			{
				return EGb.soo;
			}
			if (V((EID)statement.Pk(), item) != bIw.Ho.krP)
			{
				return EGb.ela;
			}
			bIw.Ho match;
			if (statement is ERm)
			{
				match = V((EID)((ERm)statement).i(), item);
				if (match != bIw.Ho.krP)
				{
					// A direct use in the ERm condition gives skT; a use inside an aggregate gives
					// soo.
					return match == bIw.Ho.smn ? EGb.skT : EGb.soo;
				}
			}
			if (item is ERG || item is EIm || item is EIV)
			{
				return EGb.zOF;
			}
			if (item is Eoo)
			{
				return EGb.kuS;
			}
			// Walks the join chain: L gives the current join, R on that join the rest, and the
			// loop ends when L returns null.
			ERZ joins = statement.XG();
			Eoo join = joins.L();
			while (join != null)
			{
				joins = join.R();
				if (V((EID)join.s(), item) != bIw.Ho.krP)
				{
					return EGb.kuS;
				}
				join = joins.L();
			}
			if (item is ERX)
			{
				return EGb.veI;
			}
			if (item is EID)
			{
				// A column used directly gives nvD, one used inside an aggregate gives soo.
				EIS<EIJ> columns = statement.Xz().Q();
				try
				{
					while (columns.MoveNext())
					{
						EID column = columns.Current;
						match = V(column, item);
						if (match != bIw.Ho.krP)
						{
							return match == bIw.Ho.smn ? EGb.nvD : EGb.soo;
						}
					}
				}
				finally
				{
					if (columns != null)
					{
						((IDisposable)columns).Dispose();
					}
				}
			}
			if (item is ERw)
			{
				return EGb.smO;
			}
			if (statement is ERm)
			{
				ERm query = (ERm)statement;
				if ((object)query.N() == item)
				{
					return EGb.slX;
				}
				if ((object)query.B() == item)
				{
					return EGb.zmP;
				}
				match = Locate(query.Pv(), item);
				if (match != bIw.Ho.krP)
				{
					return match == bIw.Ho.smn ? EGb.smO : EGb.soo;
				}
				EIT<EID> groups = query.Ph();
				if (groups != null)
				{
					EIS<EID> iterator = groups.Q();
					try
					{
						while (iterator.MoveNext())
						{
							if (V(iterator.Current, item) != bIw.Ho.krP)
							{
								return EGb.soo;
							}
						}
					}
					finally
					{
						if (iterator != null)
						{
							((IDisposable)iterator).Dispose();
						}
					}
				}
			}
			if (statement is ERV)
			{
				ERV view = (ERV)statement;
				if ((object)view.N() == item)
				{
					return EGb.slX;
				}
				if ((object)view.B() == item)
				{
					return EGb.zmP;
				}
				match = Locate(view.Pv(), item);
				if (match != bIw.Ho.krP)
				{
					return match == bIw.Ho.smn ? EGb.smO : EGb.soo;
				}
			}
			return EGb.veI;
		}
		/// <summary>
		/// Re-runs Categorize on each listed item and also files it under any lower category found;
		/// the item stays in its original list. Because found must be below category, U never
		/// writes to the list being enumerated.
		/// </summary>
		private void Reclassify(EGb category)
		{
			EDh<object> items = categories.D(category);
			if (items == null)
			{
				return;
			}
			bZl<object> iterator = items.R();
			try
			{
				while (iterator.MoveNext())
				{
					object item = iterator.Current;
					EGb found = Categorize(item);
					if (found < category)
					{
						U(item, found);
					}
				}
			}
			finally
			{
				if (iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}
		}
		/// <summary>
		/// Returns the first match among the orderings' M expressions, or krP when orderings are
		/// null or none match.
		/// </summary>
		private bIw.Ho Locate(EIT<ERw> orderings, object item)
		{
			if (orderings != null)
			{
				EIS<ERw> iterator = orderings.Q();
				try
				{
					while (iterator.MoveNext())
					{
						bIw.Ho match = V(iterator.Current.M(), item);
						if (match != bIw.Ho.krP)
						{
							return match;
						}
					}
				}
				finally
				{
					if (iterator != null)
					{
						((IDisposable)iterator).Dispose();
					}
				}
			}
			return bIw.Ho.krP;
		}
		private bnh Build(boZ builder, bJE input)
		{
			bnh plan = builder.x(input);
			return plan;
		}
		private void Release(bnh plan)
		{
		}
		/// <summary>
		/// Gives veL when level lies above the category and kro when below. At the level itself,
		/// only a non-empty list for a category other than slX and zmP gives sbf; a missing or
		/// empty list gives kro.
		/// </summary>
		private bIw.Hv StateOf(EGb category)
		{
			if (level == category)
			{
				EDh<object> items = f(category);
				if (items == null)
				{
					return bIw.Hv.kro;
				}
				if (items.Xb() <= 0 || category == EGb.slX || category == EGb.zmP)
				{
					return bIw.Hv.kro;
				}
				return bIw.Hv.sbf;
			}
			return level > category ? bIw.Hv.veL : bIw.Hv.kro;
		}
		/// <summary>
		/// Returns krP when item does not occur in expression, smn when it occurs outside any
		/// aggregate call, and veK when it is an aggregate call or lies anywhere in one's
		/// arguments. Descends through EIl, EIu, EIy, EoX and ERX children, returning the first
		/// non-krP result, left side first.
		/// </summary>
		public static bIw.Ho V(EID expression, object item)
		{
			if (expression == null)
			{
				return bIw.Ho.krP;
			}
			if (item == (object)expression)
			{
				bool isAggregate = expression is EoX && boJ.B(((EIJ)(EoX)expression).K());
				return isAggregate ? bIw.Ho.veK : bIw.Ho.smn;
			}
			if (expression is EIl)
			{
				EIl binary = (EIl)expression;
				bIw.Ho match = V(binary.N(), item);
				if (match != bIw.Ho.krP)
				{
					return match;
				}
				return V(binary.Y(), item);
			}
			if (expression is EIu)
			{
				EIu pair = (EIu)expression;
				bIw.Ho match = V(pair.e(), item);
				if (match != bIw.Ho.krP)
				{
					return match;
				}
				return V(pair.s(), item);
			}
			if (expression is EIy)
			{
				return V(((EIy)expression).V(), item);
			}
			if (expression is EoX)
			{
				EoX call = (EoX)expression;
				bool isAggregate = boJ.B(((EIJ)call).K());
				EIS<EID> arguments = call.Y().Q();
				try
				{
					while (arguments.MoveNext())
					{
						bIw.Ho match = V(arguments.Current, item);
						if (match != bIw.Ho.krP)
						{
							return isAggregate ? bIw.Ho.veK : match;
						}
					}
				}
				finally
				{
					if (arguments != null)
					{
						((IDisposable)arguments).Dispose();
					}
				}
				return bIw.Ho.krP;
			}
			if (expression is ERX)
			{
				ERX nested = (ERX)expression;
				bIw.Ho match = V(nested.x(), item);
				if (match != bIw.Ho.krP)
				{
					return match;
				}
				match = V(nested.U(), item);
				if (match != bIw.Ho.krP)
				{
					return match;
				}
			}
			return bIw.Ho.krP;
		}
		public bool B()
		{
			bool result = hasCategories;
			return result;
		}
		/// <summary>
		/// Without source categories, true only for mode skY, no slX items and a count of zero or
		/// less; otherwise true when level lies above slX.
		/// </summary>
		public bool a(int count)
		{
			if (!hasCategories)
			{
				EDh<object> items = f(EGb.slX);
				bool isEmpty = items == null || items.Xb() == 0;
				return isEmpty && mode == EGS.skY && !(count > 0);
			}
			return StateOf(EGb.slX) == bIw.Hv.veL;
		}
		public bool N()
		{
			bool result = StateOf(EGb.zmP) == bIw.Hv.veL;
			return result;
		}
		/// <summary>
		/// True at once when level lies above smO; false for mode kov, when ela's state is kro, or
		/// when smO, soo, skT or kuS hold items. With source categories that is enough; otherwise
		/// it also needs an ERm with Pn false, no condition, no groups, at least one ordering, and
		/// a present N or B whose slX or zmP list holds items.
		/// </summary>
		public bool M()
		{
			if (StateOf(EGb.smO) == bIw.Hv.veL)
			{
				return true;
			}
			if (mode == EGS.kov)
			{
				return false;
			}
			if (StateOf(EGb.ela) == bIw.Hv.kro)
			{
				return false;
			}
			if (HasItems(EGb.smO) || HasItems(EGb.soo) || HasItems(EGb.skT) || HasItems(EGb.kuS))
			{
				return false;
			}
			if (hasCategories)
			{
				return true;
			}
			if (!(statement is ERm))
			{
				return false;
			}
			ERm query = (ERm)statement;
			if (query.Pn())
			{
				return false;
			}
			EIq condition = query.i();
			if (condition != null)
			{
				return false;
			}
			EIT<EID> groups = query.Ph();
			if (groups != null && groups.M() > 0)
			{
				return false;
			}
			EIT<ERw> orderings = query.Pv();
			if (orderings == null || orderings.M() == 0)
			{
				return false;
			}
			EID first = query.N();
			if (first != null && HasItems(EGb.slX))
			{
				return true;
			}
			EID second = query.B();
			if (second != null && HasItems(EGb.zmP))
			{
				return true;
			}
			return false;
		}
		private bool HasItems(EGb category)
		{
			EDh<object> items = f(category);
			return items != null && items.Xb() > 0;
		}
		/// <summary>
		/// True when level lies above ela, or is ela with a non-empty ela list.
		/// </summary>
		public bool R()
		{
			bool result = StateOf(EGb.ela) != bIw.Hv.kro;
			return result;
		}
		public EDh<object> f(EGb category)
		{
			EDh<object> items = categories.ContainsKey(category) ? categories.D(category) : null;
			return items;
		}
		public EGS a()
		{
			EGS result = mode;
			return result;
		}
		public EnZ t()
		{
			EnZ result = statement;
			return result;
		}
		public EGb c()
		{
			EGb result = level;
			return result;
		}
		/// <summary>
		/// Returns the L result of the first builder that yields a plan: bRc, bRE, bRa and bRP
		/// always; then, only with source categories, bRo when the request's R is a bol, and last
		/// bRb with the strategy bIS.c picks for the current level. Null when none yields one.
		/// </summary>
		public chI H(cnu request, EGw target, int count, bJE input, cnX factory)
		{
			bnh plan = null;
			try
			{
				ERR source = request.mC().M().a();
				cmI context = factory.JS(source);
				boZ builder = new bRc(request, context);
				plan = Build(builder, input);
				if (plan != null)
				{
					return plan.L(target, count);
				}
				builder = new bRE(request, context);
				plan = Build(builder, input);
				if (plan != null)
				{
					return plan.L(target, count);
				}
				builder = new bRa(request, context);
				plan = Build(builder, input);
				if (plan != null)
				{
					return plan.L(target, count);
				}
				builder = new bRP(request, context);
				plan = Build(builder, input);
				if (plan != null)
				{
					return plan.L(target, count);
				}
				if (!hasCategories)
				{
					return null;
				}
				if (request.mC().M().R() is bol)
				{
					builder = new bRo(request, context, this);
					plan = Build(builder, input);
					if (plan != null)
					{
						return plan.L(target, count);
					}
				}
				bIS strategy = bIS.c(this);
				builder = new bRb(strategy, request, context);
				plan = Build(builder, input);
				if (plan != null)
				{
					return plan.L(target, count);
				}
				return null;
			}
			finally
			{
				// Runs on every exit, exceptions included, with whichever plan was built last.
				Release(plan);
			}
		}
		public object N(Enf key)
		{
			if (options == null || !options.ContainsKey(key))
			{
				return null;
			}
			return options.D(key);
		}
		public bnS K()
		{
			bnS result = support;
			return result;
		}
		public bJX D()
		{
			bJX result = settings;
			return result;
		}
		public cnX Q()
		{
			cnX result = provider;
			return result;
		}
	}
}
