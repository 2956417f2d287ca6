/*
 * An InsertStatement that sets Keyword to INSERT in both constructors and whose CreateCopy returns
 * a new SimpleInsertStatement.
 */
namespace	App.Session
{
	/// <summary>
	/// INSERT into table [options]
	/// </summary>
	internal class SimpleInsertStatement : InsertStatement
	{
		// SimpleInsertStatement
		// -------------------------------------------------------------------------
		public SimpleInsertStatement()
		{
			this.Keyword = "INSERT";
		}

		// SimpleInsertStatement
		// -------------------------------------------------------------------------
		public SimpleInsertStatement( gA parser )
			: base( parser )
		{
			// Set after the base constructor has parsed the statement; Keyword is read later by
			// ToSql.
			this.Keyword = "INSERT";
		}

		#region QY Members

		protected internal override QY CreateCopy()
		{
			QY copy = new SimpleInsertStatement();
			return ( copy );
		}

		#endregion
	}
}
