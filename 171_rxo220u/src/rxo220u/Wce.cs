/*
 * Keeps a list of WcI ranges over a WSI sheet, with rowCount and columnCount read from sheet.G()
 * and sheet.d(). In each WcI, H to L are rows and J to t are columns, both ends inclusive. dta
 * marks a range as fixed (0) or spanning all rows (1), all columns (2) or both (3). f() widens the
 * stored ranges by dta and rereads the counts. T checks a range and merges it with the list, and
 * U, Y and S cut an area into pieces around stored ranges, using O for overlap and S for
 * containment.
 */
using System;

namespace rxo220u
{
	internal class Wce
	{
		private cup ranges = new cup();
		private WSI sheet = null;
		private int rowCount = 0;
		private int columnCount = 0;

		public Wce(WSI source)
		{
			sheet = source;
			rowCount = sheet.G();
			columnCount = sheet.d();
		}

		/// <summary>
		/// This also zeroes the counts, so until f() runs, T throws for any range whose end is zero
		/// or more.
		/// </summary>
		public void Y()
		{
			ranges.Clear();
			rowCount = 0;
			columnCount = 0;
		}

		public void w(WcI range)
		{
			ranges.Add(range);
		}

		public void C(WcI range)
		{
			ranges.Remove(range);
		}

		public void f()
		{
			for (int index = 0; index < ranges.O(); index++)
			{
				WcI range = (WcI)ranges.C(index);
				Normalize(range);
			}

			rowCount = sheet.G();
			columnCount = sheet.d();
		}

		public int K()
		{
			int count = ranges.O();
			return count;
		}

		public cup h(WcI area)
		{
			cup result = new cup();

			for (int index = 0; index < ranges.O(); index++)
			{
				WcI range = (WcI)ranges.R(index);

				if (S(area, range))
				{
					result.Add(range);
				}
			}

			cup found = result;
			return found;
		}

		/// <summary>
		/// Widens source in place for dta 1 or 2, checks it and copies it into target. For dta 0,
		/// it then grows target to the bounding box of each stored range it overlaps and takes that
		/// range's dta. The list is walked once, so a range that overlaps only after later growth
		/// is not merged.
		/// </summary>
		public void T(WcI source, WcI target)
		{
			if (source.dta == 2)
			{
				source.J = 0;
				source.t = sheet.d() - 1;
			}
			else if (source.dta == 1)
			{
				source.H = 0;
				source.L = sheet.G() - 1;
			}

			if (source.t >= columnCount || source.J < 0)
			{
				throw new WWf(510, "Column is out of range.");
			}

			if (source.L >= rowCount || source.H < 0)
			{
				throw new WWf(511, "Row is out of range.");
			}

			target.H = source.H;
			target.J = source.J;
			target.L = source.L;
			target.t = source.t;
			target.dta = source.dta;

			if (target.dta == 0)
			{
				for (int index = 0; index < ranges.O(); index++)
				{
					WcI existing = (WcI)ranges.R(index);

					if (O(target, existing))
					{
						if (target.H > existing.H)
						{
							target.H = existing.H;
						}

						if (target.J > existing.J)
						{
							target.J = existing.J;
						}

						if (target.L < existing.L)
						{
							target.L = existing.L;
						}

						if (target.t < existing.t)
						{
							target.t = existing.t;
						}

						target.dta = existing.dta;
					}
				}
			}
		}

		public WcI x(int index)
		{
			WcI range = (WcI)ranges.R(index);
			return range;
		}

		public static bool O(WcI first, WcI second)
		{
			// Overlap is inclusive: rows 0-2 and 2-5 overlap through row 2, but rows 0-2 and 3-5
			// do not.
			bool overlaps = (first.L >= second.H && first.t >= second.J && first.H <= second.L && first.J <= second.t);
			return overlaps;
		}

		public static bool S(WcI outer, WcI inner)
		{
			bool contains = (inner.H >= outer.H && inner.J >= outer.J && inner.L <= outer.L && inner.t <= outer.t);
			return contains;
		}

		/// <summary>
		/// Only ranges that overlap area without lying inside it are used. Each one re-splits every
		/// current piece, so the result grows with each such range.
		/// </summary>
		public cup U(WcI area)
		{
			cup pieces = new cup();
			cup overlapping = new cup();

			for (int index = 0; index < ranges.O(); index++)
			{
				WcI range = (WcI)ranges.R(index);

				if (!S(area, range) && O(area, range))
				{
					overlapping.Add(range);
				}
			}

			pieces.Add(area);

			for (int index = 0; index < overlapping.O(); index++)
			{
				WcI range = (WcI)overlapping.C(index);
				cup next = new cup();

				for (int pieceIndex = 0; pieceIndex < pieces.O(); pieceIndex++)
				{
					WcI piece = (WcI)pieces.C(pieceIndex);
					cup split = SplitByRows(piece, range);
					next.E(split);
				}

				pieces = next;
			}

			cup result = pieces;
			return result;
		}

		public cup Y(WcI area)
		{
			cup pieces = new cup();
			cup overlapping = new cup();

			for (int index = 0; index < ranges.O(); index++)
			{
				WcI range = (WcI)ranges.R(index);

				if (!S(area, range) && O(area, range))
				{
					overlapping.Add(range);
				}
			}

			pieces.Add(area);

			for (int index = 0; index < overlapping.O(); index++)
			{
				WcI range = (WcI)overlapping.C(index);
				cup next = new cup();

				for (int pieceIndex = 0; pieceIndex < pieces.O(); pieceIndex++)
				{
					WcI piece = (WcI)pieces.C(pieceIndex);
					cup split = SplitByColumns(piece, range);
					next.E(split);
				}

				pieces = next;
			}

			cup result = pieces;
			return result;
		}

		/// <summary>
		/// Returns the parts of area that its contained ranges leave uncovered. It returns area
		/// itself when none are contained, and nothing when the first contained range also contains
		/// area. Example: area rows 0-3 cols 0-3 with one range rows 1-2 cols 1-2 gives edges
		/// 0,1,3,4 both ways, which makes 9 cells, and 8 remain after the centre is dropped.
		/// </summary>
		public cup S(WcI area)
		{
			cup result = new cup();
			cup contained = h(area);

			if (contained.O() == 0)
			{
				result.Add(area);
				return result;
			}
			else if (S((WcI)contained.C(0), area))
			{
				return result;
			}

			cup rows = new cup();
			cup columns = new cup();
			// Stored ends are inclusive and the grid reads each cell as start to next start minus
			// one. End edges are therefore kept one past the inclusive end.
			rows.Add(area.H);
			rows.Add(area.L + 1);
			columns.Add(area.J);
			columns.Add(area.t + 1);

			for (int index = 0; index < contained.O(); index++)
			{
				WcI range = (WcI)contained.C(index);

				if (!rows.Contains(range.H))
				{
					rows.Add(range.H);
				}

				if (!rows.Contains(range.L + 1))
				{
					rows.Add(range.L + 1);
				}

				if (!columns.Contains(range.J))
				{
					columns.Add(range.J);
				}

				if (!columns.Contains(range.t + 1))
				{
					columns.Add(range.t + 1);
				}
			}

			SortAscending(rows);
			SortAscending(columns);

			for (int columnIndex = 0; columnIndex < columns.O() - 1; columnIndex++)
			{
				for (int rowIndex = 0; rowIndex < rows.O() - 1; rowIndex++)
				{
					WcI cell = new WcI(0, 0, 0, 0);
					cell.J = (int)columns.C(columnIndex);
					cell.t = (int)columns.C(columnIndex + 1) - 1;
					cell.H = (int)rows.C(rowIndex);
					cell.L = (int)rows.C(rowIndex + 1) - 1;
					result.Add(cell);
				}
			}

			for (int cellIndex = 0; cellIndex < result.O(); cellIndex++)
			{
				for (int rangeIndex = 0; rangeIndex < contained.O(); rangeIndex++)
				{
					WcI range = (WcI)contained.C(rangeIndex);

					if (S(range, (WcI)result.C(cellIndex)))
					{
						result.T(cellIndex);
						// After result.T(cellIndex), the same index is read again on the next
						// pass.
						cellIndex--;
						break;
					}
				}
			}

			return result;
		}

		private cup SplitByRows(WcI piece, WcI range)
		{
			cup result = new cup();

			if (!O(piece, range))
			{
				result.Add(piece);
				return result;
			}

			if (range.H > piece.H)
			{
				result.Add(new WcI(piece.H, piece.J, range.H - 1, piece.t));
			}

			if (range.L < piece.L)
			{
				result.Add(new WcI(range.L + 1, piece.J, piece.L, piece.t));
			}

			// Example: piece rows 0-9 cols 0-9 and range rows 3-5 cols 2-12 give rows 0-2 and rows
			// 6-9 over cols 0-9, then rows 3-5 over cols 2-9. The middle rows take the row span of
			// range, not of piece.
			result.Add(new WcI(range.H, piece.J > range.J ? piece.J : range.J, range.L, piece.t < range.t ? piece.t : range.t));
			return result;
		}

		private cup SplitByColumns(WcI piece, WcI range)
		{
			cup result = new cup();

			if (!O(piece, range))
			{
				result.Add(piece);
				return result;
			}

			if (range.J > piece.J)
			{
				result.Add(new WcI(piece.H, piece.J, piece.L, range.J - 1));
			}

			if (range.t < piece.t)
			{
				result.Add(new WcI(piece.H, range.t + 1, piece.L, piece.t));
			}

			// This mirrors SplitByRows. Piece rows 0-9 cols 0-9 and range rows 2-12 cols 3-5 give
			// cols 0-2 and cols 6-9, then rows 2-9 over cols 3-5.
			result.Add(new WcI(piece.H > range.H ? piece.H : range.H, range.J, piece.L < range.L ? piece.L : range.L, range.t));
			return result;
		}

		/// <summary>
		/// dta 3 is handled here but not in T. dta 0 and any other value leave the range as it is.
		/// </summary>
		private void Normalize(WcI range)
		{
			if (range.dta == 2)
			{
				range.J = 0;
				range.t = sheet.d() - 1;
			}
			else if (range.dta == 1)
			{
				range.H = 0;
				range.L = sheet.G() - 1;
			}
			else if (range.dta == 3)
			{
				range.H = range.J = 0;
				range.t = sheet.d() - 1;
				range.L = sheet.G() - 1;
			}
		}

		private void SortAscending(cup values)
		{
			if (values == null || values.O() <= 1)
			{
				return;
			}

			int last = values.O() - 1;
			bool swapped = false;

			// Each pass walks from the end down to index pass and acts when a value is below its
			// predecessor. A pass with no such case ends the sort early.
			for (int pass = 0; pass < last; pass++)
			{
				swapped = false;

				for (int index = last; index > pass; index--)
				{
					int current = (int)values.C(index);
					int previous = (int)values.C(index - 1);

					if (current < previous)
					{
						int moved = (int)values.C(index);
						values.T(index);
						values.V(moved, index - 1);
						swapped = true;
					}
				}

				if (!swapped)
				{
					break;
				}
			}
		}
	}
}
