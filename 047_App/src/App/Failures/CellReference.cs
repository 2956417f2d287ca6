/*
 * Represents a reference to a single cell whose row and column are AxisIndex values resolved
 * against the cell that holds the formula. ResolveCell turns it into a one-cell IDependent, and
 * EvaluateCore turns that into a value or a range. FormatCellReference prints it in A1 form or in
 * R and C bracket form. ShiftCell rewrites its offsets for the engine's pending row or column
 * change, and Attach and Detach keep the target cell's dependents list in step with the formula.
 * ShiftCell edits the axis objects in place.
 */
using System;

using System.Collections.Generic;



using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class CellReference : ExpressionNode
	{
		
		/// <summary>
		/// Row position; ToAbsolute turns it into a zero-based index measured from the row passed
		/// in.
		/// </summary>
		private AxisIndex rowAxis;
		
		private AxisIndex columnAxis;
		
		/// <summary>
		/// -1 means the reference names no sheet and follows whichever sheet the formula is
		/// evaluated on.
		/// </summary>
		private int sheetId = -1;
		
		
		public CellReference(AxisIndex row, AxisIndex column, int sheet, FormulaEngine engine) : base(engine)
		{
			
			rowAxis = row;
			
			columnAxis = column;
			
			sheetId = sheet;
			
			base.context = engine;
		}
		
		/// <summary>
		/// With no sheet of its own, the reference uses the evaluating sheet. An Empty result from
		/// ResolveCell gives RefError. In strict mode the cell's value is returned: the engine's
		/// record is evaluated when one exists, otherwise the host supplies the raw value. Outside
		/// strict mode the one-cell range is wrapped in an ArgumentList, so the caller receives a
		/// reference rather than a value.
		/// </summary>
		protected internal override object EvaluateCore(int row, int column, int sheet, EvaluationFlags flags)
		{
			
			int targetSheet = sheetId;
			
			bool flag = !(targetSheet == -1);
			
			if (!flag)
			{
				
				targetSheet = sheet;
			}
			
			
			
			IDependent range = ResolveCell(row, column, targetSheet);
			
			flag = !ReferenceEquals(range, IDependent.Empty);
			
			if (!flag)
			{
				
				return Sentinel.RefError;
			}
			
			
			
			flag = !flags.IsStrictMode();
			
			if (!flag)
			{
				
				FormulaEngine.CellRecord cell = base.context.GetOrCreateCell(targetSheet, range.GetRow(), range.GetColumn(), false);
				
				flag = cell == null;
				
				if (!flag)
				{
					
					return cell.Evaluate();
				}
				
				
				return base.context.Host.GetCellValue(targetSheet, range.GetRow(), range.GetColumn());
			}
			
			
			return new ArgumentList(range, base.context);
		}
		
		/// <summary>
		/// Returns a range whose first and last corners are the same cell. Returns IDependent.Empty
		/// when the sheet is -1 or when the absolute indices fall outside the host's row and column
		/// counts for that sheet.
		/// </summary>
		public IDependent ResolveCell(int row, int column, int sheet)
		{
			
			bool flag = !(sheet == -1);
			
			if (!flag)
			{
				
				return IDependent.Empty;
			}
			
			
			int rowIndex = rowAxis.ToAbsolute(row);
			
			int columnIndex = columnAxis.ToAbsolute(column);
			
			flag = CellUtil.IsInBounds(base.context.Host.GetRowCount(sheet), base.context.Host.GetColumnCount(sheet), rowIndex, columnIndex);
			
			if (!flag)
			{
				
				return IDependent.Empty;
			}
			
			
			return new IDependent(sheet, rowIndex, columnIndex, rowIndex, columnIndex);
		}
		
		public override string ToText(int row, int column, int sheet)
		{
			
			return FormatCellReference(rowAxis, columnAxis, row, column, sheetId, sheet, base.context);
		}
		
		public AxisIndex GetRowAxis()
		{
			
			AxisIndex result = rowAxis;
			
			return result;
		}
		
		public AxisIndex GetColumnAxis()
		{
			
			AxisIndex result = columnAxis;
			
			return result;
		}
		
		public int GetSheetId()
		{
			
			int result = sheetId;
			
			return result;
		}
		
		/// <summary>
		/// Produces RefError's text when an index is negative on an axis that is not
		/// AxisIndex.Whole, when the named sheet has no name, or when an index reaches that sheet's
		/// row or column count. A named sheet is written as Name!, or as 'Name'! when
		/// ValueFormatter does not accept it as a plain name. With no sheet, the current sheet's
		/// bounds are checked only if that sheet has a name.
		/// </summary>
		public static string FormatCellReference(AxisIndex rowRef, AxisIndex columnRef, int row, int column, int sheet, int currentSheet, FormulaEngine engine)
		{
			
			XmlBuilder builder = new XmlBuilder();
			
			int rowIndex = rowRef.ToAbsolute(row);
			
			int columnIndex = columnRef.ToAbsolute(column);
			
			
			// A Whole axis may resolve below zero; that part is then left out of the text, so the
			// reference prints only its other axis.
			bool flag = (ReferenceEquals(rowRef, AxisIndex.Whole) || rowIndex >= 0) && (ReferenceEquals(columnRef, AxisIndex.Whole) || !(columnIndex < 0));
			
			if (!flag)
			{
				
				return Sentinel.RefError.GetText();
			}
			
			
			string sheetName;
			
			bool plain;
			
			flag = sheet == -1;
			
			if (!flag)
			{
				
				sheetName = engine.Host.GetSheetName(sheet);
				
				flag = !StringUtil2.IsNullOrEmpty(sheetName);
				
				if (!flag)
				{
					
					return Sentinel.RefError.GetText();
				}
				
				
				flag = rowIndex < engine.Host.GetRowCount(sheet) && columnIndex < engine.Host.GetColumnCount(sheet);
				
				if (!flag)
				{
					
					return Sentinel.RefError.GetText();
				}
				
				
				string name = sheetName;
				
				plain = true;
				
				flag = ValueFormatter.IsPlainName(name);
				
				if (!flag)
				{
					
					plain = false;
				}
				
				flag = plain;
				
				if (!flag)
				{
					
					builder.Append("'");
				}
				
				
				builder.Append(name);
				
				flag = plain;
				
				if (!flag)
				{
					
					builder.Append("'");
				}
				
				
				builder.Append("!");
			}
			
			else
			
			{
				
				string currentName = engine.Host.GetSheetName(currentSheet);
				
				flag = StringUtil2.IsNullOrEmpty(currentName);
				
				if (!flag)
				{
					
					flag = rowIndex < engine.Host.GetRowCount(currentSheet) && columnIndex < engine.Host.GetColumnCount(currentSheet);
					
					if (!flag)
					{
						
						return Sentinel.RefError.GetText();
					}
				}
			}
			
			
			// While the engine is evaluating, R and C form is written. A relative axis with offset
			// 0 gives just R, offset -2 gives R[-2], and an absolute axis at index 4 gives R5.
			flag = !engine.IsEvaluating;
			
			if (!flag)
			{
				
				flag = rowIndex < 0;
				
				if (!flag)
				{
					
					builder.Append("R");
					
					flag = !rowRef.IsRelative();
					
					if (!flag)
					{
						
						flag = rowRef.GetOffset() == 0;
						
						if (!flag)
						{
							
							builder.Append("[");
							
							builder.Append(rowRef.GetOffset());
							
							builder.Append("]");
						}
					}
					
					else
					
					{
						
						builder.Append(rowIndex + 1);
					}
				}
				
				
				flag = columnIndex < 0;
				
				if (!flag)
				{
					
					builder.Append("C");
					
					flag = !columnRef.IsRelative();
					
					if (!flag)
					{
						
						flag = columnRef.GetOffset() == 0;
						
						if (!flag)
						{
							
							builder.Append("[");
							
							builder.Append(columnRef.GetOffset());
							
							builder.Append("]");
						}
					}
					
					else
					
					{
						
						builder.Append(columnIndex + 1);
					}
				}
			}
			
			else
			
			{
				
				// Otherwise A1 form is written, column before row, each part preceded by $ when
				// absolute; an absolute row at index 4 prints as $5 after the column name.
				flag = columnIndex < 0;
				
				if (!flag)
				{
					
					flag = columnRef.IsRelative();
					
					if (!flag)
					{
						
						builder.Append("$");
					}
					
					
					builder.Append(ValueFormatter.GetColumnName(columnIndex));
				}
				
				
				flag = rowIndex < 0;
				
				if (!flag)
				{
					
					flag = rowRef.IsRelative();
					
					if (!flag)
					{
						
						builder.Append("$");
					}
					
					
					builder.Append(rowIndex + 1);
				}
			}
			
			
			return builder.ToString();
		}
		
		public override ExpressionNode Resolve(int row, int column, int sheet)
		{
			
			return this.ShiftCell(row, column, sheet, false);
		}
		
		/// <summary>
		/// Rewrites the reference for the engine's pending change and returns a new node over the
		/// same axis objects. Returns an ErrorNode holding RefError when the reference is out of
		/// bounds or falls inside a removed block. The change's GetFirstColumn value picks the
		/// case, GetFirstRow is the changed sheet, GetLastRow is the start index and GetLastColumn
		/// is the count. Cases 1 and 2 act on columns; cases 4 and 3 act on rows. A sheet argument
		/// of -1 is replaced by sheetId.
		/// </summary>
		public ExpressionNode ShiftCell(int row, int column, int sheet, bool extend)
		{
			
			CellRange change = base.context.GetPendingChange();
			
			bool flag = !(sheet == -1);
			
			if (!flag)
			{
				
				sheet = sheetId;
			}
			
			
			int targetSheet = sheetId;
			
			flag = !(targetSheet == -1);
			
			if (!flag)
			{
				
				targetSheet = sheet;
			}
			
			
			
			int rowIndex = rowAxis.ToAbsolute(row);
			
			int columnIndex = columnAxis.ToAbsolute(column);
			
			flag = CellUtil.IsInBounds(base.context.Host.GetRowCount(targetSheet), base.context.Host.GetColumnCount(targetSheet), rowIndex, columnIndex);
			
			if (!flag)
			{
				
				return new ErrorNode(Sentinel.RefError, base.context);
			}
			
			
			// Case 1: a column in [start, start + count) on the changed sheet becomes RefError,
			// and positions past the block are pulled back by count.
			flag = !(change.GetFirstColumn() == 1);
			
			if (!flag)
			{
				
				int start = change.GetLastRow();
				
				int count = change.GetLastColumn();
				
				flag = targetSheet != change.GetFirstRow() || columnIndex < start || !(columnIndex < start + count);
				
				if (!flag)
				{
					
					return new ErrorNode(Sentinel.RefError, base.context);
				}
				
				
				flag = !(targetSheet == sheet);
				
				if (!flag)
				{
					
					flag = !columnAxis.IsRelative();
					
					if (!flag)
					{
						
						// A relative reference is adjusted only when the block overlaps the span
						// between the formula's column and the target column. Example: a formula
						// in column 10 with offset -8 targets column 2. Removing start 4, count 2
						// gives low 2 and high 10, so the offset becomes -6, which still reaches
						// column 2 from the formula's new column 8.
						int low = System.Math.Min(columnIndex, column);
						
						int high = System.Math.Max(columnIndex, column);
						
						flag = low >= start + count || !(high > start);
						
						if (!flag)
						{
							
							int offset = columnAxis.GetOffset();
							
							columnAxis.SetOffset(offset >= 0 ? offset - count : offset + count);
						}
					}
					
					else
					
					{
						
						// An absolute column past start is set to its index minus count.
						flag = columnIndex <= start;
						
						if (!flag)
						{
							
							columnAxis.SetOffset(columnIndex - count);
						}
					}
				}
				
				else
				
				{
					
					// The target sits on a different sheet from the formula. If the formula's own
					// sheet changed and the formula's column is past start, the relative offset
					// grows by count so it keeps the same target. Otherwise, a target column past
					// start has its offset reduced by count.
					flag = !(sheet == change.GetFirstRow());
					
					if (!flag)
					{
						
						flag = !columnAxis.IsRelative() || !(change.GetLastRow() < column);
						
						if (!flag)
						{
							
							columnAxis.SetOffset(columnAxis.GetOffset() + count);
						}
					}
					
					else
					
					{
						
						flag = change.GetLastRow() >= columnIndex;
						
						if (!flag)
						{
							
							columnAxis.SetOffset(columnAxis.GetOffset() - count);
						}
					}
				}
			}
			
			else
			
			{
				
				// Case 2 uses the same tests as case 1, but it moves offsets forward by count and
				// never produces RefError. With extend set, a block that starts right after the
				// position (start equals index + 1) also shifts it, which lets a range's last
				// endpoint grow with an insertion at its edge.
				flag = !(change.GetFirstColumn() == 2);
				
				if (!flag)
				{
					
					int start = change.GetLastRow();
					
					int count = change.GetLastColumn();
					
					flag = !(targetSheet == sheet);
					
					if (!flag)
					{
						
						flag = !columnAxis.IsRelative();
						
						if (!flag)
						{
							
							int low = System.Math.Min(columnIndex, column);
							
							int high = System.Math.Max(columnIndex, column);
							
							flag = start <= low || start > high && (!extend || !(start == high + 1));
							
							if (!flag)
							{
								
								int offset = columnAxis.GetOffset();
								
								columnAxis.SetOffset(offset >= 0 ? offset + count : offset - count);
							}
						}
						
						else
						
						{
							
							flag = columnIndex < start && (!extend || !(start == columnIndex + 1));
							
							if (!flag)
							{
								
								columnAxis.SetOffset(columnIndex + count);
							}
						}
					}
					
					else
					
					{
						
						flag = !(sheet == change.GetFirstRow());
						
						if (!flag)
						{
							
							flag = !columnAxis.IsRelative() || change.GetLastRow() > column && (!extend || !(change.GetLastRow() == column + 1));
							
							if (!flag)
							{
								
								columnAxis.SetOffset(columnAxis.GetOffset() - count);
							}
						}
						
						else
						
						{
							
							flag = change.GetLastRow() > columnIndex && (!extend || !(change.GetLastRow() == columnIndex + 1));
							
							if (!flag)
							{
								
								columnAxis.SetOffset(columnAxis.GetOffset() + count);
							}
						}
					}
				}
				
				else
				
				{
					
					// Case 4 repeats case 1 for rows: a row in [start, start + count) on the
					// changed sheet gives RefError.
					flag = !(change.GetFirstColumn() == 4);
					
					if (!flag)
					{
						
						int start = change.GetLastRow();
						
						int count = change.GetLastColumn();
						
						flag = targetSheet != change.GetFirstRow() || rowIndex < start || !(rowIndex < start + count);
						
						if (!flag)
						{
							
							return new ErrorNode(Sentinel.RefError, base.context);
						}
						
						
						flag = !(targetSheet == sheet);
						
						if (!flag)
						{
							
							flag = !rowAxis.IsRelative();
							
							if (!flag)
							{
								
								int low = System.Math.Min(rowIndex, row);
								
								int high = System.Math.Max(rowIndex, row);
								
								flag = low >= start + count || !(high > start);
								
								if (!flag)
								{
									
									int offset = rowAxis.GetOffset();
									
									rowAxis.SetOffset(offset >= 0 ? offset - count : offset + count);
								}
							}
							
							else
							
							{
								
								flag = rowIndex <= start;
								
								if (!flag)
								{
									
									rowAxis.SetOffset(rowIndex - count);
								}
							}
						}
						
						else
						
						{
							
							flag = !(sheet == change.GetFirstRow());
							
							if (!flag)
							{
								
								flag = !rowAxis.IsRelative() || !(change.GetLastRow() < row);
								
								if (!flag)
								{
									
									rowAxis.SetOffset(rowAxis.GetOffset() + count);
								}
							}
							
							else
							
							{
								
								flag = change.GetLastRow() >= rowIndex;
								
								if (!flag)
								{
									
									rowAxis.SetOffset(rowAxis.GetOffset() - count);
								}
							}
						}
					}
					
					else
					
					{
						
						// Case 3 repeats case 2 for rows, including the extend rule.
						flag = !(change.GetFirstColumn() == 3);
						
						if (!flag)
						{
							
							int start = change.GetLastRow();
							
							int count = change.GetLastColumn();
							
							flag = !(targetSheet == sheet);
							
							if (!flag)
							{
								
								flag = !rowAxis.IsRelative();
								
								if (!flag)
								{
									
									int low = System.Math.Min(rowIndex, row);
									
									int high = System.Math.Max(rowIndex, row);
									
									flag = start <= low || start > high && (!extend || !(start == high + 1));
									
									if (!flag)
									{
										
										int offset = rowAxis.GetOffset();
										
										rowAxis.SetOffset(offset >= 0 ? offset + count : offset - count);
									}
								}
								
								else
								
								{
									
									flag = rowIndex < start && (!extend || !(start == rowIndex + 1));
									
									if (!flag)
									{
										
										rowAxis.SetOffset(rowIndex + count);
									}
								}
							}
							
							else
							
							{
								
								flag = !(sheet == change.GetFirstRow());
								
								if (!flag)
								{
									
									flag = !rowAxis.IsRelative() || change.GetLastRow() > row && (!extend || !(change.GetLastRow() == row + 1));
									
									if (!flag)
									{
										
										rowAxis.SetOffset(rowAxis.GetOffset() - count);
									}
								}
								
								else
								
								{
									
									flag = change.GetLastRow() > rowIndex && (!extend || !(change.GetLastRow() == rowIndex + 1));
									
									if (!flag)
									{
										
										rowAxis.SetOffset(rowAxis.GetOffset() + count);
									}
								}
							}
						}
					}
				}
			}
			
			
			return new CellReference(rowAxis, columnAxis, sheetId, base.context);
		}
		
		/// <summary>
		/// Adds the formula cell to the target cell's dependents list, once only. When the engine
		/// has no record for the target, one is created and loaded with the host's value. Targets
		/// outside the sheet's bounds are skipped.
		/// </summary>
		public override void Attach(FormulaEngine.CellRecord cell)
		{
			
			int rowIndex = rowAxis.ToAbsolute(cell.Row);
			
			int columnIndex = columnAxis.ToAbsolute(cell.Column);
			
			int targetSheet = sheetId;
			
			bool flag = !(targetSheet == -1);
			
			if (!flag)
			{
				
				targetSheet = cell.Sheet;
			}
			
			
			
			flag = !CellUtil.IsInBounds(base.context.Host.GetRowCount(targetSheet), base.context.Host.GetColumnCount(targetSheet), rowIndex, columnIndex);
			
			if (!flag)
			{
				
				FormulaEngine.CellRecord target = base.context.GetOrCreateCell(targetSheet, rowIndex, columnIndex, false);
				
				flag = target != null;
				
				if (!flag)
				{
					
					target = base.context.GetOrCreateCell(targetSheet, rowIndex, columnIndex, true);
					
					object value = base.context.Host.GetCellValue(targetSheet, rowIndex, columnIndex);
					
					target.ResetValue(value);
				}
				
				
				flag = target.dependents != null;
				
				if (!flag)
				{
					
					target.dependents = new ObjectList();
				}
				
				
				flag = target.dependents.Contains(cell);
				
				if (!flag)
				{
					
					target.dependents.Add(cell);
				}
			}
		}

		/// <summary>
		/// Removes the formula cell from the target's dependents. Unlike Attach it never creates a
		/// record, so a target the engine does not know is left alone.
		/// </summary>
		public override void Detach(FormulaEngine.CellRecord cell)
		{
			
			int rowIndex = rowAxis.ToAbsolute(cell.Row);
			
			int columnIndex = columnAxis.ToAbsolute(cell.Column);
			
			int targetSheet = sheetId;
			
			bool flag = !(targetSheet == -1);
			
			if (!flag)
			{
				
				targetSheet = cell.Sheet;
			}
			
			
			
			flag = !CellUtil.IsInBounds(base.context.Host.GetRowCount(targetSheet), base.context.Host.GetColumnCount(targetSheet), rowIndex, columnIndex);
			
			if (!flag)
			{
				
				FormulaEngine.CellRecord target = base.context.GetOrCreateCell(targetSheet, rowIndex, columnIndex, false);
				
				flag = target == null || target.dependents == null;
				
				if (!flag)
				{
					
					target.dependents.Remove(cell);
				}
			}
		}
		
		/// <summary>
		/// Clones the axes because ShiftCell edits them in place; shared axes would let a shift on
		/// one node move the other.
		/// </summary>
		public override object Clone()
		{
			
			object result = new CellReference((AxisIndex) rowAxis.Clone(), (AxisIndex) columnAxis.Clone(), sheetId, base.context);
			
			return result;
		}

		/// <summary>
		/// Clears the attached mark on both axes, skipping any axis that is null.
		/// </summary>
		public override void Reset()
		{
			
			bool flag = rowAxis == null;
			
			if (!flag)
			{
				
				rowAxis.SetAttached(false);
			}
			
			
			flag = columnAxis == null;
			
			if (!flag)
			{
				
				columnAxis.SetAttached(false);
			}
		}
	}
}
