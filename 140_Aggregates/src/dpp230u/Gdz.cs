/*
 * Rewrites a column list in eb when azp is GEW.vp: GFE items that fail both GXO.m on their i() and
 * IsSupported are replaced by the columns found inside them, and all other items are kept,
 * optionally without duplicates. The constructor reads the statement's table and its GFF and GFU
 * columns once, and eb relies on both. IsSupported decides what to expand, ExpandColumns gathers
 * the columns, and ColumnComparer tells GXO.V whether a column is already in the result.
 */
using dpp230o;

namespace dpp230u {
	internal sealed class Gdz : lB {
		private readonly sn checker;
		private readonly GXr table;
		private readonly GTh statement;
		/// <summary>
		/// Filled once by CollectColumns, in statement order; ExpandColumns maps expanded columns
		/// against it through Gmz.q.
		/// </summary>
		private GOn<GOT> selectColumns;
		private readonly bool removeDuplicates;
		/// <summary>
		/// Shared by all items: SetCurrent must run before each GXO.V call because Gb compares
		/// against the last column set.
		/// </summary>
		private readonly ColumnComparer<GOT> comparer = new ColumnComparer<GOT>();

		public Gdz(sn checker, GTh statement, bool removeDuplicates) {
			this.checker = checker;
			this.statement = statement;
			table = this.statement.J().oM();
			this.removeDuplicates = removeDuplicates;
			CollectColumns();
		}

		/// <summary>
		/// Defaults removeDuplicates to true.
		/// </summary>
		public Gdz(sn checker, GTh statement) : this(checker, statement, true) { }

		private void CollectColumns() {
			selectColumns = new GOn<GOT>();
			using (GOE<GOT> items = statement.J().oS().T()) {
				while (items.MoveNext()) {
					GOT item = items.Current;
					if (item is GFF) {
						selectColumns.Add(item);
					} else if (item is GFU) {
						selectColumns.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Only a GFE node rejected by checker.KM for this table makes the result false, and that
		/// false spreads up through GTq, GOz, GFB and GFG parents; e.g. a GOz with such a GFE on
		/// the left and a GXs on the right gives false.
		/// </summary>
		private bool IsSupported(GOF expression, sn checker) {
			bool supported;
			if (expression is GFF) {
				supported = true;
			} else if (expression is GFU) {
				supported = true;
			} else if (expression is GXs) {
				supported = true;
			} else if (expression is GTq) {
				GTq wrapper = (GTq) expression;
				GTE pair = (GTE) wrapper.Pe();
				supported = IsSupported(pair.d(), checker) && IsSupported(pair.E(), checker);
			} else if (expression is GOz) {
				GOz binary = (GOz) expression;
				supported = IsSupported(binary.U(), checker) && IsSupported(binary.H(), checker);
			} else if (expression is GFB) {
				GFB unary = (GFB) expression;
				supported = IsSupported(unary.n(), checker);
			} else if (expression is GFG) {
				supported = IsSupported(((GFG) expression).q(), checker) && IsSupported(((GFG) expression).W(), checker);
			} else if (!(expression is GFE)) {
				supported = true;
			} else {
				GFE function = (GFE) expression;
				if (!checker.KM(table, function)) {
					supported = false;
				} else {
					supported = true;
				}
			}
			return supported;
		}

		protected override GOn<TItem> eb<TItem>(GOn<TItem> columns) {
			if (azp != GEW.vp) {
				return columns;
			}
			if (!(azr.U() || azr.X().N == GEW.ei)) {
				return columns;
			}
			GOn<TItem> result = new GOn<TItem>();
			bool expanded = false;
			GOn<GOT> duplicates = new GOn<GOT>();
			using (GOE<TItem> items = columns.T()) {
				while (items.MoveNext()) {
					TItem item = items.Current;
					// Non-GFE items, GFE items whose i() passes GXO.m, and GFE items IsSupported
					// accepts are kept; only the remaining GFE items are expanded.
					bool keepAsIs = false;
					if (!(item is GFE)) {
						keepAsIs = true;
					}
					if (!(keepAsIs || !(item is GFE) || !GXO.m(((GOT) (object) item).i()))) {
						keepAsIs = true;
					}
					if (!(keepAsIs || !IsSupported((GOF) (object) item, checker))) {
						keepAsIs = true;
					}
					if (keepAsIs) {
						// An item is appended only when GXO.V, run over the result built so far
						// with the comparer set to this item, leaves duplicates empty.
						if (removeDuplicates) {
							comparer.SetCurrent((GOT) (object) item);
							duplicates.Clear();
							GXO.V((GOn<GOT>) (object) result, duplicates, comparer);
							if (0 == duplicates.B()) {
								result.Add(item);
							}
						} else {
							result.Add(item);
						}
					} else {
						GOn<GOT> expandedColumns = ExpandColumns((GOF) (object) item, selectColumns, checker);
						using (GOE<GOT> expandedItems = expandedColumns.T()) {
							while (expandedItems.MoveNext()) {
								GOT column = expandedItems.Current;
								if (removeDuplicates) {
									comparer.SetCurrent(column);
									duplicates.Clear();
									GXO.V((GOn<GOT>) (object) result, duplicates, comparer);
									if (0 == duplicates.B()) {
										result.Add((TItem) (object) column);
									}
								} else {
									result.Add((TItem) (object) column);
								}
							}
						}
						// For an expanded item whose PC() holds, source's Po() and PG() lists are
						// each run through a GmF resolver inside a GXd built just for this, whose
						// only column is this item, and the resolved lists are written back into
						// source.
						if ((item is GOT) && ((GOT) (object) item).PC()) {
							GTz source = (GTz) azq;
							if (source.Po().B() > 0) {
								GmF resolver = new GmF(null, null, GEW.nx);
								GXd query = new GXd((Em) null);
								query.Db(new GXr(""));
								GOn<GOT> queryColumns = new GOn<GOT>();
								queryColumns.Add((GOT) (object) item);
								query.yh(queryColumns);
								query.i(source.Po(), source.PP());
								resolver.n(query, null);
								((GXd) source).i(query.Po(), source.PP());
							}
							if (source.PG().B() > 0) {
								GmF resolver = new GmF(null, null, GEW.nx);
								GXd query = new GXd((Em) null);
								query.Db(new GXr(""));
								GOn<GOT> queryColumns = new GOn<GOT>();
								queryColumns.Add((GOT) (object) item);
								query.yh(queryColumns);
								query.DK(source.PG());
								resolver.n(query, null);
								source.DK(query.PG());
							}
						}
						expanded = true;
					}
				}
			}
			// Without any expansion the caller's own list comes back, so duplicate filtering of
			// kept items shows only when some item was expanded.
			if (expanded) {
				return result;
			}
			return columns;
		}

		/// <summary>
		/// A supported GOT is returned alone; GFE arguments are expanded and added as they come;
		/// GTq is unwrapped to its GTE; both sides of GTE, GFG and GOz and the operand of GFB are
		/// expanded and passed through Gmz.q; any other node yields an empty list.
		/// </summary>
		private GOn<GOT> ExpandColumns(GOF expression, GOn<GOT> columns, sn checker) {
			GOn<GOT> result = new GOn<GOT>();
			if ((expression is GOT) && IsSupported(expression, checker)) {
				result.Add((GOT) expression);
				return result;
			} else if (expression is GFE) {
				GFE function = (GFE) expression;
				using (GOE<GOF> arguments = function.J().T()) {
					while (arguments.MoveNext()) {
						GOn<GOT> argumentColumns = ExpandColumns(arguments.Current, columns, checker);
						using (GOE<GOT> items = argumentColumns.T()) {
							while (items.MoveNext()) {
								result.Add(items.Current);
							}
						}
					}
				}
				return result;
			} else {
				if (expression is GTq) {
					expression = ((GTq) expression).Pe();
				}
				if (expression is GTE) {
					GTE pair = (GTE) expression;
					GOn<GOT> leftColumns = ExpandColumns(pair.d(), columns, checker);
					using (GOE<GOT> items = leftColumns.T()) {
						while (items.MoveNext()) {
							result.Add(Gmz.q(items.Current, columns));
						}
					}
					GOF right = pair.E();
					GOn<GOT> rightColumns = ExpandColumns(right, columns, checker);
					using (GOE<GOT> items = rightColumns.T()) {
						while (items.MoveNext()) {
							// Left-hand, right-hand and nested columns all go through Gmz.q.
							result.Add(Gmz.q(items.Current, columns));
						}
					}
					return result;
				} else if (expression is GFF) {
					result.Add(Gmz.q((GFF) expression, columns));
					return result;
				} else if (expression is GFG) {
					GOn<GOT> partColumns = ExpandColumns(((GFG) expression).q(), columns, checker);
					using (GOE<GOT> items = partColumns.T()) {
						while (items.MoveNext()) {
							result.Add(Gmz.q(items.Current, columns));
						}
					}
					partColumns = ExpandColumns(((GFG) expression).W(), columns, checker);
					using (GOE<GOT> items = partColumns.T()) {
						while (items.MoveNext()) {
							result.Add(Gmz.q(items.Current, columns));
						}
					}
					return result;
				} else if (expression is GOz) {
					GOn<GOT> partColumns = ExpandColumns(((GOz) expression).U(), columns, checker);
					using (GOE<GOT> items = partColumns.T()) {
						while (items.MoveNext()) {
							result.Add(Gmz.q(items.Current, columns));
						}
					}
					partColumns = ExpandColumns(((GOz) expression).H(), columns, checker);
					using (GOE<GOT> items = partColumns.T()) {
						while (items.MoveNext()) {
							result.Add(Gmz.q(items.Current, columns));
						}
					}
					return result;
				} else if (expression is GFB) {
					GOn<GOT> partColumns = ExpandColumns(((GFB) expression).n(), columns, checker);
					using (GOE<GOT> items = partColumns.T()) {
						while (items.MoveNext()) {
							result.Add(Gmz.q(items.Current, columns));
						}
					}
					return result;
				} else {
					return result;
				}
			}
		}

		private sealed class ColumnComparer<TColumn> : GBV<TColumn> where TColumn : GOT {
			private GOT current;

			public void SetCurrent(GOT column) {
				current = column;
			}

			/// <summary>
			/// Returns 0 for a duplicate and -1 otherwise: other must be a GFF, both columns
			/// non-null with W() and i() equal by YW.QK, and their Pb() both null or both set with
			/// equal R() and F(); e.g. equal W and i but only one Pb set gives -1.
			/// </summary>
			public int Gb(TColumn other) {
				bool matches = ((null != other) && !(null == current));
				if (!matches) {
					return -1;
				}
				matches = (other is GFF);
				if (!matches) {
					return -1;
				}
				matches = YW.QK(current.W(), other.W());
				if (!matches) {
					return -1;
				}
				matches = YW.QK(current.i(), other.i());
				if (!matches) {
					return -1;
				}
				matches = (null != current.Pb() || null != other.Pb());
				if (!matches) {
					return 0;
				}
				matches = ((null == current.Pb()) || (null == other.Pb()) || !YW.QK(current.Pb().R(), other.Pb().R()) || !YW.QK(current.Pb().F(), other.Pb().F()));
				if (!matches) {
					return 0;
				}
				return -1;
			}
		}
	}
}
