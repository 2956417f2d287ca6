using System;
using System.Data;
using System.Collections.Generic;
using EvdeFen.Raldebex;

namespace QueryEngine {
	/// <summary>
	/// Builds an IMAP search filter out of a where clause
	/// </summary>
	internal class ImapSearchBuilder : SearchBuilderBase {
		private bool ok;
		public ImapSearchBuilder(bool forward) { //Enables the Gmail search extensions
			this.ok = forward;
		}
		public void SetResolver(ColumnCollection2 authenticationInfo) { this.resolver = authenticationInfo; }
		private SynchronizedTable<string, SearchTerm> mailBoxConditions= new SynchronizedTable<string, SearchTerm>();
		private ColumnCollection2 resolver = null;
		/// <summary>
		/// Row limit of the query
		/// </summary>
		private int rowLimit = -1;
		/// <summary>
		/// Lower bound of a range of message ids
		/// </summary>
		private int idFrom = -1;
		/// <summary>
		/// Upper bound of a range of message ids
		/// </summary>
		private int idTo = -1;
		/// <summary>
		/// Return the row limit of the query
		/// </summary>
		/// <returns></returns>
		public int GetRowLimit() {
			return rowLimit;
		}
		private static string[] BasicOperators = new string[] { "=", "!=", "CONTAINS" };
		private static string[] EqualityOperators = new string[] { "=", "!=" };
		private static string[] AttachmentOperators = new string[] { "=", "CONTAINS" };
		private static string[] IdOperators = new string[] { "=", "!=" };
		private static string[] DateOperators = new string[] { "=", "<", "<=", ">", ">=" };
		private static string[] SizeOperators = new string[] { "<", ">" };
		/// <summary>
		/// IMAP sort criteria
		/// </summary>
		private string sortCriteria = null;
		/// <summary>
		/// Return the IMAP sort criteria
		/// </summary>
		/// <returns></returns>
		public string GetOrderBy() {
			return sortCriteria;
		}
		/// <summary>
		/// Compiled IMAP search criteria
		/// </summary>
		private string mailBox = null;
		/// <summary>
		/// Returns the compiled IMAP search criteria
		/// </summary>
		/// <returns></returns>
		public string GetWhereClause() {
			return mailBox;
		}
		/// <summary>
		/// Folder to count the messages of
		/// </summary>
		private string folderName = null;
		/// <summary>
		/// Return the folder to count the messages of
		/// </summary>
		/// <returns></returns>
		public string GetFolderName() {
			return folderName;
		}
		/// <summary>
		/// Name of the result set
		/// </summary>
		private string resultName = null;
		/// <summary>
		/// Name of the result set
		/// </summary>
		/// <returns></returns>
		public string GetMailbox() {
			return resultName;
		}
		/// <summary>
		/// List of message ids given in the where clause
		/// </summary>
		private TextBuilder criteriaBuilder = new TextBuilder();
		/// <summary>
		/// Returns the list of message ids given in the where clause
		/// </summary>
		/// <returns></returns>
		public string GetIdList() {
			return criteriaBuilder.ToString();
		}
		/// <summary>
		/// List of <see cref="ColumnBase"/> that are not compilable
		/// </summary>
		private ObjectList rejectedConditions = new ObjectList();
		/// <summary>
		/// Gets the list of <see cref="ColumnBase"/> that are not compilable
		/// in the where clause and that therefore need to be compiled
		/// locally
		/// </summary>
		/// <returns></returns>
		public ObjectList GetUnsupportedTerms() {
			return rejectedConditions;
		}
		/// <summary>
		/// Whether the where clause names an attachment folder
		/// </summary>
		private bool hasAttachmentFolder = false;
		/// <summary>
		/// Returns whether the where clause names an attachment folder
		/// </summary>
		/// <returns></returns>
		public bool HasAttachmentFolder() {
			return hasAttachmentFolder;
		}
		/// <summary>
		/// Builds an IMAP search filter out of a statement
		/// </summary>
		/// <param name="wc"></param>
		public void Translate(SqlText wc) {
			CommandKind operation = wc.a();
			if(operation == CommandKind.Select) {
				TranslateSelect(wc.Z());
			}
		}
		/// <summary>
		/// Builds an IMAP search filter out of a select statement
		/// </summary>
		/// <param name="wc"></param>
		private void TranslateSelect(ColumnSource wc) {
			TextBuilder cc = new TextBuilder();
			ResolveColumns(wc.bF());
			if (wc.bx() != null) {
				AppendCondition(wc.bx(), cc, true);
			}
			mailBox = cc.ToString();
			folderName = GetCountTag(wc);
			sortCriteria = this.BuildSortCriteria(wc);
			rowLimit = wc.Y();
		}
		/// <summary>
		/// Looks up the selected columns
		/// </summary>
		/// <param name="conditions"></param>
		private void ResolveColumns(ColumnList<ColumnBase> conditions) {
			using (ItemSequence<ColumnBase> columns = conditions.n()) {
				while (columns.MoveNext()) {
					ColumnBase column = columns.Current;
					if (column is ColumnProjection) {
					} else if(column is ResultColumn) {
						resolver.GetColumnByName(column.h());
					}
				}
			}
		}
		/// <summary>
		/// Convert the order by predicates into the equivalent IMAP sort criteria
		/// </summary>
		/// <param name="wc"></param>
		/// <returns></returns>
		private string BuildSortCriteria(ColumnSource wc) {
			string orderCriteria = null;
			using (ItemSequence<OrderItem> orderItems = wc.wG().n()) {
				while (orderItems.MoveNext()) {
					OrderItem orderCondition = orderItems.Current;
					if (orderCondition.v() is ResultColumn) {
						ResultColumn sortField = (ResultColumn)orderCondition.v();
						ColumnMetadata mp =null;
						try {
							mp = resolver.GetColumnByName(sortField.h());
						} catch (SinkException) {
						}
						if (mp != null) {
							string sortfield = mp.GetDisplayName();
							string[] colsToSort = new string[] { "date", "to", "from", "cc", "subject", "size" };
							for (int coli = 0; coli < colsToSort.Length; coli++) {
								if (StringUtil.Qn(sortfield, colsToSort[coli])) {
									string reversal = orderCondition.M() == 0 ? "" : "REVERSE ";
									orderCriteria += string.IsNullOrEmpty(orderCriteria) ? reversal + sortfield.ToUpper() : " " + reversal + sortfield.ToUpper();
									break;
								}
							}
						}
					}
				}
			}
			return orderCriteria;
		}
		/// <summary>
		/// Compiles the condition into IMAP search criteria
		/// </summary>
		/// <param name="wc"></param>
		/// <param name="addTo"></param>
		/// <param name="noSearchGroups"></param>
		public bool AppendCondition(ExpressionBase wc, TextBuilder addTo, bool noSearchGroups) {
			if (wc is BinaryExpression) {
				BinaryExpression co = (BinaryExpression)wc;
				TextBuilder left = new TextBuilder();
				TextBuilder right = new TextBuilder();
				bool canbecompiledL = AppendCondition(co.v(), left, false);
				bool canbecompiledR = AppendCondition(co.t(), right, false);
				if (co.a() == Connective.Or) {
					if (left.k() > 0 && right.k() > 0) {
						if (addTo.k() > 0) {
							addTo.NV(" ");
						}
						addTo.NV("OR (" + left.ToString() + ") (" + right.ToString() + ")");
					} else {
						rejectedConditions.Add(wc);
						return false;
					}
				} else {
					addTo.NV(left.ToString());
					if (left.k() > 0 && right.k() > 0) {
						addTo.NV(" ");
					}
					addTo.NV(right.ToString());
				}
				return canbecompiledL && canbecompiledR;
			} else if (wc is RoutineReference) {
				return this.AppendContains((RoutineReference)wc, addTo);
			}else if (wc is LeafExpression) {
				LeafExpression cc = (LeafExpression)wc;
				AtomKind comparison = cc.g();
				if (comparison == AtomKind.Function && cc.L() is RoutineReference && StringUtil.Qn(((RoutineReference)cc.L()).h(), "CONTAINS")) {
					return this.AppendContains((RoutineReference)cc.L(), addTo);
				}
				ConditionOperand valueSide = new ConditionOperand();
				ConditionOperand columnSide = new ConditionOperand();
				if (!ColumnBinder.R(cc, columnSide, valueSide, resolver, cc.g(),null)) {
					rejectedConditions.Add(wc);
					return false;
				}
				if (StringUtil.yv(valueSide.x) && (valueSide.GetNames() == null || valueSide.GetNames().bP() == 0)) {
					rejectedConditions.Add(wc);
					return false;
				}
				SearchTerm searchQuery = new SearchTerm(columnSide.GetName(), valueSide.GetName(), columnSide.GetItem(), cc.g());
				// Remember the equality conditions
				if (searchQuery.Operator == AtomKind.Equal) {
					mailBoxConditions.Swap(searchQuery.Column.ToLower(), searchQuery);
				}
				if (searchQuery.Field.IsHidden()) {
					bool mapCondition = this.AppendIds(
						searchQuery,
						valueSide);
					if (!mapCondition) {
						rejectedConditions.Add(wc);
					}
					return mapCondition;
				}
				string searchTerm = "";
				string mayBeJoinOperator = ((LeafExpression)wc).n();
				bool columnIsBody = StringUtil.Qn(searchQuery.Field.GetFacetValue(MailRequestProcessorBase.FilterTypeKey), "imap");
				bool columnIsMetadata = StringUtil.Qn(searchQuery.Field.GetFacetValue(MailRequestProcessorBase.FilterTypeKey), "basic");
				bool hasExtended = StringUtil.QX(searchQuery.Field.GetFacetValue(MailRequestProcessorBase.PseudoColumnFlag), false);
				if (columnIsMetadata || columnIsBody) {
					if (columnIsMetadata && StringUtil.QI(BasicOperators, mayBeJoinOperator)
							&& !hasExtended) {
						searchTerm = EncodeTerm(searchQuery);
					} else if (StringUtil.Qn(searchQuery.Column, "Flags") && StringUtil.QI(EqualityOperators, mayBeJoinOperator)) {
						string[] flagValues = StringUtil.Af(searchQuery.Field.GetFacetValue("values"), ",");
						if (StringUtil.FL(flagValues, searchQuery.Value, true)) {
							searchQuery.Value = searchQuery.Value.ToUpper();
							EncodeTerm(searchQuery);
						}
					}  else if (StringUtil.Qn(searchQuery.Column, "Labels") && StringUtil.QI(EqualityOperators, mayBeJoinOperator) && ok) {
						if (searchQuery.Operator == AtomKind.NotEqual) {
							searchTerm += "NOT ";
						}
						searchTerm = searchTerm + "X-GM-LABELS " + StringUtil.yn(searchQuery.Value);
					}  else if (StringUtil.Qn(searchQuery.Column, "Date") && StringUtil.QI(DateOperators, mayBeJoinOperator)) {
						string dateText = DateTimeValue.W(searchQuery.Value, false, true).rD("dd-MMM-yyyy");
						if (searchQuery.Operator == AtomKind.NotEqual) {
							searchTerm = searchTerm + "NOT ON \"" + dateText + (char) 34;
						}else if (mayBeJoinOperator.Equals("=")) {
							searchTerm = searchTerm + "ON \"" + dateText + (char) 34;
						}else if (mayBeJoinOperator.Contains("<") || mayBeJoinOperator.Contains("<=")) {
							searchTerm = searchTerm + "OR (BEFORE \"" + dateText + "\") (ON \"" + dateText + (char) 34 + ")";
						}else if (mayBeJoinOperator.Contains(">") || mayBeJoinOperator.Contains(">=")) {
							searchTerm = searchTerm + "OR (SINCE \"" + dateText + "\") (ON \"" + dateText + (char) 34 + ")";
						}
					}  else if (StringUtil.Qn(searchQuery.Column, "Size") && StringUtil.QI(SizeOperators, mayBeJoinOperator)) {
						long sizeValue;
						if (!long.TryParse(searchQuery.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out sizeValue)) {
							rejectedConditions.Add(wc);
							return false;
						}
						if (mayBeJoinOperator.Equals("<")) {
							searchTerm = searchTerm + "SMALLER " + sizeValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
						} else {
							searchTerm = searchTerm + "LARGER " + sizeValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
						}
					} else if (StringUtil.Qn(searchQuery.Column, "HasAttachments") && searchQuery.Operator == AtomKind.Equal && ok) {
						if (StringUtil.QX(searchQuery.Value, false)) {
							searchTerm = searchTerm + "X-GM-RAW \"has:attachment\"";
						} else {
							searchTerm = searchTerm + "X-GM-RAW \"-has:attachment\"";
						}
					} else if (StringUtil.Qn(searchQuery.Column, "Attachments") && StringUtil.QI(AttachmentOperators, mayBeJoinOperator) && ok) {
						if (searchQuery.Operator == AtomKind.NotEqual) {
							searchTerm = searchTerm + "X-GM-RAW " + StringUtil.yn("-filename:" + searchQuery.Value);
						} else {
							searchTerm = searchTerm + "X-GM-RAW " + StringUtil.yn("filename:" + searchQuery.Value);
						}
					} else if (StringUtil.Qn(searchQuery.Column, "ThreadId") && StringUtil.QI(IdOperators, mayBeJoinOperator) && ok) {
						if (searchQuery.Operator == AtomKind.NotEqual) {
							searchTerm += "NOT ";
						}
						searchTerm = searchTerm + "X-GM-THRID " + StringUtil.yn(searchQuery.Value);
					} else if (StringUtil.Qn(searchQuery.Column, "MsgId") && StringUtil.QI(IdOperators, mayBeJoinOperator) && ok) {
						if (searchQuery.Operator == AtomKind.NotEqual) {
							searchTerm += "NOT ";
						}
						searchTerm = searchTerm + "X-GM-MSGID " + StringUtil.yn(searchQuery.Value);
					} else if (StringUtil.Qn(searchQuery.Column, "AttachmentFolder") && !StringUtil.yv(searchQuery.Value)) {
						hasAttachmentFolder = true;
					}else if(!hasExtended) {
						rejectedConditions.Add(wc);
						return false;
					}
				} else {
					rejectedConditions.Add(wc);
					return false;
				}
				if (addTo.k() > 0) {
					if (addTo.B(addTo.k() - 1) != (char)40 && addTo.B(addTo.k() - 1) != ' ' && !noSearchGroups) {
						addTo.NV(" ");
					}
				}
				addTo.NV(searchTerm);
				return true;
			}
			rejectedConditions.Add(wc);
			return false;
		}		
		/// <summary>
		/// Appends a CONTAINS function call as a search condition.
		/// Returns true if the call was a CONTAINS call
		/// </summary>
		/// <param name="node"></param>
		/// <param name="addTo"></param>
		private bool AppendContains(RoutineReference node, TextBuilder addTo) {
			RoutineReference opnode = node;
			if(StringUtil.Qn(opnode.h(), "CONTAINS")) {
				ResultColumn propertyCon = (ResultColumn)opnode.GetArguments().t(0);
				ColumnRef valueCon = (ColumnRef)opnode.GetArguments().t(1);
				addTo.NV(propertyCon.h().ToUpper()).NV(" ");
				addTo.NV(StringUtil.yn(valueCon.g().ToString()));
				return true;
			}
			return false;
		}
		/// <summary>
		/// Encode a search condition on a single column as IMAP search criteria
		/// searchQuery needs to have Operator, Column, and Value set
		/// </summary>
		/// <param name="searchQuery"></param>
		/// <returns></returns>
		private string EncodeTerm(SearchTerm searchQuery) {
			string rV = "";
			if (searchQuery.Operator == AtomKind.NotEqual) {
				rV += "NOT ";
			}
			if (StringUtil.Qn(searchQuery.Column, "MessageBody")) {
				rV += "BODY ";
			} else {
				rV = rV + searchQuery.Column.ToUpper() + " ";
			}
			// Columns holding several values repeat the search key for each value
			if (StringUtil.QX(searchQuery.Field.GetFacetValue(MailRequestProcessorBase.SplitFilterKey), false)) {
				searchQuery.Value = JoinValues(searchQuery.Value, rV);
			} else {
				searchQuery.Value = StringUtil.yn(searchQuery.Value);
			}
			rV += searchQuery.Value;
			return rV;
		}
		/// <summary>
		/// Collects the message ids of a condition on a hidden id column.
		/// Only the =, IN, &gt;=, &lt;=, &gt; and &lt; operators are supported;
		/// all other search conditions return false.
		/// </summary>
		/// <param name="searchQuery"></param>
		/// <param name="valueExpr"></param>
		/// <returns></returns>
		private bool AppendIds(SearchTerm searchQuery, ConditionOperand valueExpr) {
			bool tC = ColumnBinder.xs("=,IN,>=,<=,>,<",
				searchQuery.Operator);
			if (!tC) {
				return false;
			}
			if (valueExpr.GetNames() != null && 
				valueExpr.GetNames().bP() > 0) {
				using (Cursor2<string> names = valueExpr.GetNames().J()) {
					while (names.MoveNext()) {
						string id = names.Current;
						criteriaBuilder.NV(criteriaBuilder.k() == 0 ? 
								id :
								"," + id);
					}
				}
			} else if(!StringUtil.yv(searchQuery.Value)) {
				if (searchQuery.Operator == AtomKind.Equal) {
					criteriaBuilder.NV(criteriaBuilder.k() == 0 ? 
						searchQuery.Value : "," + searchQuery.Value);
				} else if (searchQuery.Operator == AtomKind.GreaterOrEqual) {
					idFrom = StringUtil.Qj(searchQuery.Value, -1);
				} else if (searchQuery.Operator == AtomKind.LessOrEqual) {
					idTo = StringUtil.Qj(searchQuery.Value, -1);
				} else if (searchQuery.Operator == AtomKind.GreaterThan) {
					idFrom = StringUtil.Qj(searchQuery.Value, -2) + 1;
				} else if (searchQuery.Operator == AtomKind.LessThan) {
					idTo = StringUtil.Qj(searchQuery.Value, -2) - 1;
				}
			}
			if (idFrom > -1 && idTo > -1) {
				for (int id = idFrom; id <= idTo; id++) {
					criteriaBuilder.NV((criteriaBuilder.k() == 0 ? "" : ",") + id);
				}
				idFrom = idTo = -1;
			}
			return true;
		}
		/// <summary>
		/// Splits a list of values separated by "; " and joins the
		/// quoted values, each one after the given search key.
		/// </summary>
		/// <param name="searchCondExpression"></param>
		/// <param name="columnValue"></param>
		/// <returns></returns>
		private string JoinValues(string searchCondExpression, string columnValue) {
			TextBuilder joined = new TextBuilder();
			string[] addressArray = StringUtil.Af(searchCondExpression, "; ");
			for (int addressNb = 0; addressNb < addressArray.Length; addressNb++) {
				String value = addressArray[addressNb];
				if (joined.k() > 0) {
					joined.NV(' ' + columnValue);
				}
				joined.NV(StringUtil.yn(value));
			}
			return joined.ToString();
		}
		/// <summary>
		/// Checks whether the query is a COUNT(*) or COUNT(Id) and returns
		/// the folder whose messages are to be counted
		/// </summary>
		/// <param name="wc"></param>
		/// <returns></returns>
		private string GetCountTag(ColumnSource wc) {
			if (mailBoxConditions.GetCount() > 0) {
				return null;
			}
			using (ItemSequence<ColumnBase> conditions = wc.bF().n()) {
				while (conditions.MoveNext()) {
					ColumnBase current = conditions.Current;
					if (current is RoutineReference) {
						if (StringUtil.Qn("COUNT", current.h())) {
							if (((RoutineReference)current).GetArguments().C() == 1) {
								ExpressionBase argument = ((RoutineReference)current).GetArguments().t(0);
								if (argument is ResultColumn && StringUtil.Qn(((ResultColumn)argument).h(), "Id") || argument is ColumnProjection) {
									// get the result set name from COUNT(*)
									resultName = current.n();
									if (mailBox == null) {
										return "ALLMAIL";
									} else {
										return "UNREAD";
									}
								}
							}
						}
					}
				}
			}
			return null;
		}
		public sealed class SearchTerm {
			public string Column;
			public string Value;
			public ColumnMetadata Field;
			public AtomKind Operator;
			public SearchTerm(string column, string value, ColumnMetadata field, AtomKind op) {
				Column = column;
				Value = value;
				Field = field;
				Operator = op;
			}
		}
	}
}
