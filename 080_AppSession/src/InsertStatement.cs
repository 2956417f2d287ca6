/*
 * Parses INSERT INTO table in three shapes: DEFAULT VALUES, a column list with VALUES, or a column
 * list with SELECT, and renders it back as SQL. Target columns are entries in the inherited list
 * g. VALUES writes each value into the matching entry's W in order. SELECT is parsed into
 * insertSelect, and each of its columns is renamed to the target column at the same position.
 * Keyword supplies the leading word for ToSql.
 */
using System;

namespace	App.Session
{
	/// <summary>
	/// INSERT INTO <table> {( col-list )}" {VALUES (value-list) |
	/// SELECT column-list FROM FROM table }
	/// </summary>
	internal class InsertStatement : QY
	{
		private gd insertSelect = null;
		protected internal string Keyword = "INSERT";


		// InsertStatement
		// -------------------------------------------------------------------------
		public InsertStatement()
		{
		}

		// InsertStatement
		// -------------------------------------------------------------------------
		public InsertStatement( gA parser )
			: base()
		{
			ParseInto( parser );
			gI token;
			// When DEFAULT VALUES matches, no column list is read and bdl is set, so ParseValues
			// is skipped below.
			if ( !TryParseDefault( parser ) )
			{
				// Specified column list.
				ParseColumnList( parser );
			}
			token = parser.x();
			if ( token.Equals( "SELECT" ) )
			{
				parser.m();
				insertSelect = new gd( parser );
				// Column counts must agree: INSERT INTO t (a, b) SELECT x FROM s fails, with 2
				// targets against 1 source.
				if ( insertSelect.g.G() != g.G() )
					throw parser.Z( MessageFormatter.j( "SQL column count does not match.", new Object[ 0 ] ) );
				for ( int i = 0; i < g.G(); i++ )
				{
					if ( g.N( i ).D.Equals( "*" ) || insertSelect.g.N( i ).D.Equals( "*" ) )
						throw MessageFormatter.B( "QueryException", "Column name '*' cannot be used for INSERT-SELECT query.", new Object[ 0 ] );
					// Select column i takes the name of target column i, so in (a, b) SELECT x, y
					// the column x is labelled a.
					insertSelect.g.N( i ).N = g.N( i ).D;
				}
			}
			else
			{
				// Get value list; DEFAULT VALUES has none.
				if ( !bdl )
					ParseValues( parser );
				Q( parser );
			}
		}



		#region Implementation of QY

		protected internal override QY CreateCopy()
		{
			QY copy = new InsertStatement();
			return ( copy );
		}

		// InsertStatement
		// -------------------------------------------------------------------------
		public override string ToSql( QX context )
		{
			TextBuilder builder = new TextBuilder();
			builder.uy( Keyword ).uy( " INTO " ).uy( context.j( X ) );
			if ( g.G() > 0 )
			{
				builder.uy( " (" );
				for ( int index = 0; index < g.G(); index++ )
				{
					if ( index > 0 )
						builder.uy( ", " );
					builder.uy( context.j( g.N( index ).D ) );
				}
				builder.uy( ")" );
			}
			// Only one tail is written, checked in this order: the SELECT, then DEFAULT VALUES,
			// then a VALUES list when columns exist.
			if ( insertSelect != null )
				builder.uy( " " ).uy( insertSelect.ToSql( context ) );
			else
				if ( bdl )
					builder.uy( " DEFAULT VALUES" );
				else
					if ( g.G() > 0 )
					{
						builder.uy( " VALUES (" );
						for ( int j = 0; j < g.G(); j++ )
						{
							if ( j > 0 )
								builder.uy( ", " );
							if ( g.N( j ).W.k() )
								builder.uy( g.N( j ).W.E( context ) );
							else
								builder.uy( gA.R( g.N( j ).W, context ) );
						}
						builder.uy( ")" );
					}
			return ( builder.ToString() );
		}

		#endregion


		#region Parts of Query Syntax

		// INTO <table>
		// -------------------------------------------------------------------------
		public void ParseInto( gA parser )
		{
			parser.G( "INTO" );
			gI token = parser.m();
			if ( !token.h() )
			{
				n = token;
				X = token.l;
			}
			else
				throw parser.Z( MessageFormatter.j( "Expected table name but statement ended prematurely.", new Object[ 0 ] ) );
		}

		// DEFAULT VALUES
		// -------------------------------------------------------------------------
		public bool TryParseDefault( gA parser )
		{
			gI token = parser.x();
			bool result;
			if ( token.Equals( "DEFAULT" ) )
			{
				// Next token is DEFAULT, so there's nothing more to parse.
				parser.m();
				parser.G( "VALUES" );
				
				bdl = true;
				result = ( true );
			}
			else
			{
				result = ( false );
			}
			return result;
		}

		// ( column-list )
		// -------------------------------------------------------------------------
		public void ParseColumnList( gA parser )
		{
			if ( !parser.m().Equals( "(" ) )
				throw parser.Z( MessageFormatter.j( "Expected '('. Found: {0}", new Object[]{ parser.R() } ) );
			v( parser, ")" );
		}

		// VALUES ( value-list )
		// -------------------------------------------------------------------------
		public void ParseValues( gA parser )
		{
			if ( !parser.m().Equals( "VALUES" ) )
				throw parser.Z( MessageFormatter.j( "Expected 'VALUES'. Found: {0}", new Object[]{ parser.R() } ) );
			if ( !parser.m().Equals( "(" ) )
				throw parser.Z( MessageFormatter.j( "Expected '('. Found: {0}", new Object[]{ parser.R() } ) );
			// index walks the column entries in g, pairing the i-th value with the i-th column.
			// With columns (a, b), a third value raises the more-values error.
			int index = 0;
			while ( true )
			{
				gI token = parser.m();
				if ( token.h() )
					throw parser.Z( MessageFormatter.j( "Expected value but statement ended prematurely.", new Object[ 0 ] ) );
				if ( index >= g.G() )
					throw parser.Z( MessageFormatter.j( "VALUE clause has more values than the column list.", new Object[ 0 ] ) );

				// A gI.s value is swapped for a generated @-name from the counter u, the same
				// scheme EXEC uses.
				if ( token.Equals( gI.s ) )
					token = new gI("@"+(this.u++), gW.ad);
				else if ( token.bdz == gW.Operator && token.Equals( "(" ) ) {
					token = parser.m();
					parser.p(")");
				}

				this.g.N( index ).W = token;
				index++;
				token = parser.m();
				if ( token == null )
					throw parser.Z( MessageFormatter.j( "Expected ')' but statement ended prematurely.", new Object[ 0 ] ) );
				if ( token.Equals( ")" ) )
					break;
				if ( !token.Equals( "," ) )
					throw parser.Z( MessageFormatter.j( "Expected ',', found '{0}'", new Object[]{ token } ) );
			}
			// Fewer values than columns is also rejected, e.g. (a, b) VALUES (1).
			if ( index < g.G() )
				throw parser.Z( MessageFormatter.j( "VALUE clause has more values than the column list.", new Object[ 0 ] ) );
		}
		
		#endregion

		/// <summary>
		/// Returns null unless the statement used the SELECT form.
		/// </summary>
		public gd GetInsertSelect() {
			return this.insertSelect;
		}
	}
	
}
