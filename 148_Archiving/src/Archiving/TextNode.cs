/*
 * Statement node that holds raw text. Accept does nothing with the visitor. Clone builds an
 * instance with a null context and copies the base state and the text into it.
 */
using System.Data.Odbc;
using System.Data.Common;
using System.Transactions;

namespace Archiving {
	public class TextNode : SqlStatement2 {
		private string text;

		public TextNode(string text, StatementContext context) : base(context) { this.text = text; }

		/// <summary>
		/// Used only by Clone. text stays null until CopyFrom sets it.
		/// </summary>
		private TextNode(StatementContext context) : base(context) {}

		public string GetText() {
			string result;

			result = text;
			return result;
		}

		public override void Accept(QueryVisitor visitor) {}

		public override object Clone() {
			TextNode copy = new TextNode((StatementContext)null);
			copy.CopyFrom(this);
			object result;

			result = copy;
			return result;
		}

		protected override void CopyFrom(SqlStatement2 statement) {
			base.CopyFrom(statement);
			// The cast throws if the statement is not a TextNode.
			TextNode other = (TextNode)statement;
			text = other.text;

		}

	}
}
