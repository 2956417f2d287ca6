/*
 * Parses the words after SHOW into a numeric form code plus the names and filter that form
 * carries. The constructor first consumes any leading modifiers, then walks a keyword chain.
 * Single-word forms set the code directly; two-word forms read one more token and set the code
 * only when it matches, so a bad second word leaves -1 and ends in the syntax error. Helpers then
 * take an optional FROM/IN table, FROM database, FOR user and LIKE or WHERE filter from the
 * remaining tokens, storing table names in the inherited bbs. The schema accessors let jsg fill
 * database afterwards when the statement named none.
 */
using System;

namespace djo160V
{
	/// <summary>
	/// SHOW statement. showType records the form found, from 0 to 36; a form that matches nothing
	/// is rejected with a syntax error.
	/// </summary>
	internal sealed class jZj : UT, jsF
	{
		/// <summary>
		/// Modifier words accepted right after SHOW, tested in this array order.
		/// </summary>
		private static string[] Modifiers;

		/// <summary>
		/// The last modifier matched, or null when none was given.
		/// </summary>
		private string modifier;

		private string database;

		private string functionName;

		private string procedureName;

		private string viewName;

		private string engineName;

		private string grantsUser;

		private int showType;

		static jZj()
		{
			string[] strArrays = new string[5];
			strArrays[0] = "FULL";
			strArrays[1] = "GLOBAL";
			strArrays[2] = "SESSION";
			strArrays[3] = "STORAGE";
			strArrays[4] = "BDB";
			jZj.Modifiers = strArrays;
		}

		public jZj(sV parser)
		{
			// -1 means no form matched yet; any matched branch below overwrites it.
			this.showType = -1;
			string str = jZA.R(parser);
			// Each match consumes the token and reads the next, and later entries are tested
			// against the new token, so several modifiers are taken only in array order. For SHOW
			// GLOBAL STATUS, GLOBAL matches at index 1, str becomes STATUS and modifier is GLOBAL.
			// For SHOW SESSION FULL, FULL was tested before SESSION was consumed, so FULL is left
			// as the form word, matches nothing, and the syntax error follows.
			for (int i = 0; i < jZj.Modifiers.Length; i++)
			{
				if (!jRw.P(str, jZj.Modifiers[i]))
				{
					continue;
				}
				str = jZA.R(parser);
				this.modifier = jZj.Modifiers[i];
			}
			// The tests are negated and nested, so each else block further down handles the
			// keyword of the if it belongs to; that is why the codes appear out of order.
			if (!jRw.P(str, "BINARY"))
			{
				if (!jRw.P(str, "BINLOG"))
				{
					if (!jRw.P(str, "CHARACTER"))
					{
						if (jRw.P(str, "COLLATION"))
						{
							this.showType = 3;
							this.ParseFilter(parser, false);
						}
						else if (jRw.P(str, "COLUMNS") || jRw.P(str, "FIELDS"))
						{
							this.showType = 4;
							this.ParseTable(parser, true);
							this.ParseFilter(parser, false);
						}
						else if (!jRw.P(str, "CREATE"))
						{
							if (jRw.P(str, "DATABASES") || jRw.P(str, "SCHEMAS"))
							{
								this.showType = 10;
								this.ParseFilter(parser, false);
							}
							else if (jRw.P(str, "ENGINE"))
							{
								// ENGINE takes a name; code 11 is set only when jZA.V returns one,
								// otherwise -1 stays and the syntax error follows.
								this.engineName = jZA.V(parser, true);
								if (this.engineName != null)
								{
									this.showType = 11;
								}
							}
							else if (jRw.P(str, "ENGINES"))
							{
								this.showType = 12;
							}
							else if (jRw.P(str, "ERRORS"))
							{
								this.showType = 13;
							}
							else if (!jRw.P(str, "FUNCTION"))
							{
								if (jRw.P(str, "GRANTS"))
								{
									this.showType = 16;
									// The FOR user is optional; without it grantsUser stays null.
									this.grantsUser = this.ReadClause(parser, "FOR");
								}
								else if (jRw.P(str, "INDEX") || jRw.P(str, "KEYS") || jRw.P(str, "INDEXES"))
								{
									this.showType = 17;
									this.ParseTable(parser, true);
									this.ParseDatabase(parser, false);
									this.ParseFilter(parser, false);
								}
								else if (!jRw.P(str, "INNODB"))
								{
									if (jRw.P(str, "LOGS"))
									{
										this.showType = 19;
									}
									else if (!jRw.P(str, "MASTER"))
									{
										if (!jRw.P(str, "MUTEX"))
										{
											if (!jRw.P(str, "OPEN"))
											{
												if (jRw.P(str, "PRIVILEGES"))
												{
													this.showType = 23;
												}
												else if (!jRw.P(str, "PROCEDURE"))
												{
													if (jRw.P(str, "PROCESSLIST"))
													{
														this.showType = 26;
													}
													else if (jRw.P(str, "PROFILE"))
													{
														this.showType = 27;
													}
													else if (jRw.P(str, "PROFILES"))
													{
														this.showType = 28;
													}
													else if (!jRw.P(str, "SLAVE"))
													{
														if (jRw.P(str, "STATUS"))
														{
															this.showType = 31;
															this.ParseFilter(parser, false);
														}
														else if (jRw.P(str, "TABLE"))
														{
															// TABLE alone is not a form: only TABLE STATUS gives
															// code 32, and any other next word leaves -1.
															str = jZA.R(parser);
															if (jRw.P(str, "STATUS"))
															{
																this.showType = 32;
																this.ParseDatabase(parser, false);
																this.ParseFilter(parser, false);
															}
														}
														else if (jRw.P(str, "TABLES"))
														{
															this.showType = 33;
															this.ParseDatabase(parser, false);
															this.ParseFilter(parser, false);
														}
														else if (jRw.P(str, "TRIGGERS"))
														{
															this.showType = 34;
															// TRIGGERS accepts an optional FROM/IN clause,
															// stored as the table name.
															this.ParseTable(parser, false);
															this.ParseFilter(parser, false);
														}
														else if (jRw.P(str, "VARIABLES"))
														{
															this.showType = 35;
															this.ParseFilter(parser, false);
														}
														else if (jRw.P(str, "WARNINGS"))
														{
															this.showType = 36;
															this.ParseFilter(parser, false);
														}
													}
													else
													{
														str = jZA.R(parser);
														if (jRw.P(str, "HOSTS"))
														{
															this.showType = 29;
														}
														else if (jRw.P(str, "STATUS"))
														{
															this.showType = 30;
														}
													}
												}
												else
												{
													str = jZA.R(parser);
													if (jRw.P(str, "CODE"))
													{
														this.showType = 24;
														this.procedureName = parser.y();
													}
													else if (jRw.P(str, "STATUS"))
													{
														this.showType = 25;
														this.ParseFilter(parser, false);
													}
												}
											}
											else
											{
												str = jZA.R(parser);
												if (jRw.P(str, "TABLES"))
												{
													this.showType = 22;
													this.ParseDatabase(parser, false);
													this.ParseFilter(parser, false);
												}
											}
										}
										else
										{
											str = jZA.R(parser);
											if (jRw.P(str, "STATUS"))
											{
												this.showType = 21;
											}
										}
									}
									else
									{
										str = jZA.R(parser);
										if (jRw.P(str, "STATUS"))
										{
											this.showType = 20;
										}
									}
								}
								else
								{
									str = jZA.R(parser);
									if (jRw.P(str, "STATUS"))
									{
										this.showType = 18;
									}
								}
							}
							else
							{
								str = jZA.R(parser);
								if (jRw.P(str, "CODE"))
								{
									this.showType = 14;
									this.functionName = parser.y();
								}
								else if (jRw.P(str, "STATUS"))
								{
									this.showType = 15;
									this.ParseFilter(parser, false);
								}
							}
						}
						else
						{
							// CREATE needs an object word; the object name is then read straight
							// from parser.y(), and for TABLE it goes through SetTableName to split
							// an optional qualifier.
							str = jZA.R(parser);
							if (jRw.P(str, "DATABASE") || jRw.P(str, "SCHEMA"))
							{
								this.showType = 5;
								this.database = parser.y();
							}
							else if (jRw.P(str, "FUNCTION"))
							{
								this.showType = 6;
								this.functionName = parser.y();
							}
							else if (jRw.P(str, "PROCEDURE"))
							{
								this.showType = 7;
								this.procedureName = parser.y();
							}
							else if (jRw.P(str, "TABLE"))
							{
								this.showType = 8;
								this.SetTableName(parser.y());
							}
							else if (jRw.P(str, "VIEW"))
							{
								this.showType = 9;
								this.viewName = parser.y();
							}
						}
					}
					else
					{
						str = jZA.R(parser);
						if (jRw.P(str, "SET"))
						{
							this.showType = 2;
							this.ParseFilter(parser, false);
						}
					}
				}
				else
				{
					str = jZA.R(parser);
					if (jRw.P(str, "EVENTS"))
					{
						this.showType = 1;
					}
				}
			}
			else
			{
				str = jZA.R(parser);
				if (jRw.P(str, "LOGS"))
				{
					this.showType = 0;
				}
			}
			// As in DESCRIBE, an unknown SHOW form, left with type -1, is rejected with a syntax
			// error.
			if (this.showType == -1)
			{
				throw jsA.d("sqlSyntaxException", "Syntax error.", new object[0]);
			}
		}

		public int x()
		{
			return this.showType;
		}

		public string y()
		{
			return this.modifier;
		}

		public string Xf()
		{
			return this.database;
		}

		public void XX(string schema)
		{
			this.database = schema;
		}

		/// <summary>
		/// True only for COLUMNS/FIELDS (4), CREATE DATABASE/SCHEMA (5), INDEX/KEYS/INDEXES (17),
		/// TABLE STATUS (32) and TABLES (33); CREATE TABLE (8) is not among them.
		/// </summary>
		public bool XX()
		{
			bool flag;
			if (this.showType == 4 || this.showType == 5 || this.showType == 17 || this.showType == 32 || this.showType == 33)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		private void SetTableName(string name)
		{
			// When jZA.o splits the name into exactly two parts, the first becomes database and
			// the second the table; any other count keeps the whole name as the table and leaves
			// database unchanged.
			string[] strArrays = jZA.o(name);
			if (strArrays.Length != 2)
			{
				this.bbs = name;
			}
			else
			{
				this.database = strArrays[0];
				this.bbs = strArrays[1];
			}
		}

		/// <summary>
		/// Reads an optional LIKE pattern or WHERE condition from the next token. LIKE consumes the
		/// keyword and builds a condition comparing an empty-named token with the token after it;
		/// WHERE is handed to the inherited w. Any other token, or end of input, is left unconsumed
		/// and throws only when required is true.
		/// </summary>
		private void ParseFilter(sV parser, bool required)
		{
			if (!parser.eO())
			{
				sd token = parser.B();
				string str = (token == null ? "" : token.F);
				if (jRw.P(str, "LIKE"))
				{
					parser.V();
					this.J = new UP(new sd("", default(sX)), "like", parser.V());
				}
				else if (jRw.P(str, "WHERE"))
				{
					this.w(parser, true);
				}
				else if (required)
				{
					throw jsA.d("parseConditionException", "LIKE or WHERE clause is missing.", new object[0]);
				}
			}
			else if (required)
			{
				throw jsA.d("parseConditionException", "LIKE or WHERE clause is missing.", new object[0]);
			}
		}

		/// <summary>
		/// Reads the table from FROM or IN (FROM is tried first) into bbs, then, if the next token
		/// is FROM, reads a second name into database; for SHOW COLUMNS FROM t FROM db, bbs becomes
		/// t and database becomes db. Throws when required is true and neither keyword is found.
		/// </summary>
		private void ParseTable(sV parser, bool required)
		{
			sV source = parser;
			string[] strArrays = new string[2];
			strArrays[0] = "FROM";
			strArrays[1] = "IN";
			string str = this.ReadAnyClause(source, strArrays);
			this.bbs = str;
			if (required && str == null)
			{
				throw jsA.d("parseTable", "FROM clause is missing.", new object[0]);
			}
			sd token = parser.B();
			if (token.Equals("FROM"))
			{
				this.database = this.ReadAnyClause(parser, new string[] { "FROM" });
			}
		}

		private void ParseDatabase(sV parser, bool required)
		{
			// Stores the name after FROM in database; without FROM the result is null, and an
			// error is thrown only when required is true.
			string str = this.ReadClause(parser, "FROM");
			this.database = str;
			if (required && str == null)
			{
				throw jsA.d("parseDatabase", "FROM clause is missing.", new object[0]);
			}
		}

		/// <summary>
		/// Looks at the next token through B() and consumes nothing unless it equals keyword; in
		/// that case the keyword and the token after it are consumed and that token's text is
		/// returned. Otherwise, or at end of input, returns null.
		/// </summary>
		private string ReadClause(sV parser, string keyword)
		{
			string str;
			if (!parser.eO())
			{
				sd token = parser.B();
				string str1 = (token == null ? "" : token.F);
				if (jRw.P(str1, keyword))
				{
					parser.V();
					str = parser.V().F;
				}
				else
				{
					str = null;
				}
			}
			else
			{
				str = null;
			}
			return str;
		}

		/// <summary>
		/// Tries each keyword in order and returns the first clause found, or null when none
		/// matches.
		/// </summary>
		private string ReadAnyClause(sV parser, string[] keywords)
		{
			string str;
			for (int i = 0; i < keywords.Length; i++)
			{
				string str1 = this.ReadClause(parser, keywords[i]);
				if (str1 != null)
				{
					str = str1;
					return str;
				}
			}
			str = null;
			return str;
		}
	}
}
