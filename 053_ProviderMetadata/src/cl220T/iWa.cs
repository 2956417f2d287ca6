using System;
using System.Data.Common;


using evdefen.solrolin;

using System.Security;


namespace cl220T {
	internal partial class iWa {
		private JuZ statement;
		private bool hasTermMap = false;
		private iga<object, object> parameterValues = null;
		private iuC contextHelper;
		private ibk options;
		private Hud context;
		public iWa(JuZ statement, Hud context, ibk options) {
			this.statement = statement;
			this.contextHelper = new iuC(context);
			this.options = options;
			this.context = context;
		}
 		/// <summary>
 		/// Only UpdateLevel changes this, and only downward, so the level never compares above
 		/// SelectClauseDistinct.
 		/// </summary>
 		private Jni level = Jni.SelectClauseDistinct;
 		private iga<Jni, Jmg<object>> terms = new iga<Jni, Jmg<object>>();
 		private JnC mode = JnC.Auto;
 		/// <summary>
 		/// Replaces terms, mode and parameter values, so it must run before the queries below. With
 		/// no supplied map, Auto mode, or OnlyAllowed with no items, forces a search term; any
 		/// other mode seeds an empty LimitTerm list instead, so that key still counts toward the
 		/// level.
 		/// </summary>
 		internal void I(JJQ source, bool addSearchTerm) {
 			terms = source.vt();
 			Jmg<object> items = source.vM();
 			mode = source.vW();
 			parameterValues = source.va();
 			hasTermMap = !(terms == null);
 			if(!hasTermMap) {
 				terms = new iga<Jni, Jmg<object>>();
 				if(mode == JnC.Auto || (mode == JnC.OnlyAllowed && items == null)) {
 					addSearchTerm = true;
 				}
 				else {
 					terms.g(Jni.LimitTerm, new Jmg<object>());
 				}
 			}
 			// The JJY.ebq marker is added only when no SearchTerm list exists yet, even if the map
 			// came from the source.
 			if(addSearchTerm && !terms.ContainsKey(Jni.SearchTerm)) {
 				Jmg<object> searchTerms = new Jmg<object>();
 				searchTerms.Add(JJY.ebq);
 				terms.g(Jni.SearchTerm, searchTerms);
 			}
 			AddTerms(items);
 			// Only a supplied map is rechecked: an item in the SelectColumnsTerm or JoinOnAndTerm
 			// list is copied to the list Classify now picks when that key compares lower, and it
 			// also stays in its old list.
 			if(hasTermMap) {
 				Reclassify(Jni.SelectColumnsTerm);
 				Reclassify(Jni.JoinOnAndTerm);
 			}
 			// Runs after all adds, so empty lists seeded above still pull the level down.
 			this.UpdateLevel();
 		}
 		private void AddTerms(Jmg<object> items) {
 			if(items == null) {
 				return;
 			}
 			iZO<object> enumerator = items.L();
 			try {
 				while (enumerator.MoveNext()) {
 					object item = enumerator.get_Current();
 					Jni found = this.Classify(item);
 					this.F(item, found);
 				}
 			}
 			finally {
 				if(enumerator != null) {
 					((IDisposable) enumerator).Dispose();
 				}
 			}
 		}
 		/// <summary>
 		/// Creates the list for target on first use, so y returns null only for keys that were
 		/// never added.
 		/// </summary>
 		protected void F(object term, Jni target) {
 			Jmg<object> list = this.y(target);
 			if(list == null) {
 				list = new Jmg<object>();
 				this.terms.g(target, list);
 			}
 			list.Add((object)term);
 		}
 		/// <summary>
 		/// Takes the lowest key in enum order and applies it only if it is lower than the current
 		/// level, so calling this again never raises the level.
 		/// </summary>
 		private void UpdateLevel() {
 			Jni lowest = Jni.SelectClauseDistinct;
 			foreach (Jni key in this.terms.r()) {
 				if(lowest.CompareTo(key) > 0) {
 					lowest = key;
 				}
 			}
 			if(this.level.CompareTo(lowest) > 0) {
 				this.level = lowest;
 			}
 		}
 		/// <summary>
 		/// Checks run in a fixed order and the first hit wins; for example, a term found in the
 		/// statement's MG() expression is SearchTerm even if it also appears in a join or a select
 		/// column. Terms are matched by reference, not by value. Where A reports pd the more
 		/// specific list is chosen, and any other match falls back to FilterOnOrTerm.
 		/// </summary>
 		private Jni Classify(object term) {
 			if(term == JJY.ebq) {
 				return Jni.SearchTerm;
 			}
 			if(term == JJY.ebr) {
 				return Jni.FilterOnOrTerm;
 			}
 			if(iWa.A(this.statement.MG(), term) != iWa.nU.kv) {
 				return Jni.SearchTerm;
 			}
 			if(this.statement is JlS) {
 				nU match = iWa.A(((JlS) this.statement).J(), term);
 				if(match != iWa.nU.kv) {
 					return match == iWa.nU.pd ? Jni.JoinOnAndTerm : Jni.FilterOnOrTerm;
 				}
 			}
 			if(term is Jln || term is JWS || term is JWQ) {
 				return Jni.OrderByTerm;
 			}
 			if(term is JXX) {
 				return Jni.CleanAfterTablesRefFilter;
 			}
 			// Walks the chain of joins: each JXX's V() gives the next table reference, whose F()
 			// gives the next join, until F() returns null.
 			JlZ tables = this.statement.fS();
 			JXX join = tables.F();
 			while (join != null) {
 				tables = join.V();
 				if(iWa.A(join.r(), term) != iWa.nU.kv) {
 					return Jni.CleanAfterTablesRefFilter;
 				}
 				join = tables.F();
 			}
 			// A Jlk not found in any earlier check is left Unknown before the column checks.
 			if(term is Jlk) {
 				return Jni.Unknown;
 			}
 			if(term is JWm) {
 				JWC<JWb> columns = this.statement.fZ().g();
 				try {
 					while (columns.MoveNext()) {
 						JWm column = columns.get_Current();
 						nU match = iWa.A(column, term);
 						if(match != iWa.nU.kv) {
 							return match == iWa.nU.pd ? Jni.SelectColumnsTerm : Jni.FilterOnOrTerm;
 						}
 					}
 				}
 				finally {
 					if(columns != null) {
 						((IDisposable) columns).Dispose();
 					}
 				}
 			}
 			if(term is Jla) {
 				return Jni.SelectFunctionsTerm;
 			}
 			// JlS and JlQ get the same having, limit and function checks; only JlS also scans its
 			// grouping columns, where any hit is FilterOnOrTerm.
 			if(this.statement is JlS) {
 				if(((JlS) this.statement).c() == term) {
 					return Jni.HavingConditionTerm;
 				}
 				if(((JlS) this.statement).K() == term) {
 					return Jni.LimitTerm;
 				}
 				nU match = this.FindInFunctions(((JlS) this.statement).MW(), term);
 				if(match != iWa.nU.kv) {
 					return match == iWa.nU.pd ? Jni.SelectFunctionsTerm : Jni.FilterOnOrTerm;
 				}
 				JWd<JWm> grouping = ((JlS) this.statement).Mt();
 				if(grouping != null) {
 					JWC<JWm> groupColumns = grouping.g();
 					try {
 						while (groupColumns.MoveNext()) {
 							JWm column = groupColumns.get_Current();
 							if(iWa.A(column, term) != iWa.nU.kv) {
 								return Jni.FilterOnOrTerm;
 							}
 						}
 					}
 					finally {
 						if(groupColumns != null) {
 							((IDisposable) groupColumns).Dispose();
 						}
 					}
 				}
 			}
 			if(this.statement is JlQ) {
 				if(((JlQ) this.statement).c() == term) {
 					return Jni.HavingConditionTerm;
 				}
 				if(((JlQ) this.statement).K() == term) {
 					return Jni.LimitTerm;
 				}
 				nU match = this.FindInFunctions(((JlQ) this.statement).MW(), term);
 				if(match != iWa.nU.kv) {
 					return match == iWa.nU.pd ? Jni.SelectFunctionsTerm : Jni.FilterOnOrTerm;
 				}
 			}
 			return Jni.Unknown;
 		}
 		/// <summary>
 		/// Adding to another list while iterating this one is allowed because found compares lower
 		/// than current, so it is always a different list.
 		/// </summary>
 		private void Reclassify(Jni current) {
 			Jmg<object> list = this.terms.L(current);
 			if(list == null) {
 				return;
 			}
 			iZO<object> enumerator = list.L();
 			try {
 				while (enumerator.MoveNext()) {
 					object item = enumerator.get_Current();
 					Jni found = this.Classify(item);
 					if(current.CompareTo(found) > 0) {
 						this.F(item, found);
 					}
 				}
 			}
 			finally {
 				if(enumerator != null) {
 					((IDisposable) enumerator).Dispose();
 				}
 			}
 		}
 		/// <summary>
 		/// Returns the first non-kv match among the functions' H() expressions; null or empty
 		/// functions give kv.
 		/// </summary>
 		private nU FindInFunctions(JWd<Jla> functions, object term) {
 			if(functions != null) {
 				JWC<Jla> enumerator = functions.g();
 				try {
 					while (enumerator.MoveNext()) {
 						Jla function = enumerator.get_Current();
 						nU match = iWa.A(function.H(), term);
 						if(match != iWa.nU.kv) {
 							return match;
 						}
 					}
 				}
 				finally {
 					if(enumerator != null) {
 						((IDisposable) enumerator).Dispose();
 					}
 				}
 			}
 			return iWa.nU.kv;
 		}
 		private iug TryBuild(iXZ builder, ibJ request) {
 			iug result = builder.V(request);
 			return result;
 		}
 		private void Release(iug result) {
 		}
 		/// <summary>
 		/// A key equal to the level gives QY only when its list is non-empty and the key is neither
 		/// HavingConditionTerm nor LimitTerm. A key comparing lower than the level gives QZ.
 		/// Anything else, including a level-equal key with a missing or empty list, gives eo.
 		/// </summary>
 		private nJ GetSupport(Jni key) {
 			if(this.level.CompareTo(key) == 0) {
 				Jmg<object> list = this.y(key);
 				if(list == null) {
 					return iWa.nJ.eo;
 				}
 				else {
 					return(list.fa() > 0) && (key != Jni.HavingConditionTerm) && (key != Jni.LimitTerm) ? iWa.nJ.QY : iWa.nJ.eo;
 				}
 			}
 			return this.level.CompareTo(key) > 0 ? iWa.nJ.QZ : iWa.nJ.eo;
 		}
 		/// <summary>
 		/// Searches expression depth-first for term by reference. kv means not found. pd means
 		/// found with no enclosing special call, a call whose L() passes iXb.n. Ja means the term
 		/// is such a call itself or lies anywhere inside one. For JWO and JWY, a match in the first
 		/// child wins over one in the second.
 		/// </summary>
 		public static nU A(JWm expression, object term) {
 			if(expression == null) {
 				return iWa.nU.kv;
 			}
 			if(term == expression) {
 				bool isSpecial = (expression is JXk) && iXb.n(((JXk) expression).L());
 				return isSpecial ? iWa.nU.Ja : iWa.nU.pd;
 			}
 			if(expression is JWO) {
 				JWO binary = (JWO) expression;
 				nU match = iWa.A(binary.Q(), term);
 				if(match != iWa.nU.kv) {
 					return match;
 				}
 				return iWa.A(binary.B(), term);
 			}
 			if(expression is JWY) {
 				JWY pair = (JWY) expression;
 				nU match = iWa.A(pair.H(), term);
 				if(match != iWa.nU.kv) {
 					return match;
 				}
 				return iWa.A(pair.n(), term);
 			}
 			if(expression is JWT) {
 				return iWa.A(((JWT) expression).o(), term);
 			}
 			if(expression is JXk) {
 				JXk call = (JXk) expression;
 				bool isSpecial = iXb.n(call.L());
 				JWC<JWm> arguments = call.B().g();
 				try {
 					while (arguments.MoveNext()) {
 						JWm argument = arguments.get_Current();
 						nU argumentMatch = iWa.A(argument, term);
 						if(argumentMatch != iWa.nU.kv) {
 							return isSpecial ? iWa.nU.Ja : argumentMatch;
 						}
 					}
 				}
 				finally {
 					if(arguments != null) {
 						((IDisposable) arguments).Dispose();
 					}
 				}
 			}
 			if(expression is Jlk) {
 				Jlk grouped = (Jlk) expression;
 				nU match = iWa.A(grouped.Q(), term);
 				if(match != iWa.nU.kv) {
 					return match;
 				}
 				nU repeatMatch = iWa.A(grouped.Q(), term);
 				if(repeatMatch != iWa.nU.kv) {
 					return repeatMatch;
 				}
 			}
 			return iWa.nU.kv;
 		}
 		public bool g() {
 			bool result;
 			result = this.hasTermMap;
 			return result;
 		}
 		/// <summary>
 		/// Without a supplied map, true only when there are no having terms, mode is OnlyAllowed
 		/// and count is zero or less; with one, true when the level compares above
 		/// HavingConditionTerm.
 		/// </summary>
 		public bool x(int count) {
 			bool isEmpty;
 			bool result;
 			if(!this.hasTermMap) {
 				Jmg<object> list = this.y(Jni.HavingConditionTerm);
 				isEmpty = list == null || list.fa() == 0;
 				result = isEmpty && this.mode == JnC.OnlyAllowed && count <= 0;
 			}
 			else {
 				result = this.GetSupport(Jni.HavingConditionTerm) == iWa.nJ.QZ;
 			}
 			return result;
 		}
 		/// <summary>
 		/// True when the level compares above LimitTerm.
 		/// </summary>
 		public bool x() {
 			bool result = this.GetSupport(Jni.LimitTerm) == iWa.nJ.QZ;
 			return result;
 		}
 		/// <summary>
 		/// Order matters: a level above SelectFunctionsTerm answers true at once, while Auto mode
 		/// or an eo search support answers false. After that, any select-function, or-filter, join
 		/// or table-filter term gives false, and a supplied map gives true.
 		/// </summary>
 		public bool H() {
 			if(this.GetSupport(Jni.SelectFunctionsTerm) == iWa.nJ.QZ) {
 				return true;
 			}
 			else if(this.mode == JnC.Auto) {
 				return false;
 			}
 			else if(this.GetSupport(Jni.SearchTerm) == iWa.nJ.eo) {
 				return false;
 			}
 			else {
 				Jmg<object> list = this.y(Jni.SelectFunctionsTerm);
 				if(list != null && list.fa() > 0) {
 					return false;
 				}
 				list = this.y(Jni.FilterOnOrTerm);
 				if(list != null && list.fa() > 0) {
 					return false;
 				}
 				list = this.y(Jni.JoinOnAndTerm);
 				if(list != null && list.fa() > 0) {
 					return false;
 				}
 				list = this.y(Jni.CleanAfterTablesRefFilter);
 				if(list != null && list.fa() > 0) {
 					return false;
 				}
 				if(this.hasTermMap) {
 					return true;
 				}
 				else if(!(this.statement is JlS)) {
 					return false;
 				}
 				else {
 					JlS select = (JlS) this.statement;
 					if(select.MR()) {
 						return false;
 					}
 					JWr condition = select.J();
 					if(condition != null) {
 						return false;
 					}
 					JWd<JWm> grouping = select.Mt();
 					if(grouping != null && grouping.s() > 0) {
 						return false;
 					}
 					JWd<Jla> functions = select.MW();
 					if(functions == null || functions.s() == 0) {
 						return false;
 					}
 					JWm having = select.c();
 					if(having != null) {
 						list = this.y(Jni.HavingConditionTerm);
 						if(list != null && list.fa() > 0) {
 							return true;
 						}
 					}
 					JWm limit = select.K();
 					if(limit != null) {
 						list = this.y(Jni.LimitTerm);
 						if(list != null && list.fa() > 0) {
 							return true;
 						}
 					}
 					return false;
 				}
 			}
 		}
 		/// <summary>
 		/// True unless GetSupport reports eo for SearchTerm.
 		/// </summary>
 		public bool c() {
 			bool result = this.GetSupport(Jni.SearchTerm) != iWa.nJ.eo;
 			return result;
 		}
 		/// <summary>
 		/// Returns null, not an empty list, for a key never added, which is why callers test both
 		/// null and fa() &gt; 0.
 		/// </summary>
 		public Jmg<object> y(Jni key) {
 			Jmg<object> list = this.terms.ContainsKey((object) key) ? this.terms.L(key) : null;
 			return list;
 		}
 		public JnC L() {
 			JnC result = this.mode;
 			return result;
 		}
 		public JuZ B() {
 			JuZ result = this.statement;
 			return result;
 		}
 		public Jni d() {
 			Jni result = this.level;
 			return result;
 		}
 		/// <summary>
 		/// Builders are tried in a fixed order, and the first non-null result is converted with
 		/// Q(target, count). The first four need only the query and schema. Without a supplied term
 		/// map the method stops after them and returns null. ilX is tried only when the query's s()
 		/// is an iXO, and the last attempt is ili, wrapping the strategy that iWC.T picks for the
 		/// current level.
 		/// </summary>
 		public HgX c(HuQ query, Jna target, int count, ibJ request, Hud ctx) {
 			iug result = null;
 			try {
 				Jll table = query.iD().d().m();
 				HSX schema = ctx.hq(table);
 				iXZ builder = new ilH(query, schema);
 				result = this.TryBuild(builder, request);
 				if(result != null) {
 					return result.Q(target, count);
 				}
 				builder = new ilJ(query, schema);
 				result = this.TryBuild(builder, request);
 				if(result != null) {
 					return result.Q(target, count);
 				}
 				builder = new ilV(query, schema);
 				result = this.TryBuild(builder, request);
 				if(result != null) {
 					return result.Q(target, count);
 				}
 				builder = new ilf(query, schema);
 				result = this.TryBuild(builder, request);
 				if(result != null) {
 					return result.Q(target, count);
 				}
 				if(!this.hasTermMap) {
 					return null;
 				}
 				if(query.iD().d().s() is iXO) {
 					builder = new ilX(query, schema, this);
 					result = this.TryBuild(builder, request);
 					if(result != null) {
 						return result.Q(target, count);
 					}
 				}
 				iWC strategy = iWC.T(this);
 				builder = new ili(strategy, query, schema);
 				result = this.TryBuild(builder, request);
 				if(result != null) {
 					return result.Q(target, count);
 				}
 				return null;
 			}
 			finally {
 				this.Release(result);
 			}
 		}
 		/// <summary>
 		/// Looks up a value in the parameter map loaded by I; a missing map or key gives null.
 		/// </summary>
 		public object r(JuP key) {
 			if(this.parameterValues != null && this.parameterValues.ContainsKey((object) key)) {
 				return this.parameterValues.L(key);
 			}
 			return null;
 		}
 		public iuC I() {
 			iuC result = this.contextHelper;
 			return result;
 		}
 		public ibk s() {
 			ibk result = this.options;
 			return result;
 		}
 		public Hud K() {
 			Hud result = this.context;
 			return result;
 		}
 	}
}
