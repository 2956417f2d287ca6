using System;
using System.Globalization;
using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// The Connection Commands object for the commands added to the email schema.
	/// </summary>
	internal class THk : bI {

		/// <summary>
		///The command for handling the query criteria.
		/// </summary>
		private static string searchCriteriaCommand = "MailMessagesSearchCriteria";

		/// <summary>
		///The command for handling the count wrapping function.
		/// </summary>
		private static string countCommand = "MailMessagesCount";

		/// <summary>
		/// Gets the commands defined in this schema.
		/// </summary>
		/// <returns>An array of a command string.</returns>
		public override TkO<string> Wq() {
			// The two email commands are added to the base list so the engine knows it can request
			// their values.
			TkO<string> commands = base.Wq();
			commands.Add(searchCriteriaCommand);
			commands.Add(countCommand);
			return commands;
		}

		/// <summary>
		/// Gets the value of properties added to this schema.
		/// </summary>
		/// <param name="commandProperty">The property whose value will be returned.</param>
		/// <param name="contProps">Information about the selected command property.</param>
		/// <returns>The value of the requested command property.</returns>
		public override string gV(string commandProperty, yL contProps) {
			string value = GetCommandValue(commandProperty, contProps);
			// A null or empty value means the command is not email-specific, so the base schema
			// answers instead.
			if (value == null || value.Length <= 0) {
				value = base.gV(commandProperty, contProps);
			}
			return value;
		}

		/// <summary>
		/// A Private method which builds the value based on the commandName parameter.
		/// </summary>
		/// <param name="commandName">The string name of the command to execute.</param>
		/// <param name="criteria">The criteria properties use in the execute methods.</param>
		/// <returns>The value associated with the requested command, or an empty string.</returns>
		private string GetCommandValue(string commandName, yL criteria) {

			// Without a WHERE clause the conditions stay empty, so an empty search criteria string
			// is returned.
			if (TRn.m(commandName, searchCriteriaCommand)) {
				TRj conditions = new TRj();
				if (criteria.E != null && criteria.E.P() != null && criteria.E.P().bjj != null) {
					BuildSearchCriteria(criteria.E.P().bjj, conditions, criteria.V, true);
				}

				//Return the WHERE clause converted to IMAP search criteria
				string results = conditions.ToString();
				return results;

			} else if (TRn.m(commandName, countCommand)) {
				// Returns null when the query has no parsed select, which makes gV fall back to
				// the base value.
				if (criteria.E != null && criteria.E.P() != null) {
					string results = BuildCountCommand(criteria.E.P(), criteria.V);
					return results;

				}
			}

			//the command is not handled here
			return "";
		}

		/// <summary>
		/// A Private method which converts the SQL where clause into IMAP SEARCH criteria.
		/// If new column is added, only this method should be modified
		/// </summary>
		/// <param name="expr">The where clause expression or one of its operands.</param>
		/// <param name="where">String builder to append the filters onto.</param>
		/// <param name="getExpandedCriteria">sets of attributes from the where clause.</param>
		/// <param name="isFirst">Whether this is the first condition of the criteria.</param>
		private static void BuildSearchCriteria(ep expr, TRj where, TkO<yH> getExpandedCriteria, bool isFirst) {

			// A binary node joins two conditions. IMAP treats juxtaposed search keys as AND, so
			// only OR needs wrapping: a = 1 OR b = 2 becomes OR (A) (B).
			if (expr is ek) {
				ek bjj = (ek)expr;
				eb op = bjj.S;
				if (op == eb.bjD) {
					// Both sides are built first; the group is left out unless each side produced criteria.
					TRj left = new TRj();
					TRj right = new TRj();
					BuildSearchCriteria(bjj.Q, left, getExpandedCriteria, true);
					BuildSearchCriteria(bjj.Y, right, getExpandedCriteria, true);
					if (left.o() <= 0 || right.o() <= 0) {
						return;
					}
					// A space goes before OR only when criteria are already present, so a leading
					// OR has no space before it.
					if (where.o() > 0) {
						where.Oy(" ");
					}
					where.Oy("OR (" + left.ToString() + ") (" + right.ToString() + ")");
					return;
				}
				// Operands are built with isFirst false, so later spacing depends only on what the
				// buffer ends with.
				BuildSearchCriteria(bjj.Q, where, getExpandedCriteria, false);
				BuildSearchCriteria(bjj.Y, where, getExpandedCriteria, false);
			} else {
				ef comp = (ef)expr;
				string filterOut = "";

				string[] REQUEST_HEADERS = new[]{ "Flags",
													"Date",
													"Size",
													"Labels",
													"Attachments",
													"HasAttachments",
													"MsgId",
													"ThreadId"};

				string[] MIME_ENTITY = new[]{ "BCC",
									    "CC",
									    "From",
									    "MessageBody",
									    "Subject",
									    "To"};

				string[] COMPARISON_NUM = new[]{"=", 
										"<>", 
										"LIKE"};

				string[] VALID_FLAG = new[]{"ANSWERED", 
									"DELETED", 
									"DRAFT", 
									"FLAGGED", 
									"NEW", 
									"OLD", 
									"RECENT", 
									"SEEN", 
									"UNANSWERED", 
									"UNDELETED", 
									"UNDRAFT", 
									"UNFLAGGED", 
									"UNSEEN"};

				string[] COMPARISON = new[]{"=", "<>"};

				string[] COMPARISON_INDEX = new[]{"=", "<>", "LIKE"};

				string[] COMPARISON_RANGE = new[]{"=", "<", "<=", ">", ">="};

				string[] COMPARISON_INEQUAL = new[]{"<", ">"};

				// j holds the SQL operator and g the column name. The lists below limit which
				// operator each column accepts.
				string column = comp.j.ToString();
				string colName = comp.g.bjx;

				// Columns outside these lists produce no IMAP criterion and add nothing to the
				// buffer.
				if (Contains(MIME_ENTITY, colName) || Contains(REQUEST_HEADERS, colName)) {
					if (Contains(MIME_ENTITY, colName) && Contains(COMPARISON_NUM, column)) {
						if (column.Equals("<>")) {
							filterOut += "NOT ";
						}
						if (TRn.m(colName, "MessageBody")) {
							filterOut += "BODY ";
						} else {
							filterOut += colName.ToUpper() + " ";
						}
						// Quoting the value lets text with spaces pass as a single IMAP string.
						// Escaping is done in GetComparisonValue.
						filterOut += "\"" + GetComparisonValue(comp, getExpandedCriteria, column) + "\"";
					} else if (TRn.m(colName, "Flags") && Contains(COMPARISON, column)) {
						if (column.Equals("<>")) {
							filterOut += "NOT ";
						}
						string flag = GetComparisonValue(comp, getExpandedCriteria, column).ToUpper();
						// Only the standard IMAP flag keywords are accepted. The value is
						// upper-cased first, so seen matches SEEN.
						if (!Contains(VALID_FLAG, flag)) {
							//do not use Service.Exception for backwards compatibility
							throw Tbx.D("Email Query Validation", "Invalid flag {0} included in the search criteria.", flag);
						}
						filterOut += flag;

					} else if (TRn.m(colName, "Labels") && Contains(COMPARISON, column)) {
						if (column.Equals("<>")) {
							filterOut += "NOT ";
						}
						// X-GM-LABELS, X-GM-RAW, X-GM-THRID and X-GM-MSGID are Gmail IMAP
						// extensions. Other servers may reject these criteria.
						filterOut += "X-GM-LABELS \"" + GetComparisonValue(comp, getExpandedCriteria, column) + "\"";

					} else if (TRn.m(colName, "Date") && Contains(COMPARISON_RANGE, column)) {
						string format = FormatImapDate(GetComparisonValue(comp, getExpandedCriteria, column));
						// some filters can return data from that date plus before it    
						// BEFORE 	- Messages with internal date strictly before <date>(1-Jan-2013 ~ 31-Dec-2012)
						// SINCE 	- Messages with internal date within or later than <date>, (1-Jan-2013 ~ 1-Jan-2013 or later)
						//             resulting in inconsistent behavior working with dates and timezones
						// ON	=	- Messages with internal date precisely on <date> (1-Jan-2013)
						//the search is inconsistent on it's behavior, so combining it ensures the desired behavior

						if (column.Equals("<>")) {
							filterOut += "NOT ON \"" + format + "\"";
						} else if (column.Equals("=")) {
							filterOut += "ON \"" + format + "\"";
						} else if (column.Equals("<")) {
							filterOut += "BEFORE \"" + format + "\"";
						} else if (column.Contains("<=")) {
							// IMAP has no on-or-before key, so <= 2013-01-05 becomes OR (BEFORE
							// "05-Jan-2013") (ON "05-Jan-2013").
							filterOut += "OR (BEFORE \"" + format + "\") (ON \"" + format + "\")";
						} else if (column.Equals(">")) {
							filterOut += "SINCE \"" + format + "\"";
						} else if (column.Contains(">=")) {
							// In the same way, >= becomes OR (SINCE d) (ON d).
							filterOut += "OR (SINCE \"" + format + "\") (ON \"" + format + "\")";
						}
					} else if (TRn.m(colName, "Size") && Contains(COMPARISON_INEQUAL, column)) {
						if (column.Equals("<")) {
							// Size allows only strict < and >, matching IMAP SMALLER and LARGER.
							// Equality is rejected below.
							filterOut += "SMALLER \"" + GetComparisonValue(comp, getExpandedCriteria, column) + "\"";
						} else {
							filterOut += "LARGER \"" + GetComparisonValue(comp, getExpandedCriteria, column) + "\"";
						}
					} else if (TRn.m(colName, "HasAttachments") && (column.Equals("="))) {
						string boolVal = GetComparisonValue(comp, getExpandedCriteria, column);
						// Any value other than true, compared with TRn.m, searches for messages
						// without attachments.
						if (TRn.m(boolVal, "true")) {
							filterOut += "X-GM-RAW \"has:attachment\"";
						} else {
							filterOut += "X-GM-RAW \"-has:attachment\"";
						}
					} else if (TRn.m(colName, "Attachments") && Contains(COMPARISON_INDEX, column)) {
						if (column.Equals("<>")) {
							filterOut += "X-GM-RAW \"-filename:" + GetComparisonValue(comp, getExpandedCriteria, column) + "\"";
						} else {
							filterOut += "X-GM-RAW \"filename:" + GetComparisonValue(comp, getExpandedCriteria, column) + "\"";
						}
					} else if (TRn.m(colName, "ThreadId") && Contains(COMPARISON, column)) {
						if (column.Equals("<>")) {
							filterOut += "NOT ";
						}
						filterOut += "X-GM-THRID \"" + GetComparisonValue(comp, getExpandedCriteria, column) + "\"";
					} else if (TRn.m(colName, "MsgId") && Contains(COMPARISON, column)) {
						if (column.Equals("<>")) {
							filterOut += "NOT ";
						}
						filterOut += "X-GM-MSGID \"" + GetComparisonValue(comp, getExpandedCriteria, column) + "\"";
					} else {
						// Any supported column used with an operator outside its list fails here
						// instead of being silently dropped.
						throw Tbx.D("EmailProviderQueryValidation", "The operator {0} is not supported for the column {1}", column, colName);
					}
				} else {
					return;
				}
				// A separating space is added unless the buffer is empty, already ends in an
				// opening parenthesis or a space, or this is the first condition.
				if (where.o() > 0 && !(where.D(where.o() - 1) == '(' || where.D(where.o() - 1) == ' ' || isFirst)) {
					where.Oy(" ");
				}
				where.Oy(filterOut);
			}
		}

		/// <summary>
		/// A Private method which gets the comparison value of a condition
		/// </summary>
		/// <param name="comp">condition of the where clause</param>
		/// <param name="getExpandedCriteria">sets of attributes from the where clause.</param>
		/// <param name="op">Operator value on the where clause</param>
		/// <returns>The ending filter value as a string.</returns>
		private static string GetComparisonValue(ef comp, TkO<yH> getExpandedCriteria, string op) {
			zj v = comp.v;
			// A parameter placeholder is replaced by its bound value when one is found. Otherwise
			// the literal text is used.
			if (comp.v.w() && getExpandedCriteria != null) {
				yH getExpanded = yb.t(getExpandedCriteria, comp.v.bjx);
				if (getExpanded != null && getExpanded.n != null) {
					zk cs = zk.String;
					v = new zj((string)getExpanded.n, cs);
				}
			}
			string colValue = v.bjx;
			if (TRn.m(op, "LIKE")) {
				// For LIKE, % wildcards are removed, so '%invoice%' searches for invoice, which
				// IMAP matches as a substring.
				colValue = Tqg.Z(v.bjx, "%", "");
			}
			if (colValue != null) {
				// Backslashes are escaped before quotes, so the added escapes are not doubled.
				// Line breaks are removed because they would end the IMAP command.
				colValue = colValue.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "");
			}
			return colValue;
		}

		/// <summary>
		/// A Private method which converts a date in "yyyy-MM-dd" to RFC 3501 mandatory date
		/// "d-MMM-yyyy"
		/// </summary>
		/// <param name="date">date format as "yyyy-MM-dd"</param>
		/// <returns>The expected date format as a string.</returns>
		private static string FormatImapDate(string date) {
			// Dates like 2013-01-05 become 05-Jan-2013. The en-US culture keeps month
			// abbreviations English whatever the machine locale.
			Tqn parsed = Tqn.o(date, false, true);
			string formatted = parsed.P("dd-MMM-yyyy", false, CultureInfo.CreateSpecificCulture("en-US"));
			return formatted;
		}

		/// <summary>
		/// A Private method which used to check if a column is present in the array of columns
		/// </summary>
		/// <param name="columns">arrays of defined columns</param>
		/// <param name="getColumn">column of the condition on the where clause</param>
		/// <returns>boolean value denoting whether the column is present</returns>
		private static bool Contains(string[] columns, string getColumn) {
			for (int index = 0; index < columns.Length; index++) {
				string column = columns[index];
				// Matching goes through TRn.m, so these list lookups follow its comparison rules
				// for both columns and operators.
				if (TRn.m(column, getColumn)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A Private method which converts a COUNT query into the mailbox count command
		/// </summary>
		/// <param name="select">The select statement of the query.</param>
		/// <param name="getExpandedCriteria">sets of attributes from the where clause.</param>
		/// <returns>The IMAP command as a string.</returns>
		private static string BuildCountCommand(zC select, TkO<yH> getExpandedCriteria) {
			// One validation exception is built up front and thrown from every rejection path
			// below.
			Tgg Validation = Tbx.D("Email Query Validation", "Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.");

			string commands = "";

			// Check is only Count is called
			foreach (eV column in select.bjh.b()) {
				// Only COUNT function columns are checked. If no COUNT is present, the result is
				// empty.
				if (column.y == eU.bjz) {
					string name = column.Q;
					if (TRn.m(name, "COUNT")) {
						ed cf = (ed)column;
						// COUNT with more than one argument is rejected. Only COUNT(*) or
						// COUNT(Id) is accepted.
						if (cf.Y.Q() > 1) {
							throw Validation;
						}
						string arg = cf.Y.s(0).Q;
						if (TRn.m(arg, "*") || TRn.m(arg, "Id")) {

							if (select.bjj == null) {
								// With no WHERE clause, ALLMAIL is returned.
								commands = "ALLMAIL";
							} else {
								if (select.bjj is ek) {
									throw Validation;
								}
								ef comp = (ef)(select.bjj);
								string op = comp.j;
								string colName = comp.g.bjx;
								// The only filter allowed is a single Flags = condition. AND and
								// OR trees are rejected above.
								if (!op.Equals("=") || !TRn.m(colName, "Flags")) {
									throw Validation;
								}
								string rawFilter = GetComparisonValue(comp, getExpandedCriteria, op);
								// Flags = 'RECENT' maps to UNREAD. Any other flag value is
								// rejected.
								if (TRn.m(rawFilter, "RECENT")) {
									commands = "UNREAD";
								} else {
									throw Validation;
								}
							}
						} else {
							throw Validation;
						}
					}
				}
			}

			return commands;
		}
	}
}
