/*
 * Parses GETDELETED FROM table with an optional WHERE condition, keeping the table in n and X and
 * the condition in bdh, and renders the statement back as SQL.
 */
using System;

namespace	App.Session
{
	/// <summary>
	/// GETDELETED FROM <Table> [WHERE ...expression...]
	/// </summary>
	internal class GetDeletedStatement : QY
	{
		/// <summary>
		/// GETDELETED FROM <Table>
		/// </summary>
		public GetDeletedStatement()
		{
		}

		/// <summary>
		/// GETDELETED FROM <Table>
		/// </summary>
		/// <param name="parser">Parser location.</param>
		public GetDeletedStatement( gA parser )
		{
			parser.G( "FROM" );
			ParseTable( parser );
			ParseWhere( parser );
		}

		private void ParseWhere( gA parser )
		{
			// The WHERE part is optional: an h() token ends parsing, and anything else must be the
			// WHERE keyword.
			gI token = parser.x();
			if ( token.h() )
				return;
			parser.G( "WHERE" );
			this.bdh = k( parser );
		}

		private void ParseTable( gA parser )
		{
			gI token = parser.x();
			if ( !token.h() )
			{
				// Rejects GETDELETED FROM WHERE ... with its own message instead of taking WHERE
				// as the table name.
				if ( token.Equals( "WHERE" ) )
					throw parser.Z( MessageFormatter.j( "Expected table name before WHERE keyword.", new Object[ 0 ] ) );
				n = token;
				X = token.l;
				parser.m();
			}
			else
				throw parser.Z( MessageFormatter.j( "Expected table name but statement ended prematurely.", new Object[ 0 ] ) );
		}

		protected internal override QY CreateCopy()
		{
			QY copy = new GetDeletedStatement();
			return copy;
		}

		public override string ToSql( QX context )
		{
			TextBuilder builder = new TextBuilder();
			builder.uy( "GETDELETED FROM " ).uy( context.j( X ) );
			if ( bdh != null )
			{
				builder.uy( " WHERE " );
				bdh.TK( builder, context );
			}
			return ( builder.ToString() );
		}
	}
	
}
