/*
 * Splits one query into several copies, each narrowed to a single key value. cm returns null at
 * once when connection.xb() is true, and only works on statements whose w() is kind 1. For those
 * it stores the lowercased source name in U, clears the shared maps, records every comparison into
 * djt through CollectConditions, and lets the subclass fill Y with key columns through mN.
 * SplitByKeys then builds the copies. cm returns null when no copies were made.
 */
using System;
using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	abstract internal class YXI : WWt {
		protected internal tc S;
		protected internal string U;
		public abstract void mN();
		public WJE[] cm(Lz connection, WJE query) {
			if( connection.xb() ) {
				return null;
			}
			S = connection;
			WLc statement = query.n();
			WJE[] result = null;
			if( (statement.w() == (WOp)1) ) {
				U = statement.v().u().ToLower();
				splitQueries.Clear();
				Y.Clear();
				djt.Clear();
				this.CollectConditions((WLc)(statement.VN()));
				// mN runs after djt is filled and before SplitByKeys reads Y, so a subclass can
				// choose key columns from the collected conditions.
				this.mN();
				SplitByKeys(query);
				if( splitQueries.Vd() > 0 ) {
					result = splitQueries.v(typeof(WJE));
					splitQueries.Clear();
				}
				// Both maps are cleared again so that entries from one call do not carry into the
				// next.
				Y.Clear();
				djt.Clear();
			}
			return result;
		}
		protected internal cXs<string, string[]> Y = new cXs<string, string[]>();
		protected internal cXs<string, Ypv> djt = new cXs<string, Ypv>();
		/// <summary>
		/// When above zero, w goes to ME.M and to each YXW as the value count; the default -1 takes
		/// the ME.w path instead.
		/// </summary>
		protected internal int w = -1;
		WhI<WJE> splitQueries = new WhI<WJE>();
		void SplitByKeys(WJE query) {
			WLc statement = query.n();
			if( this.HasKeyColumns(U) ) {
				WgX condition = statement.h().VO();
				if( condition != null ) {
					var keyColumns = Y.f(U);
					var count = keyColumns.Length;
					for( var index = 0; (index < count); ++index ) {
						{
							var keyColumn = keyColumns[index];
							var values = new WhI<string>();
							if( w > 0 ) {
								ME.M(condition, values, keyColumn, w);
							} else {
								ME.w(condition, values, keyColumn);
							}
							if( values.Vd() > 0 ) {
								var enumerator = values.I();
								try {
									while( enumerator.MoveNext() ) {
										var value = enumerator.get_Current();
										try {
											// Each value gets its own rewriter, applied to the
											// result of statement.EU() and not to statement
											// itself, so one value's rewrite is not applied to the
											// next copy.
											var rewriter = new YXW(keyColumn, value, w);
											var copy = statement.EU();
											rewriter.cQ(copy);
											splitQueries.Add(new WJE(copy, 1));
										} catch( global::System.Exception ex ) {
											// Failures are rethrown as Dg with an empty first
											// argument and the text from pf.eF.
											throw new Dg("", pf.eF(ex));
										}
									}
								} finally {
									if( enumerator != null ) {
										((global::System.IDisposable)enumerator).Dispose();
									}
								}
								// Stops after the first key column that yields values, so only one
								// column drives the split. For example, with keys id and code
								// where id yields 3 values, 3 copies are made and code is never
								// examined.
								break;
							}
						}
					}
				}
			}
		}
		bool HasKeyColumns(string table) {
			var found = Y.ContainsKey(table);
			return found;
		}
		/// <summary>
		/// The map-taking YXW constructor puts the walker in collecting mode, so this pass records
		/// conditions into djt without rewriting anything.
		/// </summary>
		void CollectConditions(WLc statement) {
			var collector = new YXW(djt);
			try {
				collector.cQ(statement);
			} catch( global::System.Exception ex ) {
				throw new Dg("", pf.eF(ex));
			}
		}
	}
}
