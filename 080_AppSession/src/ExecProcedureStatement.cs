/*
 * Parses an EXEC statement into a procedure name, kept in n and X, and a parameter list kept as
 * SelectColumn entries in the inherited g, then writes it back as SQL. The constructor reads the
 * name before the parameters, since both take tokens from the same parser. Each parameter is
 * either name=value or a bare value. Bare values and gI.s placeholders get generated names from
 * the counter u. ToSql writes every entry as name = value, separated by commas.
 */
using System;

// Represents a Stored Procedure execute statement.
namespace	App.Session
{
	/// <summary>
	/// EXEC <Table Name>
	/// </summary>
	internal class ExecProcedureStatement : QY
	{	// EXEC
		// -------------------------------------------------------------------------
		public ExecProcedureStatement()
		{
		}

		// EXEC
		// -------------------------------------------------------------------------
		public ExecProcedureStatement( gA parser )
			: base()
		{
			// EXEC MyStoredProcedure id='123', name='456'
			ParseProcedureName( parser );
			// The loop stops once the token from parser.x() satisfies h(); otherwise a comma must
			// separate entries.
			ParseParameters( parser );
		}
		
		// Get Stored Procedure name
		// -------------------------------------------------------------------------
		private void ParseProcedureName( gA parser )
		{
			gI token = parser.m();
			if ( token.h() )
				throw parser.Z( MessageFormatter.j( "Expected stored procedure name but statement ended prematurely.", new Object[ 0 ] ) );
			n = token;
			X = token.l;
		}

		// Get Stored Procedure Parameters
		// -------------------------------------------------------------------------
		private void ParseParameters( gA parser )
		{
			if ( parser.nY() )
				return;
			while( true )
			{
				gI name = parser.m();
				gI value = name;
				if ( name.h() )
					throw parser.Z( MessageFormatter.j( "Expected parameter=value expression but statement ended prematurely.", new Object[ 0 ] ) );

				gI next = parser.x();
				// For a bare gW.ad token, the name is kept and the value is the same text,
				// prefixed with @ unless k() holds. Any other bare token becomes the value under a
				// generated name, e.g. with u at 0, EXEC p 5 stores @0 = 5.
				if ( parser.nY() || next.Equals( "," ) )
				{
					// Provided only a value.
					if (name.bdz == gW.ad)
						value = new gI(name.k() ? name.l : "@"+name.l, gW.ad);
					else
						name = new gI("@" + (this.u++), gW.ad);
				} 
				else 
				{
					// Provided column=value.
					gI op = parser.m();
					value = parser.m();

					if ( op.h() || value.h() )
						throw parser.Z( MessageFormatter.j( "Expected parameter=value expression but statement ended prematurely.", new Object[ 0 ] ) );
					
					if ( !op.Equals( "=" ) )
						throw parser.Z( MessageFormatter.j( "Expected '=' but found '{0}'.", new Object[ 1 ] { op.l } ) );

					// A gI.s value is replaced by a generated @-name from u, e.g. @3 when u is 3.
					if ( value.Equals(gI.s) ) 
						value = new gI("@"+(this.u++), gW.ad);
				}
				g.Add( new SelectColumn( name.l, "", value ) );
				next = parser.x();
				if ( next.h() )
					break;
				// The next thing mnust be a , (comma)
				if ( !next.Equals( "," ) )
					throw parser.Z( MessageFormatter.j( "Expected ',', found '{0}'", new Object[]{ next.l } ) );
				parser.m();
			}
		}

		// EXEC
		// -------------------------------------------------------------------------
		public override string ToSql( QX context )
		{
			TextBuilder builder = new TextBuilder();
			builder.uy( "EXEC " ).uy( context.j( X ) ).uy( " " );
			for ( int index = 0; index < g.G(); index++ )
			{
				if ( index > 0 )
					builder.uy( ", " );
				builder.uy( context.j( g.N( index ).D ) ).uy( " = " );
				if ( g.N( index ).W.k() )
					builder.uy( g.N( index ).W.E( context ) );
				else
					builder.uy( gA.R( g.N( index ).W, context ) );
			}
			return ( builder.ToString() );
		}
	}
}
