/*
 * Translates an expression tree into a filter string for the Xero API plus named request
 * parameters, and records which conditions must still be filtered on the client. DO resets
 * serverSideOnly, walks the tree with AppendFilter, then derives serverSideOnly from flags set
 * during the walk. AppendFilter offers each column-versus-constant comparison to the date,
 * PaymentsOnly and offset helpers, which write parameters, and otherwise builds filter text.
 * needsClientFilter, hasOrCondition and hasNestedFilter only ever become true, so they accumulate
 * across DO calls on one instance. GY and FindFilterValue separately read one column's value from
 * a query.
 */
using System;
namespace dxo220r {
	internal class XeroQueryFilterBuilder : GM {
		/// <summary>
		/// When false, conditions the API can't take throw BL instead of being left for the client;
		/// set through kj.
		/// </summary>
		private bool supportEnhancedSql = true;
		private bool serverSideOnly = true;
		private bool needsClientFilter = false;
		/// <summary>
		/// Set on reaching an OR node, before its children are walked. Every comparison beneath it
		/// or visited later sees it, and the parameter helpers then decline.
		/// </summary>
		private bool hasOrCondition = false;
		private bool hasNestedFilter = false;
		private bool dateParseOption = false;
		/// <summary>
		/// Table:Column keys whose comparisons may go out as request parameters; matched against
		/// table + ":" + column name.
		/// </summary>
		private static readonly string[] queryParameterColumns;
		public bool h() {
			return this.serverSideOnly;
		}
		public bool X() {
			return this.hasOrCondition;
		}
		public void kj(bool value) {
			this.supportEnhancedSql = value;
		}
		public void kq(bool value) {
			this.dateParseOption = value;
		}
		/// <summary>
		/// Reads from the first Cj() item of a DMr whose name matches, else from the Cq() tree via
		/// FindFilterValue. A Null literal, an empty string and no match all come back as null.
		/// </summary>
		public static string GY(Duf query, string columnName) {
			string value = null;
			if (query is DMr) {
				using (DkO<Dkn> items = query.Cj().b()) {
					while (items.MoveNext()) {
						Dkn next = items.Current;
						if (nG.FI(next.d(), columnName)) {
							DLr literal = next.tl().tP();
							if (literal.tY() == DLi.Null) {
								value = null;
							} else {
								value = literal.L("");
							}
							break;
						}
					}
				}
			} else {
				value = XeroQueryFilterBuilder.FindFilterValue(query.Cq(), columnName);
			}
			string result;
			if (value == null || value.Equals("")) {
				result = null;
			} else {
				result = value;
			}
			return result;
		}
		/// <summary>
		/// Yields the constant of a kv comparison on the column, "" when the column appears but
		/// isn't pinned to one constant, and null when it doesn't appear.
		/// </summary>
		private static string FindFilterValue(Dkr expression, string columnName) {
			string result;
			if (expression == null) {
				result = null;
			} else {
				if (expression is Dkk) {
					Dkk logical = (Dkk)expression;
					string left = XeroQueryFilterBuilder.FindFilterValue(logical.i(), columnName);
					string right = XeroQueryFilterBuilder.FindFilterValue(logical.X(), columnName);
					// Under kb, a side without the column is ignored, and both sides naming it
					// give "". Under any other operator one mention gives "", e.g. Status = 'A' OR
					// X = 1 yields "" for Status.
					if (logical.K() == DMP.kb) {
						if (left == null) {
							result = right;
							return result;
						}
						if (right == null) {
							result = left;
							return result;
						}
						if (left.Equals("") || right.Equals("")) {
							result = "";
						} else {
							result = "";
						}
					} else {
						if (left != null || right != null) {
							result = "";
						} else {
							result = null;
						}
					}
				} else {
					if (expression is DkP) {
						DkP comparison = (DkP)expression;
						Dkr leftOperand = comparison.d();
						Dkr rightOperand = comparison.o();
						DMS column;
						Dkr operand;
						if (leftOperand is DMS) {
							column = (DMS)leftOperand;
							operand = rightOperand;
						} else {
							if (!(rightOperand is DMS)) {
								result = null;
								return result;
							}
							column = (DMS)rightOperand;
							operand = leftOperand;
						}
						string name = column.d();
						bool matches = nG.FI(name, columnName);
						bool isConstant = operand.tu();
						if (matches && isConstant && comparison.a() == DYA.kv) {
							result = operand.tP().L("");
						} else {
							if (matches) {
								result = "";
							} else {
								result = null;
							}
						}
					} else {
						result = null;
					}
				}
			}
			return result;
		}
		public string DO(Duf query, JA columns, XAX parameters) {
			this.serverSideOnly = true;
			Xvz filter = new Xvz();
			this.AppendFilter(query.Cq(), filter, columns, query.tl(), parameters);
			this.serverSideOnly = !this.needsClientFilter && !this.hasNestedFilter;
			string result;
			// Example: A = 1 OR Id = 'x' drops the Id side and sets needsClientFilter, so sending
			// the A side alone would miss rows matched only by Id. "" is returned instead, or BL
			// is thrown when supportEnhancedSql is off.
			if (this.needsClientFilter && this.hasOrCondition) {
				if (this.supportEnhancedSql) {
					result = "";
					return result;
				}
				throw new BL("XeroQueryItemImpl", "The Xero API does not support this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
			} else {
				if (this.hasNestedFilter && this.hasOrCondition) {
					result = "";
				} else {
					result = filter.ToString();
				}
			}
			return result;
		}
		/// <summary>
		/// Turns UpdatedDateUTC, CreatedDateUTC or ModifiedAfter comparisons into one date
		/// parameter: modifiedafter for Journals, updateddateutc otherwise. Only kx and kw qualify,
		/// plus kv on ModifiedAfter, and only with no OR seen. CreatedDateUTC also sets
		/// needsClientFilter, and true means the comparison adds no filter text.
		/// </summary>
		private bool TryAddModifiedFilter(DMS column, Dkr operand, DYA op, string table, XAX parameters) {
			string name = column.d();
			bool isDateColumn = nG.FI(name, "UpdatedDateUTC") || nG.FI(name, "ModifiedAfter") || nG.FI(name, "CreatedDateUTC");
			bool isSupportedOperator = (nG.FI(name, "ModifiedAfter") && op == DYA.kv) || op == DYA.kx || op == DYA.kw;
			DLr literal = operand.tP();
			string value = (literal.tY() == DLi.Null) ? null : literal.L("");
			bool result;
			if (isDateColumn && !this.hasOrCondition && isSupportedOperator) {
				if (nG.FI(table, "Journals")) {
					parameters.GV("modifiedafter", value);
				} else {
					parameters.GV("updateddateutc", value);
				}
				if (nG.FI(name, "CreatedDateUTC")) {
					this.needsClientFilter = true;
				}
				result = true;
			} else {
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Only PaymentsOnly on Journals. A non-null literal is converted by c(false) to "true" or
		/// "false", and a conversion failure throws BL even when the OR or operator test would
		/// reject it. The parameter is set only for kv with no OR seen.
		/// </summary>
		private bool TryAddPaymentsOnlyFilter(DMS column, Dkr operand, DYA op, string table, XAX parameters) {
			bool result;
			if (!nG.FI(table, "Journals") || !nG.FI(column.d(), "PaymentsOnly")) {
				result = false;
			} else {
				bool isEquality = op == DYA.kv;
				DLr literal = operand.tP();
				if (literal.tY() == DLi.Null) {
					result = false;
				} else {
					string value;
					try {
						value = (literal.c(false) ? "true" : "false");
					} catch (Exception ex) {
						throw new BL("Xero", "Could not convert PaymentsOnly filter to boolean: " + nG.BE(ex), ex);
					}
					if (!this.hasOrCondition && isEquality) {
						parameters.GV("PaymentsOnly", value);
						result = true;
					} else {
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// offset on Journals with kv, kx or kw and no OR. The value is stored only when nG.FR
		/// accepts the current offset parameter, yet true is returned either way, so such a
		/// comparison never adds filter text.
		/// </summary>
		private bool TryAddOffsetFilter(DMS column, Dkr operand, DYA op, string table, XAX parameters) {
			string name = column.d();
			bool isOffset = nG.FI(table, "Journals") && nG.FI(name, "offset");
			bool isSupportedOperator;
			switch (op) {
			case DYA.kv:
			case DYA.kx:
				isSupportedOperator = true;
				break;
			default:
				isSupportedOperator = (op == DYA.kw);
				break;
			}
			DLr literal = operand.tP();
			string value = (literal.tY() == DLi.Null) ? null : literal.L("");
			bool result;
			if (isOffset && !this.hasOrCondition && isSupportedOperator) {
				if (nG.FR(parameters.nS("offset"))) {
					parameters.GV("offset", value);
				}
				result = true;
			} else {
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Depth-first walk that appends parenthesised conditions to output. A comparison that
		/// produces no text just vanishes from its parent, leaving the flags to record it.
		/// </summary>
		private void AppendFilter(Dkr expression, Xvz output, JA columns, string table, XAX parameters) {
			if (expression == null) {
				return;
			}
			if (expression is Dkk) {
				Dkk logical = (Dkk)expression;
				this.hasOrCondition = (this.hasOrCondition || logical.K() == DMP.ke);
				Xvz left = new Xvz();
				this.AppendFilter(logical.i(), left, columns, table, parameters);
				Xvz right = new Xvz();
				this.AppendFilter(logical.X(), right, columns, table, parameters);
				// An empty side leaves no dangling operator. For example, if only the right side
				// yields text, the output is just that text, in parentheses.
				if (left.U() > 0) {
					output.nZ("(").nZ(left.ToString()).nZ(")");
				}
				if (left.U() > 0 && right.U() > 0) {
					DMP logicalOperator = logical.K();
					if (logicalOperator != DMP.kb) {
						if (logicalOperator == DMP.ke) {
							output.nZ(" OR ");
						}
					} else {
						output.nZ(" AND ");
					}
				}
				if (right.U() > 0) {
					output.nZ("(").nZ(right.ToString()).nZ(")");
					return;
				}
			} else {
				if (expression is DkP) {
					DkP comparison = (DkP)expression;
					Dkr leftOperand = comparison.d();
					Dkr rightOperand = comparison.o();
					DMS column;
					Dkr operand;
					if (leftOperand is DMS) {
						column = (DMS)leftOperand;
						operand = rightOperand;
					} else {
						if (!(rightOperand is DMS)) {
							return;
						}
						column = (DMS)rightOperand;
						operand = leftOperand;
					}
					// Only column-versus-constant comparisons are translated. Column-to-column
					// comparisons are dropped and flag client filtering.
					if (operand is DMS || !operand.tu()) {
						this.needsClientFilter = true;
						return;
					}
					string name = column.d();
					bool isQueryParameter = false;
					// Metadata per column: data type, info:Required, other:xeroId, and other:xPath
					// with '/' turned into '.', defaulting to the column name.
					int index = columns.a(name);
					int dataType = columns.E(index);
					bool required = nG.Fd(columns.uq(index, "info:Required"), false);
					bool isXeroId = nG.Fd(columns.uq(index, "other:xeroId"), false);
					string path = nG.FT(columns.uq(index, "other:xPath"), name).Replace("/", ".");
					if (nG.FI(name, "TenantId")) {
						return;
					}
					if (nG.FI(name, "Id")) {
						this.needsClientFilter = true;
						return;
					}
					if (isXeroId) {
						this.needsClientFilter = true;
						return;
					}
					// A listed key such as Invoices:Status is flagged for client filtering but
					// goes on, since it may yet become a request parameter.
					if (nG.Fj(XeroQueryFilterBuilder.queryParameterColumns, table + ":" + name) >= 0) {
						this.needsClientFilter = true;
						isQueryParameter = true;
					}
					if (path.Contains("LineItems") || path.Contains("JournalLines")) {
						this.needsClientFilter = true;
						return;
					}
					DYA op = comparison.a();
					if (!this.TryAddModifiedFilter(column, operand, op, table, parameters) && !this.TryAddPaymentsOnlyFilter(column, operand, op, table, parameters) && !this.TryAddOffsetFilter(column, operand, op, table, parameters)) {
						DLr literal = operand.tP();
						string value = (literal.tY() == DLi.Null) ? null : literal.L("");
						Xvz condition = new Xvz();
						// Non-required columns get a null guard. For a type 16 column Name with no
						// dotted path, Name = 'A' becomes ((Name!=null) AND (Name=="A")) once
						// closed and wrapped below.
						if (!required) {
							condition.nZ("(").nZ(path).nZ("!=null) AND (");
						}
						condition.nZ(path);
						bool unsupportedOperator = false;
						switch (op) {
						case DYA.kv:
						case DYA.kH:
							condition.nZ("==");
							break;
						case DYA.kt:
						case DYA.ku:
							condition.nZ("!=");
							break;
						case DYA.kx:
							condition.nZ(">");
							break;
						case DYA.kz:
							condition.nZ("<");
							break;
						case DYA.kw:
							condition.nZ(">=");
							break;
						case DYA.ky:
							condition.nZ("<=");
							break;
						default:
							this.needsClientFilter = true;
							unsupportedOperator = true;
							break;
						}
						// Query-parameter columns under an OR or with an unsupported operator add
						// nothing. kv sets a path + "Value" parameter, formatted yyyy-MM-dd for
						// type 6, and adds nothing for other types. Other operators fall through
						// to filter text.
						if (isQueryParameter) {
							if (this.hasOrCondition || unsupportedOperator) {
								if (!this.supportEnhancedSql) {
									throw new BL("XeroQueryItemImpl", "The Xero API does support not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
								}
								return;
							} else {
								if (op == DYA.kv) {
									if (dataType == 16) {
										parameters.GV(path + "Value", value);
									} else if (dataType == 6) {
										parameters.GV(path + "Value", nG.Bd(value, "yyyy-MM-dd"));
									}
									return;
								}
							}
						}
						// kG is the only unsupported operator that continues, to be mapped by
						// FormatStringFilter; needsClientFilter stays set for it.
						if (unsupportedOperator && op != DYA.kG) {
							return;
						}
						// A dotted path is never written to the filter text. It sets
						// hasNestedFilter, which makes serverSideOnly false and, with an OR,
						// empties DO's result.
						if (path.Contains(".")) {
							if (!this.supportEnhancedSql) {
								throw new BL("XeroQueryItemImpl", "The Xero API does not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
							}
							this.hasNestedFilter = true;
							return;
						} else {
							if (dataType == 16) {
								string stringFilter = XeroQueryFilterBuilder.FormatStringFilter(value, op);
								if (stringFilter == null) {
									if (!this.supportEnhancedSql) {
										throw new BL("XeroQueryItemImpl", "The Xero API does not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
									}
									this.hasNestedFilter = true;
									return;
								} else {
									condition.nZ(stringFilter);
								}
							} else {
								if (dataType == 6 || dataType == 5) {
									condition.nZ(this.FormatDateTime(value));
								} else {
									if (dataType == 3) {
										bool flagValue = nG.Fd(value, false);
										condition.nZ(flagValue ? "true" : "false");
									} else {
										condition.nZ(literal.tA());
									}
								}
							}
						}
						if (!required) {
							condition.nZ(")");
						}
						output.nZ("(").nZ(condition.ToString()).nZ(")");
					}
				} else {
					this.needsClientFilter = true;
				}
			}
		}
		/// <summary>
		/// Returns null when a LIKE pattern cannot be mapped or the value holds a double quote. A
		/// single leading or trailing % maps to endsWith or startsWith, %x% maps to contains, and
		/// inner %, _ or [ are rejected.
		/// </summary>
		private static string FormatStringFilter(string value, DYA op) {
			string result;
			if (value == null || value.Contains("\"")) {
				result = null;
			} else {
				if (op == DYA.kG) {
					bool startsWithWildcard = value.StartsWith("%");
					bool endsWithWildcard = value.EndsWith("%");
					int innerWildcard = value.IndexOf("%", 1);
					// 'a%c' is rejected because the search from index 1 finds % at 1, short of the
					// last position. '%abc%' passes, as its later % is the last character.
					bool hasInnerWildcard = innerWildcard >= 1 && innerWildcard < value.Length - 1;
					bool hasOtherWildcards = value.Contains("_") || value.Contains("[");
					value = nG.yH(value, "%", "");
					if (hasInnerWildcard || hasOtherWildcards) {
						value = null;
					} else {
						if (startsWithWildcard && endsWithWildcard) {
							value = ".contains(\"" + value + "\")";
						} else {
							if (startsWithWildcard) {
								value = ".endsWith(\"" + value + "\")";
							} else {
								if (endsWithWildcard) {
									value = ".startsWith(\"" + value + "\")";
								} else {
									value = "==\"" + value + "\"";
								}
							}
						}
					}
				} else {
					value = "\"" + value + "\"";
				}
				result = value;
			}
			return result;
		}
		/// <summary>
		/// Only a BL from BW.W becomes the WHERE-clause error. The parsed value is written as a
		/// DateTime.Parse call in the yyyy-MM-dd'T'HH:mm:ss.fff'Z' pattern, parsed with
		/// dateParseOption set by kq.
		/// </summary>
		private string FormatDateTime(string value) {
			BW parsed = null;
			try {
				parsed = BW.W(value, this.dateParseOption, true);
			} catch (BL) {
				throw new BL("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + value + ")");
			}
			string result = "DateTime.Parse(\"" + parsed.o("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", true) + "\")";
			return result;
		}
		static XeroQueryFilterBuilder() {
			string[] columnKeys = new string[12];
			columnKeys[0] = "Invoices:InvoiceNumber";
			columnKeys[1] = "Invoices:ContactId";
			columnKeys[2] = "Invoices:Status";
			columnKeys[3] = "Invoices:InvoiceId";
			columnKeys[4] = "Contacts:ContactId";
			columnKeys[5] = "PurchaseOrders:Status";
			columnKeys[6] = "PurchaseOrders:Date";
			columnKeys[7] = "Assets:AssetStatus";
			columnKeys[8] = "Quotes:ContactId";
			columnKeys[9] = "Quotes:Status";
			columnKeys[10] = "BudgetLines:DateFrom";
			columnKeys[11] = "BudgetLines:DateTo";
			XeroQueryFilterBuilder.queryParameterColumns = columnKeys;
		}
	}
}
