/*
 * Supplies two custom query values for mail messages on top of bl, and sv uses the base result
 * whenever the custom lookup gives null or empty text. For the search-criteria name,
 * AppendCriteria walks the WHERE tree recursively and writes IMAP SEARCH keys, including Gmail
 * X-GM- extensions, into one builder. Along the way GetValue resolves parameters, EscapeValue
 * quotes text and FormatDate shapes dates. For the count name, GetCountCriteria accepts only
 * COUNT(*) or COUNT(Id), optionally filtered by Flags = 'RECENT', and returns a keyword; every
 * other shape throws.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Core.Context;
using EvdeFen.Core.Encryption;
using EvdeFen.Core.Internal;
using EvdeFen.Core.Internal.Remoting.Queries.SearchCriteria;
using EvdeFen.Core.Internal.Sql;
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;
using EvdeFen.Core.Remoting.Queries;
using EvdeFen.Core.Remoting.Queries.SearchCriteria;

namespace reo150R
{
	internal class WMe : bl
	{
		private static string searchCriteriaName = "MailMessagesSearchCriteria";

		private static string countName = "MailMessagesCount";

		/// <summary>
		/// Appends the two custom names to the base list so they appear among the names reported.
		/// </summary>
		public override Wce<string> Da()
		{
			Wce<string> wce = base.Da();
			wce.Add(searchCriteriaName);
			wce.Add(countName);
			Wce<string> result = wce;
			return result;
		}

		public override string sv(string name, pv query)
		{
			string text = GetCustomValue(name, query);
			if (text == null || text.Length <= 0)
			{
				text = base.sv(name, query);
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// Search criteria without a WHERE clause give an empty string, and names other than the
		/// two custom ones also give empty, so sv falls back to the base value in both cases.
		/// </summary>
		private string GetCustomValue(string name, pv query)
		{
			string result;
			if (Wcz.q(name, searchCriteriaName))
			{
				WIt builder = new WIt();
				if (query.m != null && query.m.O() != null && query.m.O().bkc != null)
				{
					AppendCriteria(query.m.O().bkc, builder, query.bfc, true);
				}
				result = builder.ToString();
			}
			else if (Wcz.q(name, countName) && query.m != null && query.m.O() != null)
			{
				result = GetCountCriteria(query.m.O(), query.bfc);
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// isRoot is true for the top call and for each OR side, where a condition starts its own
		/// builder; AND children pass false so that later ones get a separating space. A column
		/// outside both column lists appends nothing and raises no error.
		/// </summary>
		private static void AppendCriteria(ao criteria, WIt builder, Wce<pp> parameters, bool isRoot)
		{
			if (!(criteria is ax junction))
			{
				aU condition = (aU)criteria;
				string text = "";
				string[] specialColumns = new string[8]
				{
					"Flags",
					"Date",
					"Size",
					"Labels",
					"Attachments",
					"HasAttachments",
					"MsgId",
					"ThreadId"
				};
				string[] textColumns = new string[6]
				{
					"BCC",
					"CC",
					"From",
					"MessageBody",
					"Subject",
					"To"
				};
				string[] textOperators = new string[3]
				{
					"=",
					"<>",
					"LIKE"
				};
				string[] flags = new string[13]
				{
					"ANSWERED",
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
					"UNSEEN"
				};
				string[] equalityOperators = new string[2]
				{
					"=",
					"<>"
				};
				string[] attachmentOperators = new string[3]
				{
					"=",
					"<>",
					"LIKE"
				};
				string[] idOperators = new string[2]
				{
					"=",
					"<>"
				};
				string[] dateOperators = new string[5]
				{
					"=",
					"<",
					"<=",
					">",
					">="
				};
				string[] sizeOperators = new string[2]
				{
					"<",
					">"
				};
				string op = condition.E.ToString();
				string column = condition.g.bky.ToString();
				if (Contains(textColumns, column) || Contains(specialColumns, column))
				{
					if (Contains(textColumns, column) && Contains(textOperators, op))
					{
						if (op.Equals("<>"))
						{
							text += "NOT ";
						}
						// Text columns map to the upper-cased column name, except MessageBody,
						// which becomes BODY. For example, Subject = 'hi' gives SUBJECT "hi", and
						// <> adds a NOT prefix; LIKE produces the same key as = once GetValue has
						// processed the value.
						if (Wcz.q(column, "MessageBody"))
						{
							text = text + "BODY " + "\"" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
						}
						else
						{
							text = text + column.ToUpper() + " " + "\"" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
						}
					}
					else if (Wcz.q(column, "Flags") && Contains(equalityOperators, op))
					{
						if (op.Equals("<>"))
						{
							text += "NOT ";
						}
						// The flag is upper-cased before the list check, so 'seen' with <>
						// produces NOT SEEN, while a flag missing from the list throws.
						string flag = GetValue(condition, parameters, op).ToUpper();
						if (Contains(flags, flag))
						{
							text += flag;
						}
						else
						{
							string category = "Email Query Validation";
							string message = "Invalid flag {0} included in the search criteria.";
							Wot ex = Wbz.d(category, message, new object[1]
							{
								flag
							});
							throw ex;
						}
					}
					else if (Wcz.q(column, "Labels") && Contains(equalityOperators, op))
					{
						if (op.Equals("<>"))
						{
							text += "NOT ";
						}
						text = text + "X-GM-LABELS " + "\"" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
					}
					else if (Wcz.q(column, "Date") && Contains(dateOperators, op))
					{
						// The operators <= and >= combine two keys in an IMAP OR: >= becomes OR
						// (SINCE "d") (ON "d"), where d is the formatted date.
						string date = FormatDate(GetValue(condition, parameters, op));
						if (op.Equals("="))
						{
							text = text + "ON " + "\"" + date + "\"";
						}
						else if (op.Equals("<>"))
						{
							text = text + "NOT ON " + "\"" + date + "\"";
						}
						else if (op.Equals("<"))
						{
							text = text + "BEFORE " + "\"" + date + "\"";
						}
						else if (op.Equals("<="))
						{
							text = text + "OR (BEFORE \"" + date + "\") " + "(ON \"" + date + "\")";
						}
						else if (op.Equals(">"))
						{
							text = text + "SINCE " + "\"" + date + "\"";
						}
						else if (op.Equals(">="))
						{
							text = text + "OR (SINCE \"" + date + "\") " + "(ON \"" + date + "\")";
						}
					}
					else if (Wcz.q(column, "Size") && Contains(sizeOperators, op))
					{
						if (op.Equals("<"))
						{
							text = text + "SMALLER " + "\"" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
						}
						else
						{
							text = text + "LARGER " + "\"" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
						}
					}
					else if (Wcz.q(column, "HasAttachments") && op.Equals("="))
					{
						// Only = reaches this branch. A value matching "true" searches
						// has:attachment, and any other value searches its negation.
						string value = GetValue(condition, parameters, op);
						if (Wcz.q(value, "true"))
						{
							text += "X-GM-RAW \"has:attachment\"";
						}
						else
						{
							text += "X-GM-RAW \"-has:attachment\"";
						}
					}
					else if (Wcz.q(column, "Attachments") && Contains(attachmentOperators, op))
					{
						if (op.Equals("<>"))
						{
							text = text + "X-GM-RAW \"-filename:" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
						}
						else
						{
							text = text + "X-GM-RAW \"filename:" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
						}
					}
					else if (Wcz.q(column, "ThreadId") && Contains(idOperators, op))
					{
						if (op.Equals("<>"))
						{
							text += "NOT ";
						}
						text = text + "X-GM-THRID \"" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
					}
					else
					{
						// This last branch accepts only MsgId with = or <>. Every other column and
						// operator pair that gets here throws, including a text column with an
						// operator such as >.
						if (!Wcz.q(column, "MsgId") || !Contains(idOperators, op))
						{
							string category = "EmailProviderQueryValidation";
							string message = "The operator {0} is not supported for the column {1}";
							object[] arguments = new object[2]
							{
								op,
								column
							};
							Wot ex = Wbz.d(category, message, arguments);
							throw ex;
						}
						if (op.Equals("<>"))
						{
							text += "NOT ";
						}
						text = text + "X-GM-MSGID \"" + EscapeValue(GetValue(condition, parameters, op)) + "\"";
					}
					// A separator is added only between conditions appended into a shared AND
					// builder. For Subject = 'a' AND Flags = 'SEEN', the second call sees SUBJECT
					// "a" already present and adds a space, giving SUBJECT "a" SEEN.
					if (builder.m() > 0 && builder.L(builder.m() - 1) != '(' && builder.L(builder.m() - 1) != ' ' && !isRoot)
					{
						builder.MX(" ");
					}
					builder.MX(text);
				}
			}
			else
			{
				@as kind = junction.e;
				// When kind equals @as.R, the two sides become an IMAP OR group. Any other kind
				// appends both sides in turn into the same builder, which IMAP SEARCH reads as
				// keys that must all match.
				if (kind == @as.R)
				{
					// Both sides are built first; the group is left out unless each side produced keys.
					WIt left = new WIt();
					WIt right = new WIt();
					AppendCriteria(junction.R, left, parameters, true);
					AppendCriteria(junction.t, right, parameters, true);
					if (left.m() <= 0 || right.m() <= 0)
					{
						return;
					}
					if (builder.m() > 0)
					{
						builder.MX(" ");
					}
					builder.MX("OR (" + left.ToString() + ") (" + right.ToString() + ")");
					return;
				}
				AppendCriteria(junction.R, builder, parameters, false);
				AppendCriteria(junction.t, builder, parameters, false);
			}
		}

		/// <summary>
		/// When bkr.A() holds and a parameter list exists, the result of ps.b for the stored name
		/// replaces the literal value, as long as it and its v are non-null. The (string) cast
		/// requires v to hold a string. For LIKE, the text is passed through WRo.H with "%" and "".
		/// </summary>
		private static string GetValue(aU condition, Wce<pp> parameters, string op)
		{
			zW value = condition.bkr;
			if (condition.bkr.A() && parameters != null)
			{
				pp parameter = ps.b(parameters, condition.bkr.bky);
				if (parameter != null && parameter.v != null)
				{
					value = new zW((string)parameter.v, zx.String);
				}
			}
			string text = value.bky;
			if (Wcz.q(op, "LIKE"))
			{
				text = WRo.H(value.bky, "%", "");
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// Null becomes empty text and CR or LF throws. Backslashes are doubled before quotes are
		/// escaped, so a"b\c becomes a\"b\\c; escaping quotes first would let the new backslashes
		/// be doubled again.
		/// </summary>
		private static string EscapeValue(string value)
		{
			if (value == null)
			{
				return "";
			}
			if (value.IndexOf('\r') >= 0 || value.IndexOf('\n') >= 0)
			{
				throw Wbz.d("Email Query Validation", "Line breaks are not allowed in search values.", new object[0]);
			}
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		/// <summary>
		/// The en-US culture fixes the English month abbreviation in the dd-MMM-yyyy output
		/// regardless of the current culture, which is the date form IMAP SEARCH keys use.
		/// </summary>
		private static string FormatDate(string value)
		{
			WRW date = WRW.S(value, false, true);
			string result = date.U("dd-MMM-yyyy", false, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
			return result;
		}

		private static bool Contains(string[] values, string value)
		{
			int index = 0;
			for (; index < values.Length; index++)
			{
				string candidate = values[index];
				if (Wcz.q(candidate, value))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The exception is built once and thrown for every rejected shape. Only items whose b
		/// equals aj.q and whose name matches COUNT are examined. If none appear the result is
		/// empty, and if several appear the last one sets it.
		/// </summary>
		private static string GetCountCriteria(zF query, Wce<pp> parameters)
		{
			Wot ex = Wbz.d("Email Query Validation", "Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.", new object[0]);
			string text = "";
			Wcv<aG> items = query.bkb.i();
			try
			{
				while (items.MoveNext())
				{
					aG item = items.Current;
					if (item.b == aj.q)
					{
						string functionName = item.h;
						if (Wcz.q(functionName, "COUNT"))
						{
							aD function = (aD)item;
							if (function.A.e() > 1)
							{
								throw ex;
							}
							string argument = function.A.y(0).h;
							if (!Wcz.q(argument, "*") && !Wcz.q(argument, "Id"))
							{
								throw ex;
							}
							// No WHERE gives "ALLMAIL". A WHERE must be a single Flags = condition
							// with the value "RECENT", which gives "UNREAD"; junctions and every
							// other condition throw.
							if (query.bkc == null)
							{
								text = "ALLMAIL";
								continue;
							}
							if (query.bkc is ax)
							{
								throw ex;
							}
							aU condition = (aU)query.bkc;
							string op = condition.E;
							string column = condition.g.bky;
							if (!op.Equals("=") || !Wcz.q(column, "Flags"))
							{
								throw ex;
							}
							string value = GetValue(condition, parameters, op);
							if (Wcz.q(value, "RECENT"))
							{
								text = "UNREAD";
								continue;
							}
							throw ex;
						}
					}
				}
			}
			finally
			{
				// Disposal sits in finally, so the enumerator is released even when one of the
				// checks above throws.
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
			return text;
		}
	}
}
