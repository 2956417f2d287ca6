/*
 * An UpdateCommand variant that, unless Connection.bF() is true, applies bindings and adopts the
 * result name when RewriteQuery succeeds. HasConnection always reports false.
 */
namespace QueryEngine
{
	internal sealed class PassThroughStatement : UpdateCommand
	{
		protected internal override void PrepareQuery() {
			if (!Connection.bF()) {
				((QueryCommandBase)this).ApplyBindings();

	            if (RewriteQuery()) {
				    QualifiedName = GetResultName();
			    }
		    }
		}

		protected internal override bool HasConnection()
		{
			bool hasConnection = false;
			return hasConnection;
		}
	}
}
