/*
 * Accepts HELP by calling parser.Y until parser.On() holds, keeping nothing from those tokens, so
 * the statement and its clones carry only base Statement state.
 */
namespace App.Keyed
{
	internal sealed class HelpCommand : Statement {
		public HelpCommand(SqlParser parser, IStatementFactory factory) : base(factory) {
			while (!parser.On()) {
				parser.Y();
			}
		}
		
		private HelpCommand() : base(null) { }

		public override void WriteTo(ResultWriter writer) {}
		
		public override object Clone() {
			HelpCommand copy = new HelpCommand();
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(Statement source) { base.CopyFrom(source); }
	}
}
