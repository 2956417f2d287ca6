/*
 * Represents a constant two-dimensional array inside a formula. Evaluating hands the stored rows
 * to an ArgumentList unchanged. ToText writes them back in brace syntax. Clone gives the copy its
 * own outer array and its own row arrays, so the two nodes never share an array.
 */
using System;




using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class ArrayLiteral : ExpressionNode
	{
		
		/// <summary>
		/// Holds one inner array per row, and each row is read by its own length.
		/// </summary>
		private object[][] rows;
		
		
		public ArrayLiteral(object[][] values, FormulaEngine engine) : base(engine)
		{
			
			rows = values;
			
			base.context = engine;
		}
		
		protected internal override object EvaluateCore(int row, int column, int sheet, EvaluationFlags flags)
		{
			
			return new ArgumentList(rows);
		}
		
		public override string ToText(int row, int column, int sheet)
		{
			
			XmlBuilder builder = new XmlBuilder();
			
			builder.Append("{");
			
			int rowIndex = 0;
			
			for (;;)
			{
				
				bool done = rowIndex >= rows.Length;
				
				if (done)
				{
					
					break;
				}
				
				
				
				// A semicolon goes before every row except the first, and a comma goes before
				// every item except the first, so rows {1,2} and {3} print as {1,2;3}.
				done = rowIndex <= 0;
				
				if (!done)
				{
					
					builder.Append(";");
				}
				
				
				
				object[] items = rows[rowIndex];
				
				int itemIndex = 0;
				
				for (;;)
				{
					
					done = itemIndex >= items.Length;
					
					if (done)
					{
						
						break;
					}
					
					
					
					done = itemIndex <= 0;
					
					if (!done)
					{
						
						builder.Append(",");
					}
					
					
					
					// Strings are quoted and any quote inside them is doubled, so a"b prints as
					// "a""b"; every other value is formatted by ValueFormatter.
					done = !(items[itemIndex] is string);
					
					if (!done)
					{
						
						builder.Append("\"");
						
						builder.Append(((string) items[itemIndex]).Replace("\"", "\"\""));
						
						builder.Append("\"");
					}
					
					else
					
					{
						
						builder.Append(ValueFormatter.ToText(items[itemIndex]));
					}
					
					
					itemIndex++;
				}
				
				
				rowIndex++;
			}
			
			
			builder.Append("}");
			
			string text = builder.ToString();
			
			return text;
		}
		
		public override object Clone()
		{
			
			object[][] copy = new object[rows.Length][];
			
			for (int index = 0; index < copy.Length; index++)
			{
				
				copy[index] = new object[rows[index].Length];
				
				ArrayHelpers.Copy(rows[index], 0, copy[index], 0, rows[index].Length);
			}
			
			
			object result = new ArrayLiteral(copy, base.context);
			
			return result;
		}
	}
}
