/*
 * Represents a range between two endpoints, each either a CellReference or a ReferenceNode that
 * wraps one. ResolveRange turns the endpoints into one ordered IDependent on a single sheet;
 * EvaluateCore wraps it in an ArgumentList, and Attach registers it with the engine's cell table.
 * Resolve rewrites both endpoints for the engine's pending row or column change, and ToText prints
 * them as first:last.
 */
using System;




using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class RangeReference : BinaryOperatorNode
	{
		
		/// <summary>
		/// Passed as the extend flag to the last endpoint's shift. When true, an insertion that
		/// starts right after that endpoint still moves it, so the range grows.
		/// </summary>
		private bool allowOpenRange;
		
		
		public RangeReference(ExpressionNode left, ExpressionNode right, FormulaEngine engine) : base(InfixOperator.Range, left, right, engine)
		{
			
			allowOpenRange = false;
		}
		
		public RangeReference(ExpressionNode left, ExpressionNode right, FormulaEngine engine, bool allowOpen) : base(InfixOperator.Range, left, right, engine)
		{
			
			allowOpenRange = allowOpen;
		}
		
		/// <summary>
		/// An unresolved range gives ValueError. A range that contains the evaluating cell gives
		/// CircularError unless the flags say errors are ignored.
		/// </summary>
		protected internal override object EvaluateCore(int row, int column, int sheet, EvaluationFlags flags)
		{
			
			IDependent range = ResolveRange(row, column, sheet);
			
			object result;
			
			bool ok = !object.ReferenceEquals(range, IDependent.Empty);
			
			if (!ok)
			{
				
				result = Sentinel.ValueError;
			}
			
			else
			{
				
				
				ok = !range.Contains(sheet, row, column) || flags.IsIgnoringErrors();
				
				if (!ok)
				{
					
					result = Sentinel.CircularError;
				}
				
				else
				{
					
					
					result = new ArgumentList(range, base.context);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Both endpoints must be cell references, bare or wrapped, in any of the four
		/// combinations; any other shape gives IDependent.Empty.
		/// </summary>
		public IDependent ResolveRange(int row, int column, int sheet)
		{
			
			CellReference first = null;
			
			CellReference last = null;
			
			
			bool flag = !(GetLeft() is CellReference) || !(GetRight() is CellReference);
			
			if (!flag)
			{
				
				first = ((CellReference) GetLeft());
				
				last = ((CellReference) GetRight());
			}
			
			else
			
			{
				
				flag = !(GetLeft() is CellReference) || !(GetRight() is ReferenceNode);
				
				if (!flag)
				{
					
					flag = !(((ReferenceNode) GetRight()).GetReferenced() is CellReference);
					
					if (!flag)
					{
						
						first = ((CellReference) GetLeft());
						
						last = ((CellReference) ((ReferenceNode) GetRight()).GetReferenced());
					}
				}
				
				else
				
				{
					
					flag = !(GetLeft() is ReferenceNode) || !(GetRight() is CellReference);
					
					if (!flag)
					{
						
						flag = !(((ReferenceNode) GetLeft()).GetReferenced() is CellReference);
						
						if (!flag)
						{
							
							first = ((CellReference) ((ReferenceNode) GetLeft()).GetReferenced());
							
							last = ((CellReference) GetRight());
						}
					}
					
					else
					
					{
						
						flag = !(GetLeft() is ReferenceNode) || !(GetRight() is ReferenceNode);
						
						if (!flag)
						{
							
							flag = !(((ReferenceNode) GetLeft()).GetReferenced() is CellReference) || !(((ReferenceNode) GetRight()).GetReferenced() is CellReference);
							
							if (!flag)
							{
								
								first = ((CellReference) ((ReferenceNode) GetLeft()).GetReferenced());
								
								last = ((CellReference) ((ReferenceNode) GetRight()).GetReferenced());
							}
						}
					}
				}
			}
			
			
			flag = first != null && last != null;
			
			if (!flag)
			{
				return IDependent.Empty;
			}
			
			
			int firstRow = -1;
			
			int lastRow = -1;
			
			int firstColumn = -1;
			
			int lastColumn = -1;
			
			
			// The first endpoint's sheet decides the range's sheet, falling back to the evaluating
			// sheet when it names none. A last endpoint that names a different sheet gives Empty;
			// one that names no sheet is accepted.
			int sheetId = first.GetSheetId();
			
			flag = !(sheetId == -1);
			
			if (!flag)
			{
				
				sheetId = sheet;
			}
			
			
			int otherSheetId = last.GetSheetId();
			
			flag = sheetId == -1 || otherSheetId == -1 || sheetId == otherSheetId;
			
			if (!flag)
			{
				
				return IDependent.Empty;
			}
			
			
			
			// A sheet without a name gives Empty.
			string sheetName = base.context.Host.GetSheetName(sheetId);
			
			flag = !StringUtil2.IsNullOrEmpty(sheetName);
			
			if (!flag)
			{
				
				return IDependent.Empty;
			}
			
			
			
			firstRow = first.GetRowAxis().ToAbsolute(row);
			
			firstColumn = first.GetColumnAxis().ToAbsolute(column);
			
			lastRow = last.GetRowAxis().ToAbsolute(row);
			
			lastColumn = last.GetColumnAxis().ToAbsolute(column);
			
			
			int rowCount = base.context.Host.GetRowCount(sheetId);
			
			int columnCount = base.context.Host.GetColumnCount(sheetId);
			
			
			// When both rows resolve to -1, the row span becomes 0 through the row count, and
			// columns are handled the same way. A single -1 is left for the bounds check below.
			flag = firstRow != -1 || !(lastRow == -1);
			
			if (!flag)
			{
				
				firstRow = 0;
				
				lastRow = rowCount;
			}
			
			flag = firstColumn != -1 || !(lastColumn == -1);
			
			if (!flag)
			{
				
				firstColumn = 0;
				
				lastColumn = columnCount;
			}
			
			// The corners are swapped into order, so endpoints at row 4, column 1 and row 0,
			// column 0 give rows 0 to 4 and columns 0 to 1.
			flag = firstRow <= lastRow;
			
			if (!flag)
			{
				
				int swap = firstRow;
				
				firstRow = lastRow;
				
				lastRow = swap;
			}
			
			flag = firstColumn <= lastColumn;
			
			if (!flag)
			{
				
				int swap = firstColumn;
				
				firstColumn = lastColumn;
				
				lastColumn = swap;
			}
			
			// Both ordered corners must lie within the sheet's row and column counts, or the
			// result is Empty.
			flag = !CellUtil.IsInBounds(rowCount, columnCount, firstRow, firstColumn) || !CellUtil.IsInBounds(rowCount, columnCount, lastRow, lastColumn);
			
			if (!flag)
			{
				
				return new IDependent(sheetId, firstRow, firstColumn, lastRow, lastColumn);
			}
			
			
			return IDependent.Empty;
		}
		
		public void SetAllowOpenRange(bool value)
		{
			
			allowOpenRange = value;
		}
		
		/// <summary>
		/// With two bare cell references, AxisIndex.Lower decides which endpoint's row and column
		/// print first, so the text comes out ordered. Only the first part carries the sheet
		/// prefix; the second is printed with sheet -1. Any other endpoint shape falls back to the
		/// base text.
		/// </summary>
		public override string ToText(int row, int column, int sheet)
		{
			
			CellReference first;
			
			CellReference last;
			
			
			bool flag = !(GetLeft() is CellReference) || !(GetRight() is CellReference);
			
			if (!flag)
			{
				
				first = ((CellReference) GetLeft());
				
				last = ((CellReference) GetRight());
				
				
				AxisIndex firstRowAxis = AxisIndex.Lower(first.GetRowAxis(), last.GetRowAxis(), row, base.context.IsEvaluating);
				
				AxisIndex lastRowAxis = ReferenceEquals(firstRowAxis, first.GetRowAxis()) ? last.GetRowAxis() : first.GetRowAxis();
				
				AxisIndex firstColumnAxis = AxisIndex.Lower(first.GetColumnAxis(), last.GetColumnAxis(), column, base.context.IsEvaluating);
				
				AxisIndex lastColumnAxis = ReferenceEquals(firstColumnAxis, first.GetColumnAxis()) ? last.GetColumnAxis() : first.GetColumnAxis();
				
				
				XmlBuilder builder = new XmlBuilder();
				
				builder.Append(CellReference.FormatCellReference(firstRowAxis, firstColumnAxis, row, column, first.GetSheetId(), sheet, base.context));
				
				builder.Append(":");
				
				builder.Append(CellReference.FormatCellReference(lastRowAxis, lastColumnAxis, row, column, -1, sheet, base.context));
				
				
				return builder.ToString();
			}
			
			return base.ToText(row, column, sheet);
		}
		
		/// <summary>
		/// Reads the sheet of the left endpoint, looking through a ReferenceNode and, inside one,
		/// the left side of a nested range. A result of -1 becomes defaultSheet.
		/// </summary>
		public int ResolveSheet(int defaultSheet)
		{
			
			int sheetId = -1;
			
			bool flag = !(GetLeft() is CellReference);
			
			if (!flag)
			{
				
				CellReference cell = ((CellReference) GetLeft());
				
				sheetId = cell.GetSheetId();
			}
			
			else
			
			{
				
				flag = !(GetLeft() is ReferenceNode);
				
				if (!flag)
				{
					
					ExpressionNode inner = ((ReferenceNode) GetLeft()).GetReferenced();
					
					flag = !(inner is CellReference);
					
					if (!flag)
					{
						
						CellReference target = ((CellReference) inner);
						
						sheetId = target.GetSheetId();
					}
					
					else
					
					{
						
						flag = !(inner is RangeReference);
						
						if (!flag)
						{
							
							ExpressionNode innerLeft = ((RangeReference) inner).GetLeft();
							
							flag = !(innerLeft is CellReference);
							
							if (!flag)
							{
								
								sheetId = ((CellReference) innerLeft).GetSheetId();
							}
						}
					}
				}
			}
			
			
			flag = !(sheetId == -1);
			
			if (!flag)
			{
				
				sheetId = defaultSheet;
			}
			
			
			return sheetId;
		}
		
		/// <summary>
		/// When both endpoints are cell references, it orders their axes, rebuilds them on the
		/// shared sheet and shifts them. The first endpoint goes through CellReference.Resolve; the
		/// last goes through ShiftCell with allowOpenRange. The rebuilt endpoints reuse the
		/// original AxisIndex objects, so the shifts change those objects in place.
		/// </summary>
		public override ExpressionNode Resolve(int row, int column, int sheet)
		{
			
			CellRange change = base.context.GetPendingChange();
			
			CellReference first = null;
			
			CellReference last = null;
			
			
			
			bool r1c1 = base.context.IsEvaluating;
			
			ExpressionNode inner;
			
			AxisIndex firstRow;
			
			AxisIndex firstColumn;
			
			AxisIndex lastRow;
			
			AxisIndex lastColumn;
			
			AxisIndex lower;
			
			int sheetId;
			
			AxisIndex swap;
			
			ExpressionNode resolvedFirst;
			
			ExpressionNode resolvedLast;
			
			bool firstDeleted;
			
			bool lastDeleted;

			ExpressionNode result;

			
			bool flag = !(GetLeft() is CellReference);
			
			if (!flag)
			{
				
				first = ((CellReference) GetLeft());
			}
			
			else
			
			{
				
				flag = !(GetLeft() is ReferenceNode);
				
				if (!flag)
				{
					
					inner = ((ReferenceNode) GetLeft()).GetReferenced();
					
					flag = !(inner is CellReference);
					
					if (!flag)
					{
						
						first = ((CellReference) inner);
					}
				}
			}
			
			
			flag = !(GetRight() is CellReference);
			
			if (!flag)
			{
				
				last = ((CellReference) GetRight());
			}
			
			else
			
			{
				
				flag = !(GetRight() is ReferenceNode);
				
				if (!flag)
				{
					
					inner = ((ReferenceNode) GetRight()).GetReferenced();
					
					flag = !(inner is CellReference);
					
					if (!flag)
					{
						
						last = ((CellReference) inner);
					}
				}
			}
			
			
			flag = first == null || last == null;
			
			if (!flag)
			{
				
				firstRow = first.GetRowAxis();
				
				firstColumn = first.GetColumnAxis();
				
				lastRow = last.GetRowAxis();
				
				lastColumn = last.GetColumnAxis();
				
				lower = AxisIndex.Lower(firstRow, lastRow, row, r1c1);
				
				sheetId = ResolveSheet(sheet);
				
				flag = ReferenceEquals(firstRow, lower);
				
				if (!flag)
				{
					
					swap = firstRow;
					
					firstRow = lastRow;
					
					lastRow = swap;
				}
				
				lower = AxisIndex.Lower(firstColumn, lastColumn, column, r1c1);
				
				flag = ReferenceEquals(firstColumn, lower);
				
				if (!flag)
				{
					
					swap = firstColumn;
					
					firstColumn = lastColumn;
					
					lastColumn = swap;
				}
				
				first = new CellReference(firstRow, firstColumn, sheetId, base.context);
				
				last = new CellReference(lastRow, lastColumn, sheetId, base.context);
				
				resolvedFirst = first.Resolve(row, column, sheet);
				
				resolvedLast = last.ShiftCell(row, column, sheet, allowOpenRange);
				
				firstDeleted = IsReferenceError(resolvedFirst);
				
				lastDeleted = IsReferenceError(resolvedLast);
				
				// When both endpoints fall inside the removed block, the whole range becomes the
				// first endpoint's RefError node.
				flag = !firstDeleted || !lastDeleted;
				
				if (!flag)
				{
					
					return resolvedFirst;
				}
				
				
				// When only the first endpoint was removed, it moves to the block's start; a
				// relative axis gets start minus the formula's column or row. Example: absolute
				// columns 2 to 5 with start 1, count 2 removed: the first becomes 1 and the last
				// shifts from 5 to 3, giving 1 to 3.
				flag = !firstDeleted;
				
				if (!flag)
				{
					
					flag = !(change.GetFirstColumn() == 1);
					
					if (!flag)
					{
						
						flag = !firstColumn.IsRelative();
						
						if (!flag)
						{
							
							firstColumn.SetOffset(change.GetLastRow() - column);
						}
						
						else
						
						{
							
							firstColumn.SetOffset(change.GetLastRow());
						}
					}
					
					else
					
					{
						
						flag = !(change.GetFirstColumn() == 4);
						
						if (!flag)
						{
							
							flag = !firstRow.IsRelative();
							
							if (!flag)
							{
								
								firstRow.SetOffset(change.GetLastRow() - row);
							}
							
							else
							
							{
								
								firstRow.SetOffset(change.GetLastRow());
							}
						}
					}
				}
				
				else
				
				{
					
					// When only the last endpoint was removed, it moves to start - 1, the last
					// position before the block.
					flag = !lastDeleted;
					
					if (!flag)
					{
						
						flag = !(change.GetFirstColumn() == 1);
						
						if (!flag)
						{
							
							flag = !lastColumn.IsRelative();
							
							if (!flag)
							{
								
								lastColumn.SetOffset(change.GetLastRow() - 1 - column);
							}
							
							else
							
							{
								
								lastColumn.SetOffset(change.GetLastRow() - 1);
							}
						}
						
						else
						
						{
							
							flag = !(change.GetFirstColumn() == 4);
							
							if (!flag)
							{
								
								flag = !lastRow.IsRelative();
								
								if (!flag)
								{
									
									lastRow.SetOffset(change.GetLastRow() - 1 - row);
								}
								
								else
								
								{
									
									lastRow.SetOffset(change.GetLastRow() - 1);
								}
							}
						}
					}
				}
				
				// A removed endpoint is replaced by its rebuilt, clamped reference; a surviving
				// one keeps its shifted result.
				return new RangeReference(firstDeleted ? first : resolvedFirst, lastDeleted ? last : resolvedLast, base.context, allowOpenRange);
			}
			
			
			// When either side is not a cell reference, the new node is built from the original
			// sides.
			result = new RangeReference(GetLeft(), GetRight(), base.context, allowOpenRange);

			return result;
		}
		
		/// <summary>
		/// True only for an ErrorNode whose error is RefError itself, compared by reference.
		/// </summary>
		private bool IsReferenceError(ExpressionNode node)
		{
			
			bool result = node is ErrorNode && ReferenceEquals(((ErrorNode) node).GetError(), Sentinel.RefError);
			
			return result;
		}
		
		/// <summary>
		/// Registers nothing for an unresolvable range; otherwise the formula cell is registered
		/// against the whole rectangle in one call.
		/// </summary>
		public override void Attach(FormulaEngine.CellRecord cell)
		{
			
			int sheetId = ResolveSheet(cell.Sheet);
			
			IDependent range = ResolveRange(cell.Row, cell.Column, cell.Sheet);
			
			bool flag = !ReferenceEquals(range, IDependent.Empty);
			
			if (!flag)
			{
				
				return ;
			}
			
			
			base.context.Cells.Register(cell, range);
		}
		
		/// <summary>
		/// Both sides are cloned, so the copy never shares endpoint nodes with this range.
		/// </summary>
		public override object Clone()
		{
			
			object result = new RangeReference((ExpressionNode) GetLeft().Clone(), (ExpressionNode) GetRight().Clone(), base.context, allowOpenRange);
			
			return result;
		}

		/// <summary>
		/// Forwards Reset to both sides, skipping any side that is null.
		/// </summary>
		public override void Reset()
		{
			
			bool flag = GetLeft() == null;
			
			if (!flag)
			{
				
				GetLeft().Reset();
			}
			
			
			flag = GetRight() == null;
			
			if (!flag)
			{
				
				GetRight().Reset();
			}
		}
	}
}
