using System;

namespace App.Session
{
	/// <summary>
	/// DROP [TABLE <table name>]
	/// </summary>
	internal class DropTableStatement : QY
	{
		/// <summary>
		/// Is the DROP safe to execute. If the object does not exist then the statement wpould error.
		/// If TRUE then the query executes and produces no output if the object is not found.
		/// </summary>
		public bool IfExists = false;

		/// <summary>
		/// DROP TABLE <name>;
		/// </summary>
		public DropTableStatement()
		{
		}

		/// <summary>
		/// DROP TABLE <name>;
		/// </summary>
		/// <param name="parser">Parser location.</param>
		public DropTableStatement( gA parser )
			: base()
		{
			// Only the TABLE form is accepted; any other word after DROP fails here before a name
			// is read.
			parser.G( "TABLE" );
			ParseTableName( parser );
		}

		private void ParseTableName( gA parser )
		{
			// IF EXISTS is optional and sits between TABLE and the name, so the token after IF
			// must be EXISTS.
			gI token = parser.m();
			// possibly EXISTS.
			if (token.Equals("IF"))
			{
				parser.G("EXISTS");
				this.IfExists = true;
				token = parser.m();
			}
			// A statement ending straight after TABLE, or after IF EXISTS, has no name to drop.
			if (token.h())
				throw parser.Z(MessageFormatter.j("Expected table name but statement ended prematurely.", new Object[0]));
			this.X = token.l;
			this.n = token;
		}

		protected internal override QY CreateCopy()
		{
			DropTableStatement copy = new DropTableStatement();
			copy.IfExists = this.IfExists;
			copy.X = this.X;
			copy.n = this.n;
			return copy;
		}

		public override String ToSql( QX context )
		{
			TextBuilder builder = new TextBuilder();
			builder.uy( "DROP TABLE " );
			if ( IfExists )
			{
				// The flag is emitted after the keyword, so the text reads "DROP TABLE  IF EXISTS
				// name" with a double space.
				builder.uy( " IF EXISTS " );
			}
			builder.uy( context.j( X ) );
			return ( builder.ToString() );
		}
	}
}
