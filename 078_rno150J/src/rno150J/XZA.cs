using System;

namespace rno150J
{
	/// <summary>
	/// Represent a SQL statement.
	/// </summary>
	internal sealed class XZA
	{
			// the original SQL that issued by client
			private string			sql;
			// the SQLStatement instance in parser
			private YY			parsedStatement;
			// optype of the statement
			private string			statementType;
			// the SQLStatement instance in parser
			public YY			N;

			/// <summary>
			/// Constructs the instance of this class.
			/// </summary>
			/// <param name="sql">the SQL that issued by client.</param>
			/// <param name="statement">the SQLStatement instance in parser.</param>
			private XZA(string sql, YY statement)
			{
				// N and parsedStatement hold the same parsed statement. The type starts empty, and
				// the parse methods set it after construction.
				parsedStatement	= statement;	this.sql	= sql;	this.N	= statement;	statementType 	= "";
			}

			/// <summary>
			/// Gets the query sql, to help logging.
			/// </summary>
			/// <returns>the query sql, if the statement is a SQLQuery, null otherwise.</returns>
			public string r()
			{
				// Only statements that implement XZF carry query SQL; for the rest this returns
				// null.
				if (this.N is XZF) 
				{
					return ((XZF)this.N).RR();
				}
				return null;
			}

			/// <summary>
			/// Gets the original query sql, to help prepared statement.
			/// </summary>
			/// <returns>the original specified sql.</returns>
			public string Q() { return sql; }

			/// <summary>
			/// Gets the type of the statement, such as SELECT, SHOW or INSERT.
			/// </summary>
			/// <returns>the statement type.</returns>
			public string E() { return statementType; }

			/// <summary>
			/// Gets a SQL statement instance from the specific sql.
			/// </summary>
			/// <param name="sql">the sql</param>
			/// <param name="spaceSensitiveNames">string array, which means
			/// the identifiers contained in the array is space-sensitive and must be double
			/// quoted then be taken and valued without the double quotes.</param>
			/// <param name="reservedWords">string, the reserved words array
			/// concatenated by delimiter ',' and ended by ','.</param>
			/// <returns>a SQLStatement.</returns>
			public static XZA l(string sql, string[] spaceSensitiveNames, string reservedWords)
			{
				// Parses just the first statement; any text after it is not checked here.
				MZ scanner = new MZ(sql);
				XZA statement = ParseNext(scanner, spaceSensitiveNames, reservedWords);
				bool isEmpty	= (statement == null);
				if (isEmpty) 
				{
					throw scanner.H("Empty statement.");
				}
				return statement;
			}

			/// <summary>
			/// Gets a SQL statement instance from the specific sql scanner.
			/// </summary>
			/// <param name="scanner">the sql scanner.</param>
			/// <param name="spaceSensitiveNames">string array, which means
			/// the identifiers contained in the array is space-sensitive and must be double
			/// quoted then be taken and valued without the double quotes.</param>
			/// <param name="reservedWords">string, the reserved words array
			/// concatenated by delimiter ',' and ended by ','.</param>
			/// <returns>a SQLStatement, or null if the sql is empty.</returns>
			private static XZA ParseNext(MZ scanner, string[] spaceSensitiveNames, string reservedWords)
			{
				// Returns null when no token remains, so callers decide whether empty input is an
				// error.
				YY	statement	= null;
				string statementType	= "";
				scanner.c();
				MS token = XZY.T(scanner);
				if (token.H()) 
				{
					// the sql is empty, return null;
					return null;
				}
				else if (token.Equals("SELECT")) 
				{
					// After SELECT the next token is only looked at, not consumed: a leading "@"
					// chooses the variable form.
					XZY.v(scanner);
					token = scanner.l();
					if (token.F.StartsWith("@")) 
					{
						statement = new XZv(scanner);
						statementType	= "SELECT VARIABLE";
					}
					else
					{
						statement = new XZO(scanner);
						statementType	= "SELECT";
					}
				}
				else if (token.Equals("SHOW"))	{
					statement = new XZN(scanner);
					statementType	= "SHOW";
				}	else if (token.Equals("DESCRIBE") || token.Equals("DESC"))	{
					statement = new XZl(scanner);
					statementType	= "DESCRIBE";
				}	else if (token.Equals("SET"))	{
					statement = new XZK(scanner);
					statementType	= "SET";
				}	else if (token.Equals("DELETE"))	{
					statement = new XZU(scanner);
					statementType	= "DELETE";
				}	else if (token.Equals("INSERT"))	{
					statement = new XZT(scanner);
					statementType	= "INSERT";
				}	else if (token.Equals("UPDATE"))	{
					statement = new XZb(scanner);
					statementType	= "UPDATE";
				}	else if (token.Equals("CALL"))	{
					statement = new XZi(scanner);
					statementType	= "CALL";
				}	else if (token.Equals("USE"))	{
					statement = new XZH(scanner);
					statementType	= "USE";
				}	else if (token.Equals("CACHE"))	{
					statement = new YM(scanner);
					statementType	= "CACHE";
				}	else if (token.Equals("METAQUERY"))	{
					statement = new Mv(scanner);
					statementType	= "METAQUERY";
				}	else if (token.Equals("MEMORYQUERY"))	{
					statement = new Mi(scanner);
					statementType	= "MEMORYQUERY";
				}	else if (token.Equals("LOADMEMORYQUERY"))	{
					statement = new MN(scanner);
					statementType	= "LOADMEMORYQUERY";
				}	else if ( XZY.c(token) )	{
					statement = new XZR(token.F);
				}	else	{
					// A failure in this fallback parser is swallowed and reported as an
					// unrecognized keyword instead.
					try	{
						statement = new XZD(scanner);
					}	catch (System.Exception){}
					if (statement == null) 
					{
						throw scanner.H(XSY.p("Unrecognized keyword: '{0}'.", token.F));
					}
				}
				//
				string[] names 	= XZY.T(statement.O, spaceSensitiveNames, reservedWords);
				statement.O 		= names[1];
				if (statement is XZF) 
				{
					string querySql = ((XZF)statement).RR();
					if (querySql == null) 
					{
						((XZF)statement).RR(names[0]);
					}
				}
				//
				XZA result = new XZA(scanner.w(), statement);
				result.statementType = statementType;
				return result;
			}

			/// <summary>
			/// Gets an array of sql statements from the specific sql. The statements
			/// in the array are like "A;B;C", i.e. the statements in the array are separated by
			/// the delimiter ';'.
			/// </summary>
			/// <param name="sql">the sql</param>
			/// <param name="spaceSensitiveNames">a string array, which means
			/// the identifiers contained in the array is space-sensitive and must be double
			/// quoted then be taken and valued without the double quotes.</param>
			/// <param name="reservedWords">a string, the reserved words array
			/// concatenated by delimiter ',' and ended by ','.</param>
			/// <returns>an array of SQLStatements.</returns>
			public static XZA[] p(string sql, string[] spaceSensitiveNames, string reservedWords)
			{
				// Splits input such as "A;B;C" into statements. Empty statements between
				// delimiters are skipped, and the result is an error only when every statement is
				// empty.
				MZ scanner = new MZ(sql);
				XFU<XZA> statements = new XFU<XZA>();
				while (!scanner.Bj())
				{
					XZA statement = ParseNext(scanner, spaceSensitiveNames, reservedWords);
					// Runs after every statement, empty ones included, before the end of input is
					// checked again.
					XZY.A(scanner);
					if (statement == null) 
					{
						continue;
					}
					statements.Add(statement);
				}
				if (statements.X() == 0) 
				{
					throw scanner.H(XSY.p("Empty statement."));
				}
				return statements.b(typeof(XZA));
			}
	}
}
