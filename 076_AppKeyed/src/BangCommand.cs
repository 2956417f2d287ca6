/*
 * Represents a command whose token starts with "!" and keeps that token's K text; it writes
 * nothing to a ResultWriter, and its clones copy the command text.
 */
namespace App.Keyed
{
	internal sealed class BangCommand : Statement {
		private string command;
		
		public BangCommand(string command) : base(null) {
			this.command = command;
		}
		
		private BangCommand() : base(null) { }
		
		public override void WriteTo(ResultWriter writer) {}
		
		public override object Clone() {
			BangCommand copy = new BangCommand();
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(Statement source) {
			base.CopyFrom(source);
			BangCommand other = (BangCommand)source;
			command = other.command;
		}
	}
}
