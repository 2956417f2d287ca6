namespace rxo220u
{
	/// <summary>
	/// This class represents the binary range operation ':' between
	/// two references.
	/// 
	/// Both references must lie on the same worksheet; the result is the
	/// rectangular range spanned by them. A reference without rows or without
	/// columns spans the whole extent of the worksheet in that direction.
	/// </summary>
	internal sealed class WAB:WWZ
	{

		/// <summary>
		/// whether the range grows when cells are inserted right after its end.
		/// </summary>
		private bool enlargeRange = false;

		/// <summary>
		/// generic constructor
		/// </summary>
		public WAB(WWu first,WWu last,WSl engine):base(WVS.J,first,last,engine) {}

		/// <summary>
		/// augmented constructor
		/// </summary>
		public WAB(WWu first,WWu last,WSl engine, bool enlarge):base(WVS.J,first,last,engine) 
		{
			enlargeRange=enlarge;
		}

		/// <summary>
		/// Evaluates the operation to the spanned range.
		/// </summary>
		protected internal override object WQ (int row, int column, int sheet, CalculationEnvironment environment)
		{
			// Resolves both operands to one rectangle first; the sentinel WSW.H means they could
			// not form a valid range.
			WSW range = q (row, column, sheet);
			object result;
			// An unresolvable range yields the error value WJR.F rather than the error WJR.e that
			// a single reference gives.
			bool test = !(range == WSW.H);
			if (!test){ 
				result=WJR.F;
			} else {
			// The range is wrapped only when Y reports no problem for this cell or the environment
			// asks for error evaluation; otherwise the result is WJR.s.
			test = !range.Y (sheet, row, column) || environment.w();
			if (!test) {
				result=WJR.s;
			} else {
				result = new WJI (range, R);
			}
			}
			return result;
		}

		/// <summary>
		/// This function calculates the range spanned by the operands
		/// if they are references, or references within parentheses.
		/// </summary>
		public WSW q (int row, int column, int sheet)
		{
			WAp first = null;
			WAp last = null;
			int firstRow, lastRow, firstColumn, lastColumn, sheetIndex, lastSheet;
			string sheetName;
			int rowCount, columnCount, swap;
			WSW result;
			// Accepts four operand shapes: reference:reference, reference:(reference),
			// (reference):reference and (reference):(reference). Any other shape leaves first or
			// last null, and the result is WSW.H.
			bool test = !(G() is WAp) || !(C() is WAp);
			if (!test) {
				first = (WAp)G ();
				last = (WAp)C ();
				} else {
				test = !(G() is WAp) || !(C() is WAA);
				if (!test) {
					test = !(((WAA)C()).f() is WAp);
					if (!test) {
						first =(WAp)G ();
						last =(WAp)(((WAA)C()).f());
						}
					} else {
					test = !(G() is WAA) || !(C() is WAp);
					if (!test) {
						test = !(((WAA)G()).f() is WAp);
						if (!test) {
							first =(WAp)(((WAA)G()).f());
							last =(WAp)C ();
							}
						} else {
						test = !(G() is WAA) || !(C() is WAA);
						if (!test) {
							test = !(((WAA)G()).f() is WAp);
							if (!test) {
								test = !(((WAA)C()).f() is WAp);
								}
							if (!test) {
								first =(WAp)(((WAA)G()).f());
								last =(WAp)(((WAA)C()).f());
								}
							}
						}
					}
				}
			test = first == null || last == null;
			if (!test) {
				// Only the first reference's sheet is used for the range; when it names none, the
				// evaluating cell's sheet applies.
				sheetIndex = first.j();
				test = !(sheetIndex == -1);
				if (!test) {
					sheetIndex=sheet;
					}
				lastSheet = last.j();
				// A sheet on the second reference must match the first, so a range across two
				// sheets resolves to WSW.H.
				test = sheetIndex == -1 || lastSheet == -1 || sheetIndex == lastSheet;
				if (!test) {
						result = WSW.H;
					} else {
						sheetName = R.dvm.tr (sheetIndex);
						test = !pO.YF(sheetName);
						if (!test) {
								result = WSW.H;
							} else {
								firstRow = first.f().f (row);
								firstColumn = first.V().f ( column);
								lastRow = last.f ().f (row);
								lastColumn = last.V().f ( column);
								rowCount = R.dvm.tu (sheetIndex);
								columnCount = R.dvm.tk (sheetIndex);
								// A -1 on both row ends marks a whole-column reference such as
								// A:C, which spans rows 0 to the sheet's row count.
								test = firstRow != -1 || !(lastRow == -1);
								if (!test) {
									firstRow = 0;
									lastRow = rowCount; }
								// Likewise both column ends being -1 marks a whole-row reference,
								// which spans all columns.
								test = firstColumn != -1 || !(lastColumn == -1);
								if (!test) {
									firstColumn = 0;
									lastColumn = columnCount; }
								// Corners are normalised so that, for example, B5:A1 resolves to
								// the same rectangle as A1:B5.
								test = firstRow <= lastRow;
								if (!test) {
									swap = firstRow;
									firstRow = lastRow;
									lastRow = swap; }
								test = firstColumn <= lastColumn;
								if (!test) {
									swap = firstColumn;
									firstColumn = lastColumn;
									lastColumn = swap; }
								// Both corners must pass WSd.d against the sheet's size, otherwise
								// the whole range is WSW.H.
								test = !WSd.d (rowCount, columnCount, firstRow, firstColumn) || !WSd.d (rowCount, columnCount, lastRow, lastColumn);
								if (!test) {
									result = new WSW ( sheetIndex, firstRow, firstColumn, lastRow, lastColumn);
								} else {
									result = WSW.H;
								}
							}
						}
			} else
				result = WSW.H;
			return result;
		}
		
		/// <summary>
		/// sets whether the range grows when cells are inserted right after its end.
		/// </summary>
		public void i(bool enlarge)
		{
			enlargeRange=enlarge;
		}

		/// <summary>
		/// Returns the formula string of the operation.
		/// </summary>
		public override string Ha (int row, int column, int sheet)
		{
			WAp first,last;
			WJt startRow,endRow,startColumn,endColumn;
			ckS builder;
			string result;
			bool test = !(G() is WAp) || !(C() is WAp);
			if (!test) {
				first=(WAp)G();
				last=(WAp)C();
				// WJt.E picks which of the two rows prints first for this cell, and the other row
				// goes last; columns are chosen the same way.
				startRow=WJt.E(first.f(), last.f(), row, R.dvp );
				endRow = startRow==first.f()? last.f():first.f();
				startColumn = WJt.E(first.V(), last.V(), column, R.dvp);
				endColumn = startColumn==first.V()? last.V():first.V();
				builder = new ckS();
				// Only the first reference prints its sheet name; the second is passed -1 so the
				// prefix appears once, as in 'Sheet 1'!A1:B2.
				builder.Mg(WAp.i(startRow,startColumn,row,column,first.j(),sheet,R));
				builder.Mg(":");
				builder.Mg(WAp.i(endRow,endColumn,row,column,-1,sheet,R));
				result = builder.ToString();
				} else {
					result=base.Ha(row,column,sheet);
					}
			return result;
		}

		/// <summary>
		/// Returns the worksheet index of the first reference, or the given default
		/// when it doesn't specify one.
		/// </summary>
		public int b (int defaultSheet)
		{
			int sheet=-1;
			WAp reference;
			WWu inner, innerFirst;
			int result;
			bool test = !(G() is WAp);
			if (!test) {
				reference = (WAp)G();
				sheet =reference.j();
				} else {
				test = !(G() is WAA);
				if (!test) {
					inner= ((WAA)G()).f();
					test = !(inner is WAp);
					if (!test) {
						reference=(WAp)inner;
						sheet =reference.j();
						} else {
						test = !(inner is WAB);
						if (!test) {
							innerFirst = ((WAB)inner).G();
							test = !(innerFirst is WAp);
							if (!test) {
								sheet=((WAp)innerFirst).j();
								}
							}
						}
					}
				}
			// Falls back to the default sheet when no reference names one or the first operand has
			// another shape.
			test = !(sheet == -1);
			if (!test) {
				sheet=defaultSheet;
				}
			result=sheet;
			return result;
			}

		/// <summary>
		/// Adjusts the operation to the pending row or column change.
		/// </summary>
		public override WWu HN (int row, int column, int sheet)
		{
			RowColumnChange change = R.m();
			WAp first = null;
			WAp last = null;
			bool r1c1 = R.dvp;
			WWu inner,result;
			WJt firstRow,firstColumn,lastRow,lastColumn,leading;
			int sheetIndex;
			WJt swap;
			WWu firstResult, lastResult;
			bool firstError, lastError;
			bool test = !(G() is WAp);
			if (!test) {
				first =(WAp)G();
				} else {
				test = !(G() is WAA);
				if (!test) {
					inner= ((WAA)G()).f();
					test = !(inner is WAp);
					if (!test) {
						first=(WAp)inner;
						}
					}
				}
			test = !(C() is WAp);
			if (!test) {
				last =(WAp)C();
				} else {
				test = !(C() is WAA);
				if (!test) {
					inner= ((WAA)C()).f();
					test = !(inner is WAp);
					if (!test) {
						last=(WAp)inner;
						}
					}
				}
			test = first==null || last == null;
			if (!test) {
				firstRow = first.f();
				firstColumn = first.V();
				lastRow = last.f ();
				lastColumn = last.V ();
				// Orders the corners as the printed form would, so the leading corner is adjusted
				// as the range start and the trailing one as the range end.
				leading = WJt.E (firstRow,lastRow,row,r1c1);
				// Both rebuilt corners take the first reference's sheet, so they stay on one
				// sheet.
				sheetIndex = b (sheet);
				test = firstRow==leading;
				if (!test) {
					swap = firstRow;
					firstRow=lastRow;
					lastRow=swap;
				}
				leading = WJt.E (firstColumn,lastColumn,column,r1c1);
				test = firstColumn==leading;
				if (!test) {
					swap = firstColumn;
					firstColumn=lastColumn;
					lastColumn=swap;
					}
				first = new WAp (firstRow,firstColumn,sheetIndex,R);
				last = new WAp (lastRow,lastColumn,sheetIndex,R);
				// The start is adjusted like a plain cell, while the end honours enlargeRange so
				// an insert just past it can widen the range.
				firstResult = first.HN (row,column,sheet);
				lastResult = last.U (row,column,sheet,enlargeRange);
				firstError = IsError (firstResult);
				lastError = IsError (lastResult);
				// The range is removed only when both corners fell inside the deleted block.
				test = !firstError||!lastError;
				if (!test) {
					return firstResult;
				}
				test = !firstError;
				if (!test) {
					// If only the start was deleted, it moves to the first cell after the deleted
					// block. Code 1 is a column deletion and code 4 a row deletion; relative
					// coordinates store an offset from the evaluating cell.
					test = !(change.l()==1);
					if (!test) {
						test = !firstColumn.m();
						if (!test) {
							firstColumn.m (change.q ()-column);
							} else {
							firstColumn.m (change.q ());
							}
						} else {
						test = !(change.l()==4);
						if (!test) {
							test = !firstRow.m();
							if (!test) {
								firstRow.m (change.q ()-row);
								} else {
								firstRow.m (change.q ());
								}
							}
						}
					} else {
					// If only the end was deleted, it moves to the last cell before the deleted
					// block, hence the minus 1.
					test = !lastError;
					if (!test) {
						test = !(change.l()==1);
						if (!test) {
							test = !lastColumn.m();
							if (!test) {
								lastColumn.m (change.q ()-1-column);
								} else {
								lastColumn.m (change.q ()-1);
								}
							} else {
							test = !(change.l()==4);
							if (!test) {
								test = !lastRow.m();
								if (!test) {
									lastRow.m (change.q ()-1-row);
									} else {
									lastRow.m (change.q ()-1);
									}
								}
							}
						}
					}
				}
			// Rebuilds from the operands G and C rather than from the adjusted corners, so these
			// results reach the formula only if the WJt coordinates are shared with them.
			result= new WAB (G(),C (),R,enlargeRange);
			return result;
		}

		/// <summary>
		/// Checks whether the functor is an error functor
		/// </summary>
		private bool IsError (WWu functor)
		{
			// Only an error functor holding WJR.e counts; other errors are not treated as a
			// deleted corner.
			bool result = functor is WAJ && ((WAJ)functor).p () == WJR.e;
			return result;
		}
		
		/// <summary>
		/// Registers the given cell as dependent on the spanned range.
		/// </summary>
		public override void tc (WSl.Di cell)
		{
			WSW range = q (cell.y, cell.W, cell.h);
			bool test = !(range == WSW.H);
			// Ranges that do not resolve register no dependency.
			if (test) {
			R.dvl.U (cell, range);
			}
		}
		
		/// <summary>
		/// Creates a deep copy of the operation.
		/// </summary>
		public override object Clone ()
		{
			object copy = new WAB ((WWu)G().Clone (), (WWu)C().Clone (), R,enlargeRange);
			return copy;
		}

		/// <summary>
		/// Passes PW on to both operands, skipping either one that is null.
		/// </summary>
		public override void PW ()
		{
			bool test = G() == null;
			if (!test) {
				G().PW ();
			}
			test = C() == null;
			if (!test) {
				C().PW ();
			}
		}
	}
}
