/*
 * Holds the trimmed remainder of the SQL text as one node: the parsing constructor takes V from
 * offset S onward, then calls R until Y reports true. Accept visits nothing, and Clone copies only
 * the text.
 */
using System;

namespace QueryEngine
{
	/// <summary>Additional unclassified tokens including 'self' modifiers.</summary>
	/// <remarks>Additional unclassified tokens including 'self' modifiers.</remarks>
	internal class RawSqlText : DbObject
	{
		public RawSqlText(EmptyDialect options) : base(options)
		{
		}

		public RawSqlText(SqlText lexer, EmptyDialect options) : base(options)
		{
			string tmpArray = lexer.V().Substring(lexer.S());
			text = tmpArray.Trim();
			while (!lexer.Y())
			{
				lexer.R();
			}
		}

		public override void Accept(IVisitor v)
		{
		}

		public override object Clone()
		{
			RawSqlText clone = new RawSqlText(null);
			clone.CopyFrom(this);
			return clone;
		}

		protected override void CopyFrom(DbObject src)
		{
			base.CopyFrom(src);
			RawSqlText t = (RawSqlText)src;
			this.text = t.text;
		}

		public string GetText()
		{
			return text;
		}

		public void SetText(string v)
		{
			text = v;
		}

		private string text;
	}
}
