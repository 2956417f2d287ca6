/*
 * Parses a ROLLBACK statement that may name one transaction and keeps that name. Clone and
 * CopyFrom copy the name to a new instance.
 */
namespace DataProviders {
public class RollbackStatement: CommandParameters {
	
	private string transactionName;
	
	public RollbackStatement(SqlDialect  dialect): base(dialect) { }
	
	public RollbackStatement(TokenReader  reader, SqlDialect  dialect): base(dialect) {
		reader.Expect("ROLLBACK");
		Token token = reader.ReadToken();
		// An empty token means nothing follows ROLLBACK, and the name stays null. Otherwise only
		// one token is allowed, so "ROLLBACK t1 x" fails on x.
		if (!token.IsEmpty()) {
			this.transactionName = token.text;
			token = reader.ReadToken();
			if (!token.IsEmpty()) {
				throw MessageFormatter.CreateException("QueryException", "Unexpected token encountered: [{0}].", new object[] {token.text});
			}
		}
	}
	
	public string GetTransactionName() {
		string  result = transactionName;
		return result as string;
	}
	
	public override void  Accept(IVisitorSink visitor) { }
	
	public override object  Clone() {
		// Builds the copy with a null dialect and fills the name through CopyFrom.
		RollbackStatement copy = new RollbackStatement((SqlDialect)null);
		copy.CopyFrom((CommandParameters) this);
		object  result = copy;
		return result as object;
	}
	
	protected override void  CopyFrom(CommandParameters source) {
		base.CopyFrom(source);
		RollbackStatement  other = (RollbackStatement)source;
		transactionName = other.GetTransactionName();
	}
}

}
