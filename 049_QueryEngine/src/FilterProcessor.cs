/*
 * Walks the filter expression returned by Root.bx(). Conditions the columns can take are kept in
 * AcceptedFilters, keyed by lower-cased display name. Other subtrees and leaves are recorded in
 * Rejected for client-side evaluation. ProcessFilters runs in this order: the filter visit, the
 * projection hook, then the filter-root, node and sort hooks (only for a ColumnSource root), then
 * BuildColumnConditions and finally OnProcessed. The filteredNames set is shared by every visit
 * and cleared before each pass, so a column can take at most one condition per pass. The static
 * ToColumnList methods turn a collection of conditions into a command string through ColumnBinder.
 */
using System;
using System.Data;
using dlb211e;
namespace QueryEngine{
	internal class FilterProcessor : IFilterHandler
	{
		protected internal IQueryNode Root;
		
		protected internal CommandKind Configuration;
		
		protected internal ColumnCollection2 Resolver;
		
		protected internal CacheKey Output;

        /// <summary>
        /// Conditions accepted by TryAddCondition, keyed by the lower-cased display name.
        /// GetMatches returns this collection.
        /// </summary>
        protected internal HeaderCollection AcceptedFilters = new HeaderCollection();

        /// <summary>
        /// Conditions built from projected column expressions by BuildColumnConditions, keyed the
        /// same way as AcceptedFilters.
        /// </summary>
        protected internal HeaderCollection ConditionsByName = new HeaderCollection();
		
		protected internal string Label = "";

        /// <summary>
        /// Nothing in this class clears this list, so rejections from ProcessFilters and every
        /// TryMatch call build up in it.
        /// </summary>
        protected internal TypedList<RejectedFilter> Rejected = new TypedList<RejectedFilter>();
		/// <summary>
		/// Lower-cased display names accepted in the current pass. When HashSet.Add returns false
		/// for a name, a second condition on that column is refused.
		/// </summary>
		private readonly System.Collections.Generic.HashSet<string> filteredNames = new System.Collections.Generic.HashSet<string>();
		
		public FilterProcessor(IQueryNode v, ColumnCollection2 y)
		{
			Root = v;
			Resolver = y;
		}
		public virtual void ProcessFilters()
		{
			// The visit's return value and the list passed to it are discarded. Its effect is what
			// it adds to AcceptedFilters and Rejected.
			if(Root.bx() != null){
                TypedList<FilterCondition> v_y = new TypedList<FilterCondition>();
				filteredNames.Clear();
				VisitFilter(Root.bx(), v_y, false);
			}
			ProcessColumns();
			// The hooks below are reached only for ColumnSource roots. In this class each of them
			// accepts everything.
			if(Root is ColumnSource){
				if(((ColumnSource) Root).v() != null){
					AcceptFilterRoot(((ColumnSource) Root).v());
				}
				if(((ColumnSource) Root).a() != null){
					AcceptNode(((ColumnSource) Root).a());
				}
				if(((ColumnSource) Root).wG() != null){
					// Each sort item is offered to AcceptSort, and the enumerator is disposed in
					// the finally block even if a hook throws.
					ItemSequence<OrderItem> i_z = ((ColumnSource) Root).wG().n();
					try
					{
						while (i_z.MoveNext())
						{
							AcceptSort(i_z.get_Current());
						}
					}
					finally
					{
						if (i_z != null)
							((IDisposable)i_z).Dispose();
					}
				}
			}
			BuildColumnConditions();
			OnProcessed();
		}
		protected internal virtual void OnProcessed()
		{
		}
		/// <summary>
		/// For each projected column whose expression ColumnBinder.xk binds to a non-null value,
		/// this builds a condition named after the resolved column's display name, normalizes its
		/// value and files it under the lower-cased name.
		/// </summary>
		protected internal virtual void BuildColumnConditions()
		{
            if (Root.bF() == null)
                return;
            
            var enumerator = Root.bF().n();
            try
            {
                while(enumerator.MoveNext())
                {
                    ColumnBase f = enumerator.get_Current();
                    
                    FOw i_AA = new FOw();
                    // A column with no expression is skipped; later columns still get a condition.
                    if (f.bU() == null)
                        continue;
                    ColumnBinder.xk((ColumnRef)f.bU(), i_AA);
                    if (i_AA.x == null)
                        continue;
                    FilterCondition i_BA = new FilterCondition();
                    // The column is looked up by the projection's h() name. The display name comes
                    // from the metadata, not from the projection.
                    ColumnMetadata i_CA = Resolver.GetColumnByName(f.h());
                    i_BA.SetName(i_CA.GetDisplayName());
                    i_BA.SetTarget(i_CA);
                    i_BA.SetValue(i_AA.x);
                    NormalizeCondition(i_BA);
                    ConditionsByName.C(i_BA.GetName().ToLower(), i_BA);
                }
            }
            finally
            {
                if (enumerator != null)
                    ((IDisposable)enumerator).Dispose();
            }
		}
		/// <summary>
		/// Only columns whose precision is 5 or 6 are changed: a non-null value is reparsed with
		/// DateTimeValue.W and replaced by its string form. Any other value, including null, is
		/// stored back unchanged.
		/// </summary>
		public virtual void NormalizeCondition(FilterCondition v_DA)
		{
			String i_EA = v_DA.GetValue();
			int i_FA = v_DA.GetTarget().GetPrecision();
			if(i_EA != null && (i_FA == 5 || i_FA == 6))
			{
				i_EA = DateTimeValue.W(i_EA, false, true).ToString();
			}
			v_DA.SetValue(i_EA);
		}
		/// <summary>
		/// Offers each projected column to AcceptProjection. The return values are ignored.
		/// </summary>
		public virtual void ProcessColumns()
		{
            if(Root.bF()==null)
                return;
            var enumerator = Root.bF().n();
            try
            {
                while (enumerator.MoveNext())
                {
                    AcceptProjection(enumerator.get_Current());
                }
            }
            finally
            {
                if (enumerator != null)
                    ((IDisposable)enumerator).Dispose();
            }
		}
		/// <summary>
		/// Returns true only when every leaf in the subtree was accepted. y_IA marks the subtree as
		/// inside a ConditionWrapper, and TryAddCondition then refuses its leaves.
		/// </summary>
		public virtual bool VisitFilter(ExpressionBase v, TypedList<FilterCondition> v_HA, bool y_IA)
		{
			if(v is BinaryExpression)
			{
				BinaryExpression i_JA = (BinaryExpression) v;
				Connective i_KA = i_JA.a();
                TypedList<FilterCondition> i_LA = new TypedList<FilterCondition>();
                bool i_MA = false;
                bool i_NA = false;
				// Under AND, both sides are visited before the results are combined, so every
				// failing leaf on either side reaches Rejected. The left side fills a fresh list
				// and the right side fills v_HA.
				if(i_KA == Connective.And)
				{
					i_MA = VisitFilter(i_JA.v(), i_LA, y_IA);
					i_NA = VisitFilter(i_JA.t(), v_HA, y_IA);
				}
				else
				{
                    // Any other connective is not pushed down. Its whole subtree is flattened with
                    // a stack and each leaf is rejected. For example, (a = 1 AND b = 2) OR c = 3
                    // rejects all three comparisons, and the result is false because neither flag
                    // was set.
                    ItemStack<ExpressionBase> i_OA = new ItemStack<ExpressionBase>();
					i_OA.M(((BinaryExpression) v).v());
					i_OA.M(((BinaryExpression) v).t());
					while(i_OA.t() > 0)
					{
						ExpressionBase i_PA = i_OA.v();
						if(i_PA is BinaryExpression)
						{
							i_OA.M(((BinaryExpression) i_PA).v());
							i_OA.M(((BinaryExpression) i_PA).t());
						}
						else if(i_PA is ConditionWrapper)
						{
							i_OA.M(((ConditionWrapper) i_PA).GetInner());
						}
						else
						{
                            Rejected.Add(new RejectedFilter(i_PA, ExecutionLevel.Client));
						}
					}
				}
				// This is false for every non-AND connective, since i_MA and i_NA are set only in
				// the AND branch.
				return i_MA && i_NA;
			}
			else if(v is ConditionWrapper)
			{
				// A wrapper passes y_IA = true to everything beneath it, nested ANDs included.
				return VisitFilter(((ConditionWrapper) v).GetInner(), v_HA, true);
			}
			else
			{
				LeafExpression function=(LeafExpression) v;
				if(function.L() is RoutineReference)
				{
					// The routine name is compared in upper case, so contains and Contains both
					// reach VisitContains. Every other routine goes to VisitSpecialOperator, which
					// here returns false without adding to Rejected.
					String i_QA = function.v().ToUpper();
					if(i_QA.Equals("CONTAINS"))
					{
						return VisitContains(function);
					}
					else
					{
						return VisitSpecialOperator(function);
					}
				}
				else
				{
					AtomKind i_SA = function.g();
					
					FOw i_TA = new FOw();
					FOw i_UA = new FOw();
					// IN lists go to TryBindOperator, which returns false in this class and
					// records no rejection.
					if(i_SA == AtomKind.In)
					{
						return TryBindOperator(function, i_TA, i_UA, Resolver, i_SA, "other:internalname", function.u());
					}
					else if(ColumnBinder.R(function, (IRecordHeader) i_TA, (IRecordHeader) i_UA, Resolver, i_SA, "other:internalname"))
					{
						// After ColumnBinder.R succeeds, i_TA supplies the column metadata (k) and
						// the name (x), and i_UA supplies the value (x).
						return AddOrReject(i_SA,i_TA,i_UA,y_IA,v);
					}
					else
					{
                        Rejected.Add(new RejectedFilter(v, ExecutionLevel.Client));
						return false;
					}
				}
			}
		}
		/// <summary>
		/// Virtual. This version binds nothing and returns false.
		/// </summary>
		public virtual bool TryBindOperator(LeafExpression u, FOw k, FOw t, ColumnCollection2 g, AtomKind z, string s, string i)
		{
			bool f = false;
			return f;
		}
		/// <summary>
		/// A condition is accepted only when it is not negated (v_FB), the column's filterable facet
		/// parses as true (false when absent) and its supportedoperators facet allows this operator.
		/// A second condition on the same lower-cased display name is not accepted.
		/// </summary>
		public virtual bool TryAddCondition(AtomKind j, FOw k, FOw v, bool v_FB)
		{
			bool g = true;
			// The checks short-circuit and filteredNames.Add runs last. A name is therefore
			// reserved only once the negation, filterable and operator checks have passed, and a
			// refused condition does not block a later one on the same column.
			if(v_FB || !StringUtil.QX(k.k.GetFacetValue("other:filterable"), false) || !ColumnBinder.xs(k.k.GetFacetValue("other:supportedoperators"), j) || !filteredNames.Add(k.k.GetDisplayName().ToLower()))
			{
				g = false;
			}
			else
			{
                AcceptedFilters.C(k.k.GetDisplayName().ToLower(), new FilterCondition(k.x, v.x, j, k.k));
			}
			return g;
		}
		/// <summary>
		/// When TryAddCondition refuses the condition, the whole expression w is recorded as a
		/// client-level rejection. The method returns TryAddCondition's result.
		/// </summary>
		public virtual bool AddOrReject(AtomKind u, FOw j, FOw l, bool x, ExpressionBase w)
		{
			bool q = TryAddCondition(u, j, l, x);
			if(!q)
			{
                Rejected.Add(new RejectedFilter(w, ExecutionLevel.Client));
			}
			return q;
		}
		public virtual bool VisitSpecialOperator(LeafExpression s)
		{
			bool j = false;
			return j;
		}
		/// <summary>
		/// Requires a ResultColumn as argument 0 and a ColumnRef as argument 1, and rejects
		/// anything else. The column is bound through its other:filtername facet, unlike the
		/// other:internalname facet used for comparisons.
		/// </summary>
		public virtual bool VisitContains(LeafExpression r)
		{
			FOw q = new FOw();
			FOw v = new FOw();
			ColumnList<ExpressionBase> p_FB = ((RoutineReference) r.L()).GetArguments();
            if (!(p_FB.t(0) is ResultColumn) || !(p_FB.t(1) is ColumnRef))
            {
                Rejected.Add(new RejectedFilter(r, ExecutionLevel.Client));
				return false;
			}
			else
			{
				ColumnBinder.J((ResultColumn) p_FB.t(0), (IRecordHeader) q, Resolver, "other:filtername");
				ColumnBinder.xk((ColumnRef) p_FB.t(1), (IRecordHeader) v);
				// StringUtil.QX parses the g() value of r.M(), defaulting to true. A false result
				// is passed on as negation, so TryAddCondition refuses the condition.
				bool i_IB = StringUtil.QX((String) ((ColumnRef) r.M()).g(), true);
				return AddOrReject(AtomKind.Contains, q, v, !i_IB, r);
			}
		}
		/// <summary>
		/// This hook and the filter-root, node and projection hooks below accept everything in this
		/// class, so subclasses decide what to refuse.
		/// </summary>
		public virtual bool AcceptSort(OrderItem v)
		{
			return true;
		}
		public virtual bool AcceptFilterRoot(ExpressionBase v)
		{
			return true;
		}
		public virtual bool AcceptNode(ExpressionBase v)
		{
			return true;
		}
		/// <summary>
		/// Clears filteredNames and then re-runs the full visit from Root.bx(). A SinkException
		/// raised during binding is turned into false.
		/// </summary>
		public virtual bool TryMatch(ExpressionBase k)
		{
			try
			{
				filteredNames.Clear();
                return VisitFilter(Root.bx(), new TypedList<FilterCondition>(), false);
			}
			catch(SinkException)
			{
				return false;
			}
		}
		public virtual bool AcceptProjection(ColumnBase v)
		{
			return true;
		}
        public TypedList<RejectedFilter> GetRejected()
		{
			return Rejected;
		}
		public String GetLabel()
		{
			return Label;
		}
		public HeaderCollection GetMatches()
		{
			return AcceptedFilters;
		}
		public void SetOutput(CacheKey v)
		{
			Output = v;
		}
		public void SetConfig(CommandKind v)
		{
			Configuration = v;
		}
		/// <summary>
		/// ToColumnList(b, aa, v, Fb) reaches ToColumnListCore with x = v, B = false, M = Fb, V =
		/// false and i_PB = false. Each intermediate overload adds one more false default.
		/// </summary>
		public static String ToColumnList(HeaderCollection b, String[] aa, bool v, bool Fb)
		{
			return ToColumnListInternal(b, aa, v, false, Fb);
		}
		public static String ToColumnListInternal(HeaderCollection b, String[] aa, bool L, bool n, bool Fb)
		{
			return ToColumnListWithFlags(b, aa, L, n, Fb, false);
		}
		public static String ToColumnListWithFlags(HeaderCollection v, String[] i_OB, bool R, bool e, bool G, bool V)
		{
			return ToColumnListCore(v, i_OB, R, e, G, V, false);
		}
		/// <summary>
		/// Builds one ProxyDescriptor per condition, renders them with ColumnBinder.g, and
		/// optionally appends ColumnBinder.xu output (M) or prunes v (V).
		/// </summary>
		public static String ToColumnListCore(HeaderCollection v, String[] i_OB, bool x, bool B, bool M, bool V, bool i_PB)
		{
            TypedList<ProxyDescriptor> i_QB = new TypedList<ProxyDescriptor>();
			String[] i_RB;
			AttributeEnumerator i_SB;
			// With i_PB set, the keys are copied into an array sized by v.M() and passed through
			// StringUtil.vf before use. Otherwise they are taken in the enumerator's order.
			if(i_PB)
			{
				i_RB = new String[v.M()];
				AttributeEnumerator e = v.t();
				int u = 0;
				while(e.UK())
				{
					i_RB[u] = (String) e.UH();
					u++;
				}
				i_RB = StringUtil.vf(i_RB);
				foreach (String node in i_RB)
				{
					AddDescriptor(i_QB, B, (FilterCondition) v.M(node));
				}
			}
			else
			{
				i_SB = v.t();
                while (i_SB.UK())
                {
                    FilterCondition writeEntryObj = (FilterCondition)v.M((String)i_SB.UH());
                    AddDescriptor(i_QB, B, writeEntryObj);                    
                }
			}
			String newprecommand = ColumnBinder.g(i_QB, i_OB, B, x);
			// The list is emptied after xu renders it. If V is also set, no key can then match a
			// descriptor, so every key is removed from v.
			if(M)
			{
				newprecommand += ColumnBinder.xu(i_QB, true);
				i_QB = new TypedList<ProxyDescriptor>();
			}
			// Collects every key whose text matches neither a descriptor's Description nor its Key
			// under StringUtil.Qn. These are the keys to remove.
			if(V)
			{
				TypedList<String> i_TB = new TypedList<String>();
				i_SB = v.t();
				while(i_SB.UK())
				{
					bool found = true;
					String i_UB = (String) i_SB.UH();
                    Cursor2<ProxyDescriptor> i_VB = i_QB.CreateEnumerator();
					try
					{
						while(i_VB.MoveNext())
						{
							ProxyDescriptor i_WB = i_VB.get_Current();
							if(StringUtil.Qn(i_UB, i_WB.Description) || StringUtil.Qn(i_UB, i_WB.Key))
							{
								found = false;
								break;
							}
						}
					}
					finally
					{
						((IDisposable)i_VB).Dispose();
					}
					if(found)
					{
						i_TB.Add(i_UB);
					}
				}
                // Removal waits until the key enumeration above has finished, so v is not changed
                // while it is being walked.
                Cursor2<String> writeentrystate = i_TB.CreateEnumerator();
				try
				{
					while(writeentrystate.MoveNext())
					{
						String i_XB = writeentrystate.get_Current();
						v.Remove(i_XB);
					}
				}
				finally
				{
					((IDisposable)writeentrystate).Dispose();
				}
			}
			return newprecommand;
		}
		/// <summary>
		/// A condition without a target column uses its name in both name slots. With a target, the
		/// first slot holds the column's other:internalname facet when i_YB is set and the facet
		/// passes StringUtil.yv, and the condition name otherwise. The display slot then comes from
		/// the column.
		/// </summary>
		private static void AddDescriptor(TypedList<ProxyDescriptor> i_QB, bool i_YB, FilterCondition v)
		{
			if(v.GetTarget() == null)
			{
                i_QB.Add(new ProxyDescriptor(v.GetName(), v.GetValue(), v.GetName(), ""));
			}
			else
			{
				String i_ZB = v.GetName();
				if(i_YB)
				{
					String i_aC = v.GetTarget().GetFacetValue("other:internalname");
					if(!StringUtil.yv(i_aC))
					{
						i_ZB = i_aC;
					}
				}
                i_QB.Add(new ProxyDescriptor(i_ZB, v.GetValue(), v.GetTarget().GetDisplayName(), ""));
			}
		}
	}
}
