/*
 * Decides which parts of a query can be handed to the server, using a KGd query builder made from
 * the current statement and its table's schema.
 */
using System;

using MelmeTro;
using XMLSchema;
using RSBCommons40m;
using RSBCommons40i;

namespace bn200L {
	internal class KGT : lH {
		private KGd queryBuilder;

		protected internal System.Exception L = null;

		/// <summary>
		/// Runs base.av under a lock so that L belongs to one call at a time; any exception stored
		/// in L while the base call runs, such as one from building the query builder in aG, is
		/// rethrown afterwards.
		/// </summary>
		public override lG av(bSv m) {
			lock (this) {
				L = null;
				var r = base.av(m);

				if (L != null) {
					throw L;
				}

				return r;
			}
		}

		protected internal override lG aG(bdz m) {
			try {
				A();
			} catch (Exception ex) {
				L = ex;
			}

			lG s = base.aG(m);
			return s;
		}

		public void A() {
			queryBuilder = new KGd(N.s().Q(), JG.pp(bhz, N.s().Q().K()));
		}

		/// <summary>
		/// Reports whether the filter can be sent: d returns true for untranslatable nodes, so its
		/// result is negated, and a missing builder or a vd error means the filter cannot be sent.
		/// </summary>
		protected internal override bool ar(bFN m) {
			if (queryBuilder == null) {
				return false;
			}

			try {
				return !queryBuilder.d(m, new iOT(), null, false);
			} catch (vd) {
				return false;
			}
		}

		protected internal override bool aJ(bdw m) {
			if (queryBuilder == null) {
				return false;
			}

			try {
				return queryBuilder.j(N.s().Q());
			} catch (vd) {
				return false;
			}
		}
	}
}
