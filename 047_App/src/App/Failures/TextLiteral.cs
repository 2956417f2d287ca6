/*
 * Holds a string constant in a formula, and evaluation returns the string itself. ToText wraps it
 * in double quotes with each inner quote doubled, so say "x" prints as "say ""x""". Clone makes a
 * new node over the same immutable string.
 */
using System;




using System.Windows.Forms;



namespace App.Failures

{
	internal sealed class TextLiteral : ExpressionNode
	{
		
		private string text;
		
		
		public TextLiteral(string value, FormulaEngine engine) : base(engine)
		{
			
			text = value;
			
			base.context = engine;
		}
		
		protected internal override object EvaluateCore(int row, int column, int sheet, EvaluationFlags flags)
		{
			
			return text;
		}
		
		public override string ToText(int row, int column, int sheet)
		{
			
			XmlBuilder builder = new XmlBuilder();
			
			builder.Append("\"");
			
			builder.Append(text.Replace("\"", "\"\""));
			
			builder.Append("\"");
			
			return builder.ToString();
		}
		
		public override object Clone()
		{
			
			object result = new TextLiteral(text, base.context);
			
			return result;
		}
	}
}
