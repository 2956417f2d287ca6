/*
 * Accepts the LOCK, COMMIT, ROLLBACK and UNLOCK keywords from the token parser.l() returns and
 * throws for any other, an exception CommandFactory swallows before reporting its own error.
 * Nothing further is parsed and nothing is written; clones copy target and arguments by reference.
 */
using System;

namespace App.Keyed
{
	internal sealed class TransactionCommand : Statement {
		private string target;
		private string[] arguments;
		
		public TransactionCommand(SqlParser parser, IStatementFactory factory) : base(factory) {
			Token token = parser.l();
			if (token.Equals("LOCK")) {
			} else if (token.Equals("COMMIT")) {
			} else if (token.Equals("ROLLBACK")) {
			} else if (token.Equals("UNLOCK")) {
			} else {
				throw ErrorMessages2.CreateException("Macro", "Unrecognized keyword: '{0}'.", new Object[] { token.K });
			}
		}
		
		private TransactionCommand() : base(null) { }

		public override object Clone() {
			TransactionCommand copy = new TransactionCommand();
			copy.CopyFrom(this);
			return copy;
		}
		
		protected override void CopyFrom(Statement source) {
			base.CopyFrom(source);
			TransactionCommand other = (TransactionCommand)source;
			this.target = other.target;
			this.arguments = other.arguments;
		}

		public override void WriteTo(ResultWriter writer) {}
	}
}
