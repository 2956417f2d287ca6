/*
 * Models a single-cell reference whose row and column coordinates each resolve against the cell
 * holding the formula. It has an optional fixed sheet index, where -1 means the formula's own
 * sheet. Evaluation resolves the coordinates through q, which yields WSW.H when the cell falls
 * outside the sheet, and then returns either the cell's value or a range wrapper, depending on the
 * environment's value mode. The static i formats any coordinate pair in A1 or R1C1 style and is
 * also used by the range operation. U rewrites the coordinates for the engine's pending row or
 * column change, and tc and tB maintain the referenced cell's list of dependents.
 */
using System;

namespace rxo220u
{
	/// <summary>
	/// This class is a two-coordinate reference class.
	/// 
	/// The class holds both coordinates of the cell, each of them may be 
	/// either relative or absolute.
	/// </summary>
	internal sealed class WAp:WWu
	{
		/// <summary>
		/// Resolved by f against the formula's row; m() true marks a relative coordinate, whose
		/// offset n() is printed in brackets in R1C1 and which gets no "$" in A1. U changes this
		/// object in place.
		/// </summary>
		private WJt rowCoordinate;
		private WJt columnCoordinate;
		
		/// <summary>
		/// the sheet number may be specified here; -1 if not specified.
		/// </summary>
		private int sheetNumber= -1;

		/// <summary>
		/// generic constructor
		/// </summary>
		public WAp (WJt row,WJt column,int sheet,WSl engine):base (engine)
		{
			rowCoordinate=row;
			columnCoordinate=column;
			sheetNumber=sheet;
			R=engine;
		}
		
		/// <summary>
		/// Evaluates the reference either to the cell value or to its range.
		/// </summary>
		protected internal override object WQ (int row, int column, int sheet, CalculationEnvironment environment)
		{
			// A reference without its own sheet is evaluated on the sheet of the formula cell.
			int targetSheet=sheetNumber;
			WSW range;
			WSl.Di cell;
			object result;
			bool test = !(targetSheet == -1);
			if (!test) {
				targetSheet=sheet;
				}
			range = q (row,column,targetSheet);
			test = !(range == WSW.H);
			// An out-of-sheet address evaluates to the WJR.e error value, not to an empty cell.
			if (!test){
				result= WJR.e;
				} else {
					test = !environment.V();
					if (!test) {
						// Looks the cell up without creating it (false); when no cell object
						// exists, the value is read straight from the sheet data via HI instead.
						cell =R.G (targetSheet,range.K(),range.S (),false);
						test = !(cell == null);
						if (!test) {
						result=R.dvm.HI (targetSheet, range.K (), range.S ());
							} else {
							result= cell.U ();
							}
					} else {
						// In range mode the caller receives the one-cell range itself instead of
						// its value.
						result = new WJI (range,R);
					}
				}
			return result;
		}
		
		/// <summary>
		/// calculates the referenced single-cell range, resolving relative references
		/// against the given cell.
		/// </summary>
		public WSW q (int row, int column, int sheet)
		{
			int cellRow, cellColumn;
			WSW range;
			// Unlike WQ, q doesn't default the sheet, so a caller passing -1 gets WSW.H.
			bool test = !(sheet == -1);
			if (!test) {
				range = WSW.H;
				} else {
				cellRow = rowCoordinate.f (row);
				cellColumn = columnCoordinate.f ( column);
				// tu and tk give the sheet's row and column counts; WSd.d is true only when the
				// resolved cell lies within them.
				test = WSd.d (R.dvm.tu (sheet),R.dvm.tk (sheet),cellRow,cellColumn);
				if (!test) {
					range = WSW.H;
					} else {
						range = new WSW ( sheet, cellRow, cellColumn, cellRow, cellColumn );
					}
				}
			return range;
		}

		/// <summary> 
		/// Returns the formula text of the reference to the cell or a column
		/// or a row. 
		/// </summary>		
		public override string Ha (int row, int column, int sheet)
		{
			string result = i (rowCoordinate,columnCoordinate,row,column,sheetNumber,sheet,R);
			return result;
		}

		/// <summary>
		/// Returns the row coordinate.
		/// </summary>
		public WJt f ()
		{
			WJt result = rowCoordinate;
			return result;
		}

		/// <summary>
		/// Returns the column coordinate.
		/// </summary>
		public WJt V ()
		{
			WJt result = columnCoordinate;
			return result;
		}

		/// <summary>
		/// Returns the sheet number, or -1 if not specified.
		/// </summary>
		public int j ()
		{
			int result =sheetNumber;
			return result;
		}
	
		/// <summary>
		/// Formats the cell reference in A1 or R1C1 notation.
		/// </summary>
		public static string i (WJt row, WJt column, int currentRow, int currentColumn, int sheet,
		 int currentSheet, WSl engine)
		{
			ckS builder = new ckS ();
			int rowIndex = row.f (currentRow);
			int columnIndex = column.f (currentColumn);
			string sheetName;
			bool plain;
			bool valid = true;
			string result;
			// Negative indices are accepted only for a coordinate equal to WJt.N; for any other
			// coordinate a negative index formats as the error text.
			bool test = (row == WJt.N || rowIndex >= 0) && (column == WJt.N || !(columnIndex < 0));
			if (!test) {
				result = WJR.e.O ();
				} else {
				test = sheet == -1;
				if (!test) {
					sheetName = engine.dvm.tr (sheet);
					// With an explicit sheet, the name and both indices must pass; a negative
					// index passes this bound test and is dropped from the text below.
					valid = !pO.YF (sheetName) && rowIndex < engine.dvm.tu (sheet) && columnIndex < engine.dvm.tk (sheet);
					if (valid) {
						plain = true;
						// Names that WJO.p rejects as plain are wrapped in single quotes before
						// the "!".
						test = WJO.p (sheetName);
						if (!test) {
							plain = false;
							}
						test =plain;
						if (!test) {
							builder.Mg ("'");
							}
						builder.Mg (sheetName);
						test =plain;
						if (!test) {
							builder.Mg ("'");
							}
						builder.Mg ("!");
						}
					} else {
					// Without an explicit sheet no prefix is written; bounds are checked against
					// the current sheet only when pO.YF does not hold for its name.
					sheetName = engine.dvm.tr (currentSheet);
					test = pO.YF (sheetName);
					if (!test) {
						valid = rowIndex < engine.dvm.tu (currentSheet) && columnIndex < engine.dvm.tk (currentSheet);
						}
					}
				if (!valid) {
					result = WJR.e.O ();
					} else {
					test = !engine.dvp;
					if (!test) {
						// R1C1 output: a relative coordinate prints as its bracketed offset, so
						// offset -2 gives "R[-2]" and offset 0 gives just "R"; an absolute one
						// prints its 1-based index, so index 4 gives "R5".
						test = rowIndex < 0;
						if (!test) {
							builder.Mg ("R");
							test = !row.m();
							if (!test) {
								test = row.n () == 0;
								if (!test) {
									builder.Mg ("[");
									builder.Mg (row.n ());
									builder.Mg ("]");
									}
								} else {
								builder.Mg (rowIndex + 1);
								}
							}
						test = columnIndex < 0;
						if (!test) {
							builder.Mg ("C");
							test = !column.m();
							if (!test) {
								test = column.n () == 0;
								if (!test) {
									builder.Mg ("[");
									builder.Mg (column.n ());
									builder.Mg ("]");
									}
								}
							else {
								builder.Mg (columnIndex + 1);
								}
							}
						} else {
						// A1 output puts the column letters from WJO.n first, then the 1-based
						// row, each preceded by "$" when absolute; a part with a negative index is
						// omitted.
						test = columnIndex < 0;
						if (!test) {
							test = column.m();
							if (!test) {
								builder.Mg ("$");
								}
							builder.Mg (WJO.n (columnIndex));
							}
						test = rowIndex < 0;
						if (!test) {
							test = row.m();
							if (!test) {
								builder.Mg ("$");
								}
							builder.Mg (rowIndex + 1);
							}
						}
					result = builder.ToString ();
					}
				}
			return result;
			}

		public override WWu HN (int row, int column, int sheet)
		{
			// Plain references never grow on insertion right after them; only the range operation
			// passes true, for its end corner.
			WWu result = U (row,column,sheet,false);
			return result;
		}

		/// <summary>
		/// adjusts the reference to the pending row or column change of the worksheet.
		/// </summary>
		public WWu U(int row, int column, int sheet, bool enlarge)
		{
			// The pending change is read from the engine; its kind l() selects the branch below (1
			// and 4 remove f() columns or rows starting at q(); 2 and 3 insert them), and R()
			// names the changed sheet.
			RowColumnChange change = R.m ();
			int refSheet, cellRow, cellColumn, start, count, low, high, offset, insertAt, insertCount, rowStart, lowRow, highRow, rowInsertAt;
			WWu result;
			bool test = !(sheet == -1);
			if (!test) {
				sheet=sheetNumber;
				}
			refSheet = sheetNumber;
			test = !(refSheet == -1);
			if (!test) {
				refSheet=sheet;
				}
			cellRow = rowCoordinate.f (row);
			cellColumn = columnCoordinate.f (column);
			// A reference already outside its sheet becomes an error functor, which WAB detects
			// through its WJR.e code.
			test = WSd.d (R.dvm.tu (refSheet), R.dvm.tk (refSheet),cellRow,cellColumn);
			if (!test) {
				result = new WAJ (WJR.e,R);
				} else {
					test = !(change.l()==1);
					if (!test) {
						start = change.q ();
						count = change.f ();
						// Referencing a removed column on the changed sheet turns the reference
						// into an error functor at once, without touching the coordinates.
						test = refSheet != change.R () || cellColumn < start || !(cellColumn < start + count);
						if (!test) {
							return new WAJ (WJR.e,R);
							}
						test = !(refSheet==sheet);
						if (!test) {
							// For a relative column on the formula's own sheet, the offset shrinks
							// toward zero by count when the removed band lies between the
							// referenced column and the formula column. For example, a formula at
							// column 10 with offset -6 refers to column 4; removing 2 columns at 6
							// gives offset -4, which from the formula's new column 8 still reaches
							// column 4.
							test = !(columnCoordinate.m ());
							if (!test) {
								low = System.Math.Min (cellColumn,column);
								high = System.Math.Max (cellColumn,column);
								test = low >= start + count || !(high > start);
								if (!test) {
									offset = columnCoordinate.n ();
									columnCoordinate.m ( offset >= 0 ? offset - count : offset + count);
									}
								} else {
								// An absolute column after the start of the removed band moves
								// left by count; one at or before the start keeps its index.
								test = cellColumn <= start;
								if (!test) {
									columnCoordinate.m ( cellColumn - count);
									}
								}
							} else {
							// When the reference points to another sheet, a relative offset grows
							// by count if the formula's own sheet lost columns before the formula
							// column, so the target stays the same while the formula cell moves
							// left.
							test = !(sheet == change.R ());
							if (!test) {
								test = !(columnCoordinate.m ()&& change.q()<column);
								if (!test) {
									columnCoordinate.m ( (columnCoordinate.n ())+count);
									}
								} else {
								test =!(change.q ()<cellColumn);
								if (!test) {
									columnCoordinate.m ( (columnCoordinate.n ())-count);
									}
								}
							}
						} else {
						test = !(change.l()==2);
						if (!test) {
							insertAt = change.q ();
							insertCount = change.f ();
							test =!(refSheet==sheet);
							if (!test) {
								test = !(columnCoordinate.m ());
								if (!test) {
									low = System.Math.Min(cellColumn,column);
									high = System.Math.Max (cellColumn,column);
									// On insertion, a relative offset grows away from zero when
									// the insertion point lies after the lower of the referenced
									// and formula columns and no further than the higher one. For
									// example, a formula at column 8 with offset -5 refers to
									// column 3; inserting 2 columns at 5 gives offset -7, and the
									// formula's new column 10 minus 7 is still 3.
									test = insertAt <= low || insertAt > high  && (!enlarge || !(insertAt == high + 1));
									if (!test) {
										offset = columnCoordinate.n ();
										columnCoordinate.m ( offset >= 0 ? offset + insertCount : offset - insertCount);
										}
									} else {
									// An absolute column at or past the insertion point shifts by
									// insertCount. With enlarge, an insertion just after it also
									// shifts it, so a range ending at column 5, with 2 columns
									// inserted at 6, ends at 7 and takes in the new columns.
									test = cellColumn < insertAt && (!enlarge || !(insertAt == cellColumn + 1));
									if (!test) {
										columnCoordinate.m ( cellColumn + insertCount);
										}
									}
								} else {
								test =!(sheet == change.R ());
								if (!test) {
									test = !columnCoordinate.m () || change.q ()>column && (!enlarge || !(change.q() == column + 1));
									if (!test) {
										columnCoordinate.m ( columnCoordinate.n () - insertCount);
										}
									} else {
									test = change.q ()>cellColumn && (!enlarge || !(change.q () == cellColumn + 1));
									if (!test) {
										columnCoordinate.m ( columnCoordinate.n () + insertCount);
										}
									}
								}
							} else {
							test = !(change.l()==4);
							if (!test) {
								// Row removal mirrors the column removal above, using rowStart and
								// count on the row coordinate.
								rowStart  = change.q ();
								count = change.f ();
								test = refSheet != change.R () || cellRow < rowStart || !(cellRow < rowStart + count);
								if (!test) {
									return new WAJ (WJR.e,R);
									}
								test = !(refSheet == sheet);
								if (!test) {
									test = !(rowCoordinate.m ());
									if (!test) {
										lowRow = System.Math.Min (cellRow,row);
										highRow = System.Math.Max(cellRow, row);
										test = lowRow >= rowStart + count || !(highRow > rowStart);
										if (!test) {
											offset = rowCoordinate.n();
											rowCoordinate.m ( offset >= 0 ? offset - count : offset + count);
											}
										} else {
										test = cellRow <= rowStart;
										if (!test) {
											rowCoordinate.m ( cellRow - count);
											}
										}
									} else {
									test =!(sheet == change.R ());
									if (!test) {
										test = !(rowCoordinate.m ()&& change.q()<row);
										if (!test) {
											rowCoordinate.m ( (rowCoordinate.n())+count);
											}
										} else {
										test = ! (change.q ()<cellRow);
										if (!test) {
											rowCoordinate.m ( (rowCoordinate.n ())-count);
											}
										}
									}
								} else {
								test = !(change.l () == 3);
								if (!test) {
									// Row insertion mirrors column insertion, including the
									// enlarge case for an insertion directly after the referenced
									// row.
									rowInsertAt = change.q ();
									insertCount = change.f ();
									test =!(refSheet==sheet);
									if (!test) {
										test = !(rowCoordinate.m ());
										if (!test) {
											lowRow = System.Math.Min (cellRow, row);
											highRow = System.Math.Max(cellRow, row);
											test = rowInsertAt <= lowRow || rowInsertAt > highRow && (!enlarge || !(rowInsertAt == highRow + 1));
											if (!test) {
												offset = rowCoordinate.n ();
												rowCoordinate.m ( offset >= 0 ? offset + insertCount : offset - insertCount);
												}
											} else {
											test = cellRow < rowInsertAt && (!enlarge || !(rowInsertAt == cellRow + 1));
											if (!test) {
												rowCoordinate.m ( cellRow + insertCount);
												}
											}
										} else {
										test =!(sheet == change.R ());
										if (!test) {
											test = !rowCoordinate.m () || change.q ()>row && (!enlarge || !(change.q() == row + 1));
											if (!test) {
												rowCoordinate.m ( rowCoordinate.n ()- insertCount);
												}
											} else {
											test = change.q ()>cellRow && (!enlarge || !(change.q () == cellRow + 1));
											if (!test) {
												rowCoordinate.m ( rowCoordinate.n () + insertCount);
												}
											}
										}
									}
								}
							}
						}
					// The returned reference shares the coordinate objects just changed, so the
					// receiver reflects the change too; Clone gives an independent copy.
					result = new WAp ( rowCoordinate, columnCoordinate, sheetNumber,R);
					}
			return result;
		}

		/// <summary>
		/// Registers the given cell as dependent on the referenced cell.
		/// </summary>
		public override void tc (WSl.Di cell)
		{
			int cellRow = rowCoordinate.f (cell.y);
			int cellColumn = columnCoordinate.f (cell.W);
			int refSheet = sheetNumber;
			WSl.Di target;
			object value;
			bool test = !(refSheet == -1);
			if (!test) {
				refSheet=cell.h;
				}
			test = !WSd.d (R.dvm.tu (refSheet), R.dvm.tk (refSheet), cellRow, cellColumn);
			if (!test) {
				// The dependency needs a real cell object: if none exists, one is created and
				// seeded with the sheet's stored value.
				target = R.G (refSheet, cellRow, cellColumn, false);
				test = !(target == null);
				if (!test) {
					target = R.G (refSheet, cellRow, cellColumn, true);
					value=R.dvm.HI (refSheet, cellRow, cellColumn);
					target.m (value);
					}
				test = !(target.dwa == null);
				if (!test) {
					target.dwa= new cup ();
					}
				// Containment is checked first so a cell is registered once, however many times tc
				// runs for it.
				test=target.dwa.Contains (cell);
				if (!test) {
					target.dwa.K(cell);
					}
				}
			}

		/// <summary>
		/// Removes the given cell from the dependents of the referenced cell.
		/// </summary>
		public override void tB (WSl.Di cell)
		{
			int cellRow = rowCoordinate.f (cell.y);
			int cellColumn = columnCoordinate.f (cell.W);
			int refSheet = sheetNumber;
			WSl.Di target;
			bool test = !(refSheet == -1);
			if (!test) {
				refSheet=cell.h;
				}
			test = !WSd.d (R.dvm.tu (refSheet), R.dvm.tk (refSheet), cellRow, cellColumn);
			if (!test) {
				target = R.G (refSheet, cellRow, cellColumn,false);
				// Removal never creates cells or lists; a missing target or list means there is
				// nothing to remove.
				test = target==null || target.dwa == null;
				if (!test) {
					target.dwa.Remove(cell);
					}
				}
			}
		
		public override object Clone ()
		{
			// Coordinates are cloned because U changes them in place; sharing them would let an
			// adjustment of the copy alter the original.
			object copy = new WAp((WJt)rowCoordinate.Clone (),(WJt)columnCoordinate.Clone (),sheetNumber,R);
			return copy;
		}
		
		public override void PW ()
		{
			bool test = rowCoordinate == null;
			if (!test) {
				rowCoordinate.T (false);
				}
			test = columnCoordinate == null;
			if (!test) {
				columnCoordinate.T(false);
				}
			}
	}
}
