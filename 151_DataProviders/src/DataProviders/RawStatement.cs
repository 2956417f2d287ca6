/*
 * Keeps the unparsed remainder of a statement as trimmed text. The constructor takes everything
 * from the reader's current position onward, then reads tokens until HasNext() returns true, so
 * that text is also consumed from the reader.
 */
using System;

namespace DataProviders {
internal class RawStatement: CommandParameters {
	
	private string text;
	
	public RawStatement(SqlDialect  dialect): base(dialect) { }
	
	public RawStatement(TokenReader reader, SqlDialect dialect): base(dialect) {
		string  remaining = reader.GetText().Substring(reader.GetPosition());
		text = remaining.Trim();
		while (!reader.HasNext()) {
			reader.ReadToken();
		}
	}
	
	public override void  Accept(IVisitorSink visitor) { }
	
	public override object  Clone() {
		// Builds the copy with a null dialect and fills the text through CopyFrom.
		RawStatement copy = new RawStatement((SqlDialect)null);
		copy.CopyFrom((CommandParameters) this);
		object  result = copy;
		return result as object;
	}
	
	protected override void  CopyFrom(CommandParameters source) {
		base.CopyFrom(source);
		RawStatement  other = (RawStatement)source;
		this.text = other.text;
	}
	
	public string GetText() {
		string  result = text;
		return result as string;
	}
	
	public void SetText(string value) {
		text = value;
	}
}

}
