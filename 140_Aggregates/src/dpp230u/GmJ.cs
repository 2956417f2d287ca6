namespace dpp230u
{
	internal abstract class GmJ
	{
		protected GmJ()
		{
		}

		protected internal abstract GOT DD(GOT expression);

		protected internal abstract bool I(int kind, string catalogName, string schemaName, string tableName, string columnName);
	}
}
