/*
 * Holds per-query state for a rewrite pass: settings read once from the foU context, lazily built
 * contexts, handlers, a parameter list, a row limit and an ordered cache of fNE variables. dY
 * decides whether the stored limit still applies to the current query. ov finds a parameter by
 * comparing names after a leading '@' or '?' has gone through DDE.vj. The nested cache keeps
 * insertion order, so ResolveFrom can walk its entries from first to last.
 */
using System;
using System.Collections.Generic;

namespace jwo230I {
	internal class fUN : fRc {
		public static void g(int level, string message, wD logger) {
			logger.L(level, (wz) qI.z.n("EM"), message, new object[0]);
		}
		/// <summary>
		/// b is g with the level fixed at 6.
		/// </summary>
		public static void b(string message, wD logger) {
			g(6, message, logger);
		}

		private sealed class VariableCache {
			public void Put(ENw key, fNE cachedVar) {
				// A key is appended to the order list only the first time it is seen; a later Put
				// replaces the value but keeps the key's original position.
				if (!this.entries.ContainsKey(key)) {
					keys.Add(key);
				}
				this.entries.xK(key, cachedVar);
			}
			/// <summary>
			/// Walks the entries from index onward. If an entry's Q(false) succeeds, the walk stops
			/// there. Otherwise it recurses to the next entry and, if that succeeds, calls Q(true)
			/// on this one. With three entries where only the last accepts Q(false), entry 2
			/// succeeds, and then entry 1 and entry 0 each get Q(true). Past the last key it
			/// returns false. Recursion depth grows with the number of keys.
			/// </summary>
			public bool ResolveFrom(int index) {
				bool returnV;
				if (index >= keys.cE()) {
					returnV = false;
				} else {
					ENw key = keys.vw(index);
					fNE cachedVar = this.entries.t(key);
					if (cachedVar.Q(false)) {
						returnV = true;
					} else {
						if (ResolveFrom(index + 1)) {
							cachedVar.Q(true);
							returnV = true;
						} else {
							returnV = false;
						}
					}
				}
				return returnV;
			}
			/// <summary>
			/// Stops at the first entry whose dL() is true.
			/// </summary>
			public bool AnyChanged() {
				bool returnIF = false;
				using (Dfl<ENw> it = keys.I()) {
					while (it.MoveNext()) {
						ENw current = it.get_Current();
						fNE cachedVar = this.entries.t(current);
						if (cachedVar.dL()) {
							returnIF = true;
							break;
						}
					}
				}
				return returnIF;
			}

			private fgH<ENw, fNE> entries = new fgH<ENw, fNE>();
			private Egx<ENw> keys = new Egx<ENw>();
		}

		private foU queryContext;
		private fII parameters;
		private fUY owner;

		private int limit;

		private HashSet<ENq> processedTables;
		private fgY schema;
		private ENq baseTable;

		private bool engineOption;
		private bool flagged;

		private fcg columnHandler;
		private fco functionHandler;

		private of settings;

		private Ezc primaryScope;
		private Ezc secondaryScope;
		private bool caseSensitive;

		private fUN.VariableCache cache;

		private zY primaryContext;
		private zY secondaryContext;

		public fUN(foU context, int limitValue, fUY ownerPass) {
			queryContext = context;
			this.owner = ownerPass;
			parameters = context.Gw();
			limit = limitValue;
			schema = context.dA();
			baseTable = context.dx();

			columnHandler = new fcx.MF(this);
			functionHandler = new fcR.MQ(this);

			settings = (of) context.GB();

			engineOption = settings.qu((EzH) 176, false);
			caseSensitive = settings.ir("QueryEngineCaseSensitive", false);
			this.primaryScope = new fvq(settings.AZ());
			secondaryScope = new fvq(settings.Gm());
		}

		public of dw() {
			return settings;
		}
		public zY oc(bool primary) {
			if (primary) {
				if (primaryContext == null) {
					primaryContext = settings.AZ().b();
				}
				return primaryContext;
			}
			if (secondaryContext == null) {
				secondaryContext = settings.Gm().b();
			}
			return secondaryContext;
		}
		public Ezc os(bool primary) {
			return primary ? this.primaryScope : secondaryScope;
		}
		public bool Kq() {
			return engineOption;
		}
		public bool KP() {
			return flagged;
		}
		public void oE(bool value) {
			flagged = value;
		}
		/// <summary>
		/// The cache is created on the first Put, so KF and Kv return false until something has
		/// been put.
		/// </summary>
		public void Pq(ENw key, fNE cachedVar) {
			if (this.cache == null) {
				this.cache = new fUN.VariableCache();
			}
			this.cache.Put(key, cachedVar);
		}
		public bool KF() {
			return this.cache != null && this.cache.ResolveFrom(0);
		}
		public bool Kv() {
			return this.cache != null && this.cache.AnyChanged();
		}
		public fcg KA() {
			return columnHandler;
		}
		public fco KG() {
			return functionHandler;
		}
		/// <summary>
		/// True when the QueryEngineCaseSensitive setting is false, which is also its default.
		/// </summary>
		public bool Kx() {
			return this.caseSensitive == false;
		}
		public fUY dr() {
			return this.owner;
		}
		public fII dN() {
			return parameters;
		}
		/// <summary>
		/// Returns zero, or a limit accepted by MU.V, as is. A limit accepted by MU.J drops to 0
		/// when the current query has cw(), cN() or b(), any ss() or sv() entries, or an EcR column
		/// whose X() passes fNH.t.
		/// </summary>
		public int dY() {
			ENI query;
			if (limit == 0 || MU.V(limit)) {
				return limit;
			}
			if (MU.J(limit)) {
				query = queryContext.GT().H().f();
				if (query.cw() != null || query.cN() || query.b() || query.ss().f() > 0 || (query.sv().f() > 0)) {
					return 0;
				}
				using (ERR<ERN> columns = query.cT().J()) {
					while (columns.MoveNext()) {
						ERN column = columns.get_Current();
						if (column is EcR && fNH.t(column.X())) {
							return 0;
						}
					}
				}
			}
			return limit;
		}
		public fgY dh() {
			return schema;
		}
		public ENq dZ() {
			return baseTable;
		}
		public fcY Km() {
			return owner.C();
		}
		public fol Ku() {
			return owner.y();
		}
		public HashSet<ENq> Ki() {
			return processedTables;
		}
		public void oL(HashSet<ENq> tables) {
			processedTables = tables;
		}
		public foU dT() {
			return queryContext;
		}
		/// <summary>
		/// With no parameters assigned, a limit accepted by MU.V yields a new Ezz built from name,
		/// 16 and "0"; any other limit makes the lookup throw.
		/// </summary>
		public Ezz ov(string name) {
			fII assigned = dN();
			if (assigned == null || assigned.get_Count() == 0) {
				if (MU.V(limit)) {
					return new Ezz(name, 16, "0");
				} else {
					throw new Exception("Parameters not assigned");
				}
			} else {
				// name must be non-empty, since name[0] throws otherwise. A lone "?" is left as
				// is, while "@x" or "?x" goes through DDE.vj(name, 1). Each stored name is treated
				// the same way before flT.V compares the two.
				if (name[0] == '@' || (name[0] == '?' && name.Length > 1)) {
					name = DDE.vj(name, 1);
				}
				using (var it = assigned.J()) {
					while (it.MoveNext()) {
						Ezz current = it.get_Current();
						string parameterName = current.e();
						if (parameterName[0] == '@' || (parameterName[0] == '?' && parameterName.Length > 1)) {
							parameterName = DDE.vj(parameterName, 1);
						}
						if (flT.V(name, parameterName)) {
							return current;
						}
					}
				}
				// The first match wins; if no name matches, the lookup throws.
				throw new Exception("Parameter '" + name + "' not found");
			}
		}
	}
}
