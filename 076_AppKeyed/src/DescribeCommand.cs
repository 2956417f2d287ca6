/*
 * Builds the statement for DESCRIBE or DESC: the constructor fills the inherited K from parser.O()
 * and throws a syntax error when StringSplitter.lt returns true for it; nothing is written to a
 * ResultWriter.
 */
using System;

namespace App.Keyed
{
	internal sealed class DescribeCommand : Statement {
		public DescribeCommand(SqlParser parser, IStatementFactory factory) : base(factory) {
			parser.Y();
			ParserHelper.R(this, parser);
			this.K = parser.O();
			if (StringSplitter.lt(this.K)) {
				throw ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new Object[0]);
			}
		}
		
		private DescribeCommand() : base(null) { }

		public override void WriteTo(ResultWriter writer) {}
		
		public override object Clone() {
			DescribeCommand copy = new DescribeCommand();
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(Statement source) {
			base.CopyFrom(source);
		}
	}
}
