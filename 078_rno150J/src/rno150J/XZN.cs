using System;

namespace rno150J
{
/// <summary>
/// A SQL statement, which has the following form
/// <pre>
/// SHOW BINARY LOGS;
///	SHOW BINLOG EVENTS;
///	SHOW [FULL] COLUMNS FROM &lt;db_name&gt;.&lt;TABLE_NAME&gt;
///	SHOW [FULL] COLUMNS FROM &lt;db_name&gt;.&lt;TABLE_NAME&gt; FROM &lt;db_name&gt;
///	SHOW COLUMNS FROM &lt;db_name.&lt;TABLE_NAME&gt;
///	SHOW CREATE DATABASE &lt;db_name&gt;
///	SHOW CREATE TABLE &lt;db_name&gt;.&lt;TABLE_NAME&gt;
///	SHOW DATABASES
///	SHOW ENGINES
///	SHOW INNODB STATUS;
///	SHOW LOGS;
///	SHOW MASTER STATUS;
///	SHOW OPEN TABLES [FROM &lt;db_name&gt;];
///	SHOW PRIVILEGES
///	SHOW PROCESSLIST
///	SHOW CHARACTER SET;
///	SHOW CHARSET;
///	SHOW COLLATION;
///	SHOW STATUS;
///	SHOW [SESSION|GLOBAL] STATUS;
///	SHOW TABLE STATUS [FROM &lt;db_name&gt;];
///	SHOW [FULL] TABLES [FROM &lt;db_name&gt;];
///	SHOW TRIGGERS [FROM &lt;db_name&gt;];
///	SHOW VARIABLES;
///	SHOW [SESSION|GLOBAL] VARIABLES;
/// </pre>
/// </summary>
	internal sealed class XZN:YY, XZF
	{
		private static string[] modifiers = { "FULL", "GLOBAL", "SESSION", "STORAGE", "BDB" };

		private string	modifier;
		private string	databaseName;
		private string	functionName;
		private string	procedureName;
		private string	viewName;
		private string	engineName;
		private string grantUser;
		private int showType = -1;

		/// <summary>
		/// Creates a new <code>SHOW</code> statement. The statement has the
		/// following form
		/// <pre>
		/// SHOW BINARY LOGS;
		///	SHOW BINLOG EVENTS;
		///	SHOW [FULL] COLUMNS FROM &lt;db_name&gt;.&lt;TABLE_NAME&gt;
		///	SHOW [FULL] COLUMNS FROM &lt;db_name&gt;.&lt;TABLE_NAME&gt; FROM &lt;db_name&gt;
		///	SHOW COLUMNS FROM &lt;db_name.&lt;TABLE_NAME&gt;
		///	SHOW CREATE DATABASE &lt;db_name&gt;
		///	SHOW CREATE TABLE &lt;db_name&gt;.&lt;TABLE_NAME&gt;
		///	SHOW DATABASES
		///	SHOW ENGINES
		///	SHOW INNODB STATUS;
		///	SHOW LOGS;
		///	SHOW MASTER STATUS;
		///	SHOW OPEN TABLES [FROM &lt;db_name&gt;];
		///	SHOW PRIVILEGES
		///	SHOW PROCESSLIST
		///	SHOW CHARACTER SET;
		///	SHOW CHARSET;
		///	SHOW COLLATION;
		///	SHOW STATUS;
		///	SHOW [SESSION|GLOBAL] STATUS;
		///	SHOW TABLE STATUS [FROM &lt;db_name&gt;];
		///	SHOW [FULL] TABLES [FROM &lt;db_name&gt;];
		///	SHOW TRIGGERS [FROM &lt;db_name&gt;];
		///	SHOW VARIABLES;
		///	SHOW [SESSION|GLOBAL] VARIABLES;
		/// </pre>
		/// </summary>
		public XZN(MZ scanner)
		{
			// The first word after SHOW chooses the form; branches below consume further words as
			// they need them.
			string	word	= XZY.K(scanner);
			// SHOW [TABLE_TYPE]
			int i = 0;
			// Modifiers are matched in array order, and each match consumes a word. "FULL SESSION"
			// is read in full, but in "SESSION FULL" the FULL is checked first, fails, and so is
			// left in place.
			for (; i < modifiers.Length; ++i)  
			{
				if (XFY.i(word, modifiers[i])) 
				{
					word = XZY.K(scanner);
					modifier = modifiers[i];
				}
			}
			// SHOW BINARY LOGS
			if (XFY.i(word, "BINARY")) 
			{
				word	= XZY.K(scanner);
				if (XFY.i(word, "LOGS")) 
				{
					showType = 0;
				}
			}
			// SHOW BINLOG EVENTS
			else if (XFY.i(word, "BINLOG")) 
			{
				word	= XZY.K(scanner);
				if (XFY.i(word, "EVENTS")) 
				{
					showType = 1;
				}
			}
			// SHOW CHARACTER SET
			else if (XFY.i(word, "CHARACTER")) 
			{
				word	= XZY.K(scanner);
				if (XFY.i(word, "SET")) 
				{
					showType = 2;
					this.ParseCondition(scanner, false);
				}
			}
			// SHOW COLLATION
			else if (XFY.i(word, "COLLATION")) 
			{
				showType = 3;
				this.ParseCondition(scanner, false);
			}
			// SHOW FIELDS FROM <table_name> [LIKE <pattern>][WHERE <condition>]
			// SHOW COLUMNS FROM <db_name>.<table_name> [LIKE <pattern>][WHERE <condition>]
			else if (XFY.i(word, "COLUMNS") || XFY.i(word, "FIELDS")) 
			{
				showType = 4;
				// The table comes first, and may carry its own FROM database, before the optional
				// LIKE or WHERE.
				this.ParseTable(scanner, true);
				this.ParseCondition(scanner, false);
			}
			// SHOW CREATE DATABASE <db_name>
			// SHOW CREATE TABLE <db_name>.<TABLE_NAME>
			// SHOW CREATE [FUNCTION|PROCEDURE|VIEW] <name>
			else if (XFY.i(word, "CREATE")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "DATABASE") || XFY.i(word, "SCHEMA")) 
				{
					showType = 5;
					databaseName = scanner.p();
				}
				else if (XFY.i(word, "FUNCTION")) 
				{
					showType = 6;
					functionName = scanner.p();
				}
				else if (XFY.i(word, "PROCEDURE")) 
				{
					showType = 7;
					procedureName = scanner.p();
				}
				else if (XFY.i(word, "TABLE")) 
				{
					showType = 8;
					// A dotted name is split into database and table.
					this.SetTableName(scanner.p());
				}
				else if (XFY.i(word, "VIEW")) 
				{
					showType = 9;
					viewName = scanner.p();
				}
			}
			// SHOW DATABASES
			else if (XFY.i(word, "DATABASES") || XFY.i(word, "SCHEMAS")) 
			{
				showType = 10;
				this.ParseCondition(scanner, false);
			}
			// SHOW ENGINE <engine_name> { LOGS | MUTEX | STATUS }
			else if (XFY.i(word, "ENGINE")) 
			{
				// The result depends on XZY.j returning a name; with null the statement stays
				// unrecognized.
				engineName = XZY.j(scanner, true);
				if (engineName != null) 
				{
					showType = 11;
				}
			}
			// SHOW [STORAGE] ENGINES
			else if (XFY.i(word, "ENGINES")) 
			{
				showType = 12;
			}
			// SHOW ERRORS
			else if (XFY.i(word, "ERRORS")) 
			{
				showType = 13;
			}
			//SHOW FUNCTION CODE <function_name>
			else if (XFY.i(word, "FUNCTION")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "CODE")) 
				{
					showType = 14;
					functionName = scanner.p();
				}
				else if (XFY.i(word, "STATUS")) 
				{
					// SHOW FUNCTION STATUS \[ LIKE <pattern> | WHERE <condition>]
					showType = 15;
					this.ParseCondition(scanner, false);
				}
			}
			// SHOW GRANTS [FOR user]
			else if (XFY.i(word, "GRANTS")) 
			{
				showType = 16;
				// The user is read only when FOR follows; otherwise it stays null.
				grantUser = this.ReadKeywordValue(scanner, "FOR");
			}
			// SHOW INDEX FROM <table_name> | FROM db_name.<table_name> [WHERE <condition>]
			// SHOW KEYS FROM <table_name> | FROM db_name.<table_name> [WHERE <condition>]
			// SHOW INDEXES FROM <table_name> | FROM db_name.<table_name> [WHERE <condition>]
			else if (XFY.i(word, "INDEX") || XFY.i(word, "KEYS") || XFY.i(word, "INDEXES")) 
			{
				showType = 17;
				this.ParseTable(scanner, true);
				// A FROM left after the table is read as the database.
				this.ParseDatabase(scanner, false);
				this.ParseCondition(scanner, false);
			}
			// SHOW INNODB STATUS
			else if (XFY.i(word, "INNODB")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "STATUS")) 
				{
					showType = 18;
				}
			}
			//SHOW LOGS
			else if (XFY.i(word, "LOGS")) 
			{
				showType = 19;
			}
			// SHOW MASTER STATUS
			else if (XFY.i(word, "MASTER")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "STATUS")) 
				{
					showType = 20;
				}
			}
			// SHOW MUTEX STATUS
			else if (XFY.i(word, "MUTEX")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "STATUS")) 
				{
					showType = 21;
				}
			}
			// SHOW OPEN TABLES [FROM <db_name>] [LIKE <pattern>]
			else if (XFY.i(word, "OPEN")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "TABLES")) 
				{
					showType = 22;
					this.ParseDatabase(scanner, false);
					this.ParseCondition(scanner, false);
				}
			}
			// SHOW PRIVILEGES
			else if (XFY.i(word, "PRIVILEGES")) 
			{
				showType = 23;
			}
			// SHOW PROCEDURE CODE <procedure_name>
			else if (XFY.i(word, "PROCEDURE")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "CODE")) 
				{
					showType = 24;
					procedureName = scanner.p();
				}
				else if (XFY.i(word, "STATUS")) 
				{
					showType = 25;
					this.ParseCondition(scanner, false);
				}
			}
			// SHOW PROCESSLIST
			else if (XFY.i(word, "PROCESSLIST")) 
			{
				showType = 26;
			}
			// SHOW PROFILE
			else if (XFY.i(word, "PROFILE"))
			{
				showType = 27;
			}
			// SHOW PROFILES
			else if (XFY.i(word, "PROFILES"))
			{
				showType = 28;
			}
			// SHOW SLAVE HOSTS
			// SHOW SLAVE STATUS
			else if (XFY.i(word, "SLAVE")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "HOSTS")) 
				{
					showType = 29;
				}
				else if (XFY.i(word, "STATUS")) 
				{
					showType = 30;
				}
			}
			// SHOW [SESSION|GLOBAL] STATUS \[ LIKE <pattern> | WHERE <condition>]
			else if (XFY.i(word, "STATUS")) 
			{
				showType = 31;
				this.ParseCondition(scanner, false);
			}
			// SHOW TABLE STATUS FROM <db_name> [LIKE <pattern>]
			else if (XFY.i(word, "TABLE")) 
			{
				word = XZY.K(scanner);
				if (XFY.i(word, "STATUS")) 
				{
					showType = 32;
					this.ParseDatabase(scanner, false);
					this.ParseCondition(scanner, false);
				}
			}
			// SHOW [FULL] TABLES [FROM <db_name>]  [LIKE <pattern>]
			// SHOW [FULL] TABLES [FROM <db_name>]  [WHERE <condition>]
			else if (XFY.i(word, "TABLES"))
			{
				showType = 33;
				this.ParseDatabase(scanner, false);
				this.ParseCondition(scanner, false);
			}
			// SHOW TRIGGERS [FROM <db_name>] [WHERE <condition>]
			else if (XFY.i(word, "TRIGGERS")) 
			{
				showType = 34;
				// The table is optional here, so a missing FROM is not an error.
				this.ParseTable(scanner, false);
				this.ParseCondition(scanner, false);
			}
			// SHOW [SESSION|GLOBAL] VARIABLES  [LIKE <pattern>]
			// SHOW [SESSION|GLOBAL] VARIABLES  [WHERE <condition>]
			else if (XFY.i(word, "VARIABLES")) 
			{
				showType = 35;
				this.ParseCondition(scanner, false);
			}
			// SHOW WARNINGS
			else if (XFY.i(word, "WARNINGS")) 
			{
				showType = 36;
				this.ParseCondition(scanner, false);
			}
			// ERROR
			if (showType == -1) 
			{
				throw XSY.K("sqlSyntaxException","Syntax error.");
			}
		}

		public int j() { return showType; }
		
		public string S() { return modifier; }
		
		public string RR() { return databaseName; }
		public void RR(string name) { this.databaseName = name; }
		
		/// <summary>
		/// Forms 4, 5, 17, 32 and 33 are answered by a query; all the others give false.
		/// </summary>
		public bool RM()
		{
			// New query instead of new executor if 4 , 5, 17, 32, 33
			bool isQuery = ( showType == 4 
				|| showType == 5 
				|| showType == 17 
				|| showType == 32 
				|| showType == 33 );
			if (isQuery) 
			{
				return true;
			}
			return false;
		}
		
		private void SetTableName(string name)
		{
			// Only a name with exactly two parts sets the database. Any other count keeps the
			// whole name as the table.
			string[] parts = XZY.l(name);
			if (parts.Length == 2) 
			{
				this.databaseName 	= parts[0];
				this.O 	= parts[1];
				return;
			}
			this.O = name;
		}

		private void ParseCondition(MZ scanner, bool required)
		{
			// At the end of input, or when the next token is neither LIKE nor WHERE, nothing is
			// consumed.
			if (!scanner.Bj()) 
			{
				MS token = scanner.l();
				string text	= token == null ? "" : token.F;
				if (XFY.i(text, "LIKE")) 
				{
					// Consumes LIKE, then takes the next token as the pattern and builds a "like"
					// condition from it.
					scanner.A();
					o = new MJ( new MS("", default(Sq))
						, "like", scanner.A());
					return;
				}
				else if (XFY.i(text, "WHERE")) 
				{
					this.D(scanner, true);
					return;
				}
			}
			if (required) 
			{
				throw XSY.K("parseConditionException","LIKE or WHERE clause is missing.");
			}
		}
		
		private void ParseTable(MZ scanner, bool required)
		{
			string[] keywords = { "FROM", "IN" };
			// FROM is tried before IN. The first keyword present supplies the table.
			string table = this.ReadFirstKeywordValue(scanner, keywords);
			this.O = table;
			if (required && table == null) 
			{
				throw XSY.K("parseTable","FROM clause is missing.");
			}
			// A second FROM after the table gives the database, as in "COLUMNS FROM t FROM db".
			MS token = scanner.l();
			if (token.Equals("FROM")) 
			{
				keywords = new string[]{"FROM"};
				this.databaseName = this.ReadFirstKeywordValue(scanner, keywords);
			}
		}
		
		private void ParseDatabase(MZ scanner, bool required)
		{
			string database = this.ReadKeywordValue(scanner, "FROM");
			this.databaseName = database;
			if (required && database == null) 
			{
				throw XSY.K("parseDatabase","FROM clause is missing.");
			}
		}
		
		/// <summary>
		/// Consumes the keyword and the token after it only when the keyword is next; otherwise
		/// nothing is consumed and null is returned.
		/// </summary>
		private string ReadKeywordValue(MZ scanner, string keyword)
		{
			if (!scanner.Bj()) 
			{
				MS token = scanner.l();
				string text	= token == null ? "" : token.F;
				if (XFY.i(text, keyword)) 
				{
					scanner.A();
					return scanner.A().F;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns the value of the first keyword found, or null when none of them is next.
		/// </summary>
		private string ReadFirstKeywordValue(MZ scanner, string[] keywords)
		{
			int i = 0;
			for (;i < keywords.Length; i++) 
			{
				string value = this.ReadKeywordValue(scanner, keywords[i]);
				if (value != null) 
				{
					return value;
				}
			}
			return null;
		}
	}
}
