/*
 * A range node joining two ends under operator ejP.d, where each end is an eHA or an eHg that
 * resolves to one. t turns the ends into a bounded eWT for the evaluating cell; wb wraps that eWT
 * in an eik, and xM hands it to l.i. Dw orders and moves the ends, and adjustFlag is carried into
 * second.k and into every copy. Any other shape of end makes t return eWT.egl.
 */
namespace rxo200P
{
	internal sealed class eHX : eHj
	{
		private bool adjustFlag;

		public eHX(eHy first, eHy second, eWA workbook)
			: base(ejP.d, first, second, workbook)
		{
			adjustFlag = false;
		}

		public eHX(eHy first, eHy second, eWA workbook, bool flag)
			: base(ejP.d, first, second, workbook)
		{
			adjustFlag = flag;
		}

		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			eWT range = t(row, column, sheet);
			// t returns eWT.egl on every failure, and here that becomes eiW.b.
			if (range == eWT.egl)
			{
				return eiW.b;
			}
			// When range.B reports true for the evaluating sheet, row and column, and context.c()
			// is false, the result is eiW.T instead of a range.
			if (range.B(sheet, row, column) && !context.c())
			{
				return eiW.T;
			}
			return new eik(range, base.l);
		}

		public eWT t(int row, int column, int sheet)
		{
			eHA first = null;
			eHA second = null;
			if (g() is eHA && d() is eHA)
			{
				first = (eHA)g();
				second = (eHA)d();
			}
			else if (g() is eHA && d() is eHg && ((eHg)d()).c() is eHA)
			{
				first = (eHA)g();
				second = (eHA)((eHg)d()).c();
			}
			else if (g() is eHg && d() is eHA && ((eHg)g()).c() is eHA)
			{
				first = (eHA)((eHg)g()).c();
				second = (eHA)d();
			}
			else if (g() is eHg && d() is eHg && ((eHg)g()).c() is eHA && ((eHg)d()).c() is eHA)
			{
				first = (eHA)((eHg)g()).c();
				second = (eHA)((eHg)d()).c();
			}
			if (first == null || second == null)
			{
				return eWT.egl;
			}
			int firstRow = -1;
			int lastRow = -1;
			int firstColumn = -1;
			int lastColumn = -1;
			// An end with sheet -1 uses the evaluating sheet; a second end naming a different
			// sheet makes the range invalid.
			int sheetIndex = first.t();
			if (sheetIndex == -1)
			{
				sheetIndex = sheet;
			}
			int otherSheet = second.t();
			if (sheetIndex != -1 && otherSheet != -1 && sheetIndex != otherSheet)
			{
				return eWT.egl;
			}
			string sheetName = base.l.m.xH(sheetIndex);
			if (eAg.lS(sheetName))
			{
				return eWT.egl;
			}
			firstRow = first.W().g(row);
			firstColumn = first.g().g(column);
			lastRow = second.W().g(row);
			lastColumn = second.g().g(column);
			int rowLimit = base.l.m.xy(sheetIndex);
			int columnLimit = base.l.m.xa(sheetIndex);
			// The full span 0..rowLimit is used only when both ends give -1 for the row, and the
			// same holds for columns; a single -1 is left for the check below.
			if (firstRow == -1 && lastRow == -1)
			{
				firstRow = 0;
				lastRow = rowLimit;
			}
			if (firstColumn == -1 && lastColumn == -1)
			{
				firstColumn = 0;
				lastColumn = columnLimit;
			}
			// The ends are ordered so the smaller one comes first: rows 5 and 1 with columns 2 and
			// 0 become rows 1..5 and columns 0..2.
			if (firstRow > lastRow)
			{
				int swap = firstRow;
				firstRow = lastRow;
				lastRow = swap;
			}
			if (firstColumn > lastColumn)
			{
				int swap2 = firstColumn;
				firstColumn = lastColumn;
				lastColumn = swap2;
			}
			// Both corners must pass eWX.k against the sheet's row and column limits.
			if (!eWX.k(rowLimit, columnLimit, firstRow, firstColumn) || !eWX.k(rowLimit, columnLimit, lastRow, lastColumn))
			{
				return eWT.egl;
			}
			return new eWT(sheetIndex, firstRow, firstColumn, lastRow, lastColumn);
		}

		public void r(bool flag)
		{
			adjustFlag = flag;
		}

		public override string DH(int row, int column, int sheet)
		{
			if (g() is eHA && d() is eHA)
			{
				eHA first = (eHA)g();
				eHA second = (eHA)d();
				// eiF.r picks, from the row and l.eho, which row end is written first, and the
				// columns are handled the same way. Only the start is rendered with first.t(); the
				// end gets -1.
				eiF startRow = eiF.r(first.W(), second.W(), row, base.l.eho);
				eiF endRow = ((startRow != first.W()) ? first.W() : second.W());
				eiF startColumn = eiF.r(first.g(), second.g(), column, base.l.eho);
				eiF endColumn = ((startColumn != first.g()) ? first.g() : second.g());
				HFe hFe = new HFe();
				hFe.zj(eHA.v(startRow, startColumn, row, column, first.t(), sheet, base.l));
				hFe.zj(":");
				hFe.zj(eHA.v(endRow, endColumn, row, column, -1, sheet, base.l));
				return hFe.V();
			}
			return base.DH(row, column, sheet);
		}

		/// <summary>
		/// Takes the sheet from the first end, looking through an eHg to an eHA or to the first end
		/// of an eHX. Falls back to the given sheet.
		/// </summary>
		public int l(int sheet)
		{
			int num = -1;
			if (g() is eHA)
			{
				eHA first = (eHA)g();
				num = first.t();
			}
			else if (g() is eHg)
			{
				eHy target = ((eHg)g()).c();
				if (target is eHA)
				{
					eHA reference = (eHA)target;
					num = reference.t();
				}
				else if (target is eHX)
				{
					eHy start = ((eHX)target).g();
					if (start is eHA)
					{
						num = ((eHA)start).t();
					}
				}
			}
			if (num == -1)
			{
				num = sheet;
			}
			return num;
		}

		public override eHy Dw(int row, int column, int sheet)
		{
			eBg shift = base.l.e();
			eHA first = null;
			eHA second = null;
			bool mode = base.l.eho;
			if (g() is eHA)
			{
				first = (eHA)g();
			}
			else if (g() is eHg)
			{
				eHy target = ((eHg)g()).c();
				if (target is eHA)
				{
					first = (eHA)target;
				}
			}
			if (d() is eHA)
			{
				second = (eHA)d();
			}
			else if (d() is eHg)
			{
				eHy target2 = ((eHg)d()).c();
				if (target2 is eHA)
				{
					second = (eHA)target2;
				}
			}
			if (first != null && second != null)
			{
				eiF startRow = first.W();
				eiF startColumn = first.g();
				eiF endRow = second.W();
				eiF endColumn = second.g();
				// Orders both ends with eiF.r and rebuilds them on sheet l(sheet) before moving.
				// Only the second end is moved through k with adjustFlag.
				eiF lower = eiF.r(startRow, endRow, row, mode);
				int sheetIndex = l(sheet);
				if (startRow != lower)
				{
					eiF swap = startRow;
					startRow = endRow;
					endRow = swap;
				}
				lower = eiF.r(startColumn, endColumn, column, mode);
				if (startColumn != lower)
				{
					eiF swap2 = startColumn;
					startColumn = endColumn;
					endColumn = swap2;
				}
				first = new eHA(startRow, startColumn, sheetIndex, base.l);
				second = new eHA(endRow, endColumn, sheetIndex, base.l);
				eHy movedFirst = first.Dw(row, column, sheet);
				eHy movedSecond = second.k(row, column, sheet, adjustFlag);
				bool firstInvalid = IsInvalidReference(movedFirst);
				bool secondInvalid = IsInvalidReference(movedSecond);
				// If both ends become the eiW.edb node, that node replaces the whole range.
				if (firstInvalid && secondInvalid)
				{
					return movedFirst;
				}
				if (firstInvalid)
				{
					// With m() equal to 1, the invalid start column is set to X(), less the
					// current column when s() is true; with 4 the row is set instead. For example,
					// X() of 4 at column 2 with s() true gives 2.
					if (shift.m() == 1)
					{
						if (startColumn.s())
						{
							startColumn.d(shift.X() - column);
						}
						else
						{
							startColumn.d(shift.X());
						}
					}
					else if (shift.m() == 4)
					{
						if (startRow.s())
						{
							startRow.d(shift.X() - row);
						}
						else
						{
							startRow.d(shift.X());
						}
					}
				}
				else if (secondInvalid)
				{
					// The invalid end gets X() - 1 instead, so the same case gives 1.
					if (shift.m() == 1)
					{
						if (endColumn.s())
						{
							endColumn.d(shift.X() - 1 - column);
						}
						else
						{
							endColumn.d(shift.X() - 1);
						}
					}
					else if (shift.m() == 4)
					{
						if (endRow.s())
						{
							endRow.d(shift.X() - 1 - row);
						}
						else
						{
							endRow.d(shift.X() - 1);
						}
					}
				}
				// For an end that became invalid, the rebuilt eHA, made from the eiF values
				// adjusted above, is used instead of the error node.
				return new eHX(firstInvalid ? first : movedFirst, secondInvalid ? second : movedSecond,
					base.l, adjustFlag);
			}
			// When either end is not a cell reference, the copy returned wraps the original ends.
			return new eHX(g(), d(), base.l, adjustFlag);
		}

		private bool IsInvalidReference(eHy node)
		{
			return node is eHM && ((eHM)node).t() == eiW.edb;
		}

		public override void xM(eWA.bM location)
		{
			// Uses ehu, b and s as row, column and sheet; nothing is passed to l.i when t gives
			// eWT.egl.
			eWT range = t(location.ehu, location.b, location.s);
			if (!(range == eWT.egl))
			{
				base.l.i.X(location, range);
			}
		}

		public override object Clone()
		{
			return new eHX((eHy)g().Clone(), (eHy)d().Clone(), base.l, adjustFlag);
		}

		public override void xT()
		{
			if (g() != null)
			{
				g().xT();
			}
			if (d() != null)
			{
				d().xT();
			}
		}
	}
}
