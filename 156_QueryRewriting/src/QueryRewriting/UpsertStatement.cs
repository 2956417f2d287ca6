/*
 * UPSERT statement that reuses QualifiedTarget's parsing and copying and only replaces the keyword
 * after the base constructor runs.
 */
namespace QueryRewriting
{
	public class UpsertStatement : QualifiedTarget
	{
		public UpsertStatement(ConnectionOptions options) : base(options)
		{
			this.keyword = "UPSERT";
		}

		public UpsertStatement(TokenCursor cursor, ConnectionOptions options) : base(cursor, options)
		{
			this.keyword = "UPSERT";
		}

		public override object Clone()
		{
			UpsertStatement statement = new UpsertStatement(null);
			statement.CopyFrom(this);
			object result = statement;
			return result;
		}
	}
}
