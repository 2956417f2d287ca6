/*
 * Translates a parsed SQL statement against a directory table into LDAP search pieces. BuildFilter
 * walks the WHERE tree through AppendCriteria into a filter string that is combined with an
 * objectClass term, and records a sort string from ORDER BY. GetColumnValues and GetInsertColumns
 * turn the statement's column assignments into ColumnInfo records, and GetInsertColumns also
 * stores a computed dn. A condition that LDAP can't express throws when enhanced SQL is off, or
 * sets a post-filter flag so rows are checked after the search. Alongside sit a name-keyed
 * equality wrapper, DN and index-suffix string helpers, a DNS_DECODE scalar function that turns
 * encoded records into JSON, provider and connection-factory setup, string-to-int and
 * string-to-bool parsing, and a table-driven CRC checksum.
 */
using System;

namespace QueryRewriting {
	internal partial class LdapTable {
		/// <summary>
		/// The parsed statement. BuildFilter casts it to SourceItem for ordering and reads its
		/// relation as the WHERE tree; the column methods read its definition columns.
		/// </summary>
		private DbObject statement;

		/// <summary>
		/// Only Select makes BuildFilter do any work. For other operations, filter and sort stay
		/// empty and isBuilt stays false.
		/// </summary>
		private OperationType operationType;

		/// <summary>
		/// Resolves SQL column names to descriptors and supplies table-level properties such as
		/// other:objectClass.
		/// </summary>
		private ColumnMapping columns;

		/// <summary>
		/// Separator for delimitedData literals. A literal containing it is split into one
		/// comparison per part.
		/// </summary>
		private string delimiter;

		/// <summary>
		/// BuildFilter sets this to true for a Select. AppendCriteria clears it again when Id or Dn
		/// is compared with anything other than =.
		/// </summary>
		private bool isBuilt;

		/// <summary>
		/// Space-separated attribute names from ORDER BY, each prefixed with - when descending.
		/// GetDn returns this value.
		/// </summary>
		private string sortOrder = "";

		private string filter = "";

		/// <summary>
		/// Sticky: once any part of the tree needs checking after the search, this stays true for
		/// this instance.
		/// </summary>
		private bool needsPostFilter = false;

		/// <summary>
		/// AppendCriteria reads DNAttributeFilter from these options and uses distinguishedName
		/// when the option is not set.
		/// </summary>
		private IStringList options = null;

		internal static int[] ColumnOrdinals;

		public LdapTable(DbObject statement, ColumnMapping columns, OperationType operationType, string delimiter, IStringList options) {
			this.statement = statement;
			this.operationType = operationType;
			this.columns = columns;
			isBuilt = false;
			this.delimiter = delimiter;
			this.options = options;
		}

		public string GetDn() {
			return sortOrder;
		}

		public string GetFilter() {
			return filter;
		}

		public bool NeedsPostFilter() {
			return needsPostFilter;
		}

		public bool IsBuilt() {
			return isBuilt;
		}

		/// <summary>
		/// The WHERE tree is rendered first. If anything was rendered, the result is wrapped as
		/// (&amp;(objectClass=X)...); otherwise the filter is just (objectClass=X). For example,
		/// WHERE cn = 'Bob' on a table whose objectClass property is person gives
		/// (&amp;(objectClass=person)(cn=Bob)).
		/// </summary>
		public void BuildFilter(bool enhancedSql) {
			TextBuilder builder = new TextBuilder();
			if (operationType != OperationType.Select) {
				return;
			}

			// The sort string is built before the criteria, and isBuilt is set before them, so
			// AppendCriteria can still clear isBuilt afterwards.
			sortOrder = BuildSort((SourceItem)(object)statement);
			isBuilt = true;
			if (statement != null && statement.GetRelation() != null) {
				bool postFilter = AppendCriteria((SchemaNode)statement.GetRelation(), enhancedSql, builder);
				needsPostFilter = needsPostFilter || postFilter;
			}

			// The objectClass comes from the table's other:objectClass property, with columns.s(0)
			// as the fallback.
			string objectClass = StringUtil.uu(columns.UJ(0, "other:objectClass")) ? columns.s(0) : columns.UJ(0, "other:objectClass");
			if (!StringUtil.uu(builder.ToString())) {
				builder.QQ(0, "(&(objectClass=" + objectClass + ")");
				builder.ZT(")");
			} else {
				builder.ZT("(objectClass=");
				builder.ZT(objectClass);
				builder.ZT(")");
			}

			filter = builder.ToString();
		}

		/// <summary>
		/// Converts each definition column, in statement order, into a ColumnInfo from its literal
		/// and attaches the resolved descriptor. Null literals are kept. Each referenced node must
		/// be a RowMatch, or the cast throws.
		/// </summary>
		public ValueList<LdapTable.ColumnInfo> GetColumnValues() {
			ValueList<LdapTable.ColumnInfo> result = new ValueList<LdapTable.ColumnInfo>();
			ListEnumerator<NamedReference> enumerator = statement.GetDefinitionColumns().N();
			try {
				while (enumerator.MoveNext()) {
					NamedReference reference = enumerator.Current;
					LdapTable.ColumnInfo info = FromLiteral((RowMatch)reference.GetReferencedNode());
					info.Column = columns.B(reference.GetName());
					result.Add(info);
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			return result;
		}

		/// <summary>
		/// Works like GetColumnValues but drops columns with an empty or NULL value, and classifies
		/// the kept columns by native name as RDN, BASEDN, DN or ObjectClass. An RDN and an
		/// ObjectClass are required. The dn property becomes the rdn followed by the base DN; for
		/// example, CN=Bob with base OU=Users,DC=x gives CN=Bob,OU=Users,DC=x.
		/// </summary>
		public ValueList<LdapTable.ColumnInfo> GetInsertColumns(IStringList properties) {
			string dn = "";
			string rdn = "";
			string baseDn = "";
			string objectClass = "";
			ValueList<LdapTable.ColumnInfo> result = new ValueList<LdapTable.ColumnInfo>();
			ListEnumerator<NamedReference> enumerator = statement.GetDefinitionColumns().N();
			try {
				while (enumerator.MoveNext()) {
					NamedReference reference = enumerator.Current;
					LdapTable.ColumnInfo info = FromLiteral((RowMatch)reference.GetReferencedNode());
					info.Column = columns.B(reference.GetName());
					if (StringUtil.uu(info.Name) || info.Kind == LdapTable.ColumnKind.Null) {
						continue;
					}

					result.Add(info);
					// The checks form an else-if chain in which RDN and BASEDN are tested before
					// DN, and only the first match is recorded.
					if (StringUtil.nk(info.Column.GetNativeTypeName(), "RDN")) {
						rdn = info.Name;
					} else if (StringUtil.nk(info.Column.GetNativeTypeName(), "BASEDN")) {
						baseDn = info.Name;
					} else if (StringUtil.nk(info.Column.GetNativeTypeName(), "DN")) {
						dn = info.Name;
					} else if (StringUtil.nk(info.Column.GetNativeTypeName(), "ObjectClass") || StringUtil.aD(info.Column.GetNativeTypeName(), "ObjectClass", true)) {
						objectClass = info.Name;
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			if (StringUtil.uu(rdn)) {
				throw LdapErrorMessages.CreateParseError("When performing an INSERT, a relative distinguished name (RDN) must be specified.", new object[0]);
			}

			if (StringUtil.uu(objectClass)) {
				throw LdapErrorMessages.CreateParseError("When performing an INSERT, an ObjectClass must be specified.", new object[0]);
			}

			// With no BASEDN column, the DN entry already present in properties serves as the
			// base.
			if (StringUtil.uu(baseDn)) {
				properties.QU("dn", rdn + "," + properties.Hg("DN"));
			} else {
				properties.QU("dn", rdn + "," + baseDn);
			}

			return result;
		}

		/// <summary>
		/// Only ORDER BY items that are plain column references contribute. A column that fails to
		/// resolve is skipped, because the CodedException is swallowed and the descriptor stays
		/// null. For example, ORDER BY cn DESC, Id gives "-cn dn".
		/// </summary>
		private string BuildSort(SourceItem source) {
			TextBuilder builder = new TextBuilder();
			ListEnumerator<OrderItem> enumerator = source.RH().N();
			try {
				while (enumerator.MoveNext()) {
					OrderItem item = enumerator.Current;
					if (!(item.C() is NamedExpression)) {
						continue;
					}

					NamedExpression expression = (NamedExpression)item.C();
					ColumnDescriptor column = null;
					try {
						column = columns.B(expression.t());
					} catch (CodedException) {
					}

					if (column == null) {
						continue;
					}

					string name = column.GetNativeTypeName();
					// Id and rdn columns sort by the dn attribute.
					if (StringSlice.F(name, "id") || StringSlice.F(name, "rdn")) {
						name = "dn";
					}

					if (builder.Y() > 0) {
						builder.ZT(" ");
					}

					if (item.u() == SortDirection.Descending) {
						builder.ZT("-");
					}

					builder.ZT(name);
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Recursively renders one WHERE node into output and returns whether that node needs
		/// checking after the search. AND and OR nodes become (&amp;..) and (|..) groups, NOT
		/// becomes (!..), and a comparison between a column and a literal becomes a single term.
		/// </summary>
		private bool AppendCriteria(SchemaNode node, bool enhancedSql, TextBuilder output) {
			bool postFilter = false;
			if (node is LogicalExpression) {
				LogicalExpression logical = (LogicalExpression)node;
				LogicalOperator logicalOperator = logical.F();
				TextBuilder group = new TextBuilder();
				if (logicalOperator == LogicalOperator.Or) {
					group.ZT("(|");
				} else if (logicalOperator == LogicalOperator.And) {
					group.ZT("(&");
				}

				// Both children are rendered into the group before deciding whether the group is
				// kept.
				bool leftPostFilter = AppendCriteria(logical.o(), enhancedSql, group);
				bool rightPostFilter = AppendCriteria(logical.s(), enhancedSql, group);
				needsPostFilter = needsPostFilter || leftPostFilter || rightPostFilter;
				// If a child needs post-filtering under a non-AND operator, the whole group is
				// dropped: a partial OR would exclude rows that the missing branch could match.
				// Under AND, the rendered children only narrow the result, and the remaining
				// condition is checked later.
				if (!((leftPostFilter || rightPostFilter) && logicalOperator != LogicalOperator.And)) {
					// Under AND with a post-filtered right side, the group goes through group.E(0,
					// 2, "") instead of receiving a closing parenthesis.
					if (rightPostFilter) {
						group.E(0, 2, "");
					} else {
						group.ZT(")");
					}

					output.ZT(group);
				}
			} else if (node is NotNode) {
				if (!enhancedSql) {
					throw LdapErrorMessages.CreateOperationError("The NOT operator is not supported when SupportEnhancedSql=false.", new object[0]);
				}

				TextBuilder negated = new TextBuilder();
				negated.ZT("(!");
				bool innerPostFilter = AppendCriteria((SchemaNode)((NotNode)node).A(), enhancedSql, negated);
				negated.ZT(")");
				// A NOT whose operand needs post-filtering is left out entirely, because negating
				// a partial filter would remove rows that should match.
				if (!innerPostFilter) {
					output.ZT(negated);
				}

				return innerPostFilter;
			} else if (node is ComparisonExpression) {
				bool reversed = false;
				ComparisonExpression comparison = (ComparisonExpression)node;
				LdapTable.ColumnInfo column = new LdapTable.ColumnInfo();
				LdapTable.ColumnInfo value = new LdapTable.ColumnInfo();
				// Column-operator-literal is accepted either way round. With the literal on the
				// left, the operator is flipped, so 5 <= col is handled as col >= 5.
				if (comparison.D() is NamedExpression && comparison.L() is RowMatch) {
					value = ToColumnInfo(comparison.L());
					column = ToColumnInfo(comparison.D());
				} else if (comparison.L() is NamedExpression && comparison.D() is RowMatch) {
					reversed = true;
					value = ToColumnInfo(comparison.D());
					column = ToColumnInfo(comparison.L());
				} else if (enhancedSql) {
					postFilter = true;
				} else {
					throw LdapErrorMessages.CreateOperationError("You cannot use complex filters when SupportEnhancedSql=false.", new object[0]);
				}

				string comparisonOperator = this.GetOperator(comparison, reversed, enhancedSql);
				// Strict > and < are sent as >= and <= and then flagged for post-filtering. For
				// example, col > 5 searches (col>=5), and the later check drops rows where col =
				// 5.
				postFilter = postFilter || (enhancedSql && (comparison.W() == ComparisonOp.Greater || comparison.W() == ComparisonOp.Less));
				if (comparisonOperator.Equals("skipcriteria")) {
					if (enhancedSql) {
						postFilter = true;
					} else {
						throw LdapErrorMessages.CreateOperationError("You can only use =, !=, >=, <= and LIKE when SupportEnhancedSql=false.", new object[0]);
					}
				}

				string ldapType = "";
				// -99 marks a missing descriptor, so the date conversion below cannot apply.
				int columnType = -99;
				bool filterable = false;
				if (column.Column != null) {
					string columnName = column.Column.GetNativeTypeName();
					columnType = column.Column.GetColumnSize();
					ldapType = StringUtil.na(column.Column.GetStringProperty("other:ldaptype"), "");
					// A column counts as filterable from its other:filterable property, or when
					// its encoding is BASE64.
					filterable = StringUtil.nw(column.Column.GetStringProperty("other:filterable"), true) || "BASE64".Equals(column.Column.GetStringProperty("other:encoding"));
					if (!filterable) {
						if (enhancedSql) {
							postFilter = true;
						} else {
							throw LdapErrorMessages.CreateOperationError("You cannot filter by constructed or binary attributes when SupportEnhancedSql=false.", new object[0]);
						}
					}

					// Id and Dn support only equality. Any other operator clears isBuilt, and
					// operators other than != and <> also force post-filtering.
					if ((StringSlice.F(columnName, "id") || StringSlice.F(columnName, "dn")) && !StringSlice.F(comparisonOperator, "=")) {
						isBuilt = false;
						if (!(StringSlice.F(comparisonOperator, "<>") || StringSlice.F(comparisonOperator, "!="))) {
							if (enhancedSql) {
								postFilter = true;
							} else {
								throw LdapErrorMessages.CreateOperationError("Only = and != are allowed against Id and Dn when SupportEnhancedSQL=false.", new object[0]);
							}
						}
					}
				}

				if (!postFilter) {
					// A term needs a resolved column name and a constant literal. Parameters and
					// literals of unknown kind cannot be written into the filter text.
					if (column.Kind != LdapTable.ColumnKind.Column || column.Name.Equals("") || value.Kind == LdapTable.ColumnKind.Unknown || value.Kind == LdapTable.ColumnKind.Parameter) {
						if (enhancedSql) {
							postFilter = true;
						} else {
							throw LdapErrorMessages.CreateOperationError("You cannot use blank or non-constant filters when SupportEnhancedSQL=false.", new object[0]);
						}
					} else {
						string attribute = column.Column.GetNativeTypeName();
						string literal = EscapeValue(value, comparisonOperator);
						// A filterable column with column size 6 has its literal converted through
						// DateTimeParameterValue, using format "file" for INTEGER and the default
						// for Generalized Time.
						if (filterable && columnType == 6) {
							if (ldapType.Equals("INTEGER")) {
								literal = DateTimeParameterValue.N(literal).np("file");
							} else if (ldapType.Equals("Generalized Time")) {
								literal = DateTimeParameterValue.N(literal).np("");
							}
						}

						// An empty literal adds no term and reports no post-filter, so that
						// comparison does not reach the search filter.
						if (StringUtil.uu(literal)) {
							return false;
						}

						string dataFormat = StringUtil.na(columns.UJ(attribute, "other:dataFormat"), "delimitedData");
						string dnAttribute = StringUtil.na(options.Hg("DNAttributeFilter"), "distinguishedName");
						// An attribute that matches none of the table's column names adds nothing
						// here.
						if (this.HasColumn(attribute)) {
							// Removes an index suffix after the last underscore, as
							// StripIndexSuffix decides.
							attribute = StripIndexSuffix(attribute);
							if (StringSlice.F(attribute, "dn")) {
								attribute = dnAttribute;
							} else if (StringSlice.F(attribute, "id")) {
								// For an Id literal, only the text after the first | is kept, and
								// it is then matched against the DN attribute.
								if (literal.IndexOf('|') != -1) {
									literal = StringSlice.h(literal, literal.IndexOf('|') + 1);
								}

								attribute = dnAttribute;
							} else if (StringSlice.F(attribute, "rdn") || StringSlice.F(attribute, "basedn")) {
								// RDN and BaseDN set postFilter, which stops the final rendering
								// step below.
								if (enhancedSql) {
									postFilter = true;
								} else {
									throw LdapErrorMessages.CreateOperationError("You cannot filter against BaseDN or RDN when SupportEnhancedSQL=false.", new object[0]);
								}
							}

							TextBuilder condition = new TextBuilder();
							// A literal containing the delimiter is split, and each part other
							// than a bare % gets its own comparison. The parts are nested into one
							// (&...) term, and the node reports no post-filter. For example, with
							// delimiter ; the literal a;b on mail gives (&(mail=a)(mail=b)).
							if (enhancedSql && StringUtil.nk(dataFormat, "delimitedData")) {
								if (literal.Contains(delimiter)) {
									string[] parts = StringUtil.au(literal, true, delimiter);
									TextBuilder joined = new TextBuilder();
									for (int index = 0; index < parts.Length; index++) {
										if (parts[index].Equals("%")) {
											continue;
										}

										if (AppendComparison(condition, ldapType, attribute, comparisonOperator, parts[index], enhancedSql)) {
											if (index > 0) {
												joined.QQ(0, "(&");
												joined.ZT(condition.ToString() + ")");
											} else {
												joined.ZT(condition.ToString());
											}
										}

										// condition is reused for the next part.
										condition.C(0);
									}

									output.ZT(joined);
									return false;
								}

								// A LIKE pattern with a wildcard strictly inside it returns true
								// without adding a term. For example, a%b becomes a*b and is
								// checked after the search, while abc% becomes abc* and stays in
								// the filter.
								if (comparisonOperator.Equals("LIKE") && literal.Length >= 3 && StringSlice.s(literal, 1, literal.Length - 2).Contains("*")) {
									return true;
								}
							}

							if (!postFilter && AppendComparison(condition, ldapType, attribute, comparisonOperator, literal, enhancedSql)) {
								output.ZT(condition);
							} else {
								postFilter = true;
							}
						}
					}
				}
			}

			return postFilter;
		}

		/// <summary>
		/// Writes one parenthesized term and returns true when the operator suits the attribute's
		/// syntax. Binary-like syntaxes, ordering operators on types outside the listed comparable
		/// ones, LIKE on non-string types and unknown operators return false under enhanced SQL,
		/// and throw otherwise. On some false returns, output already holds an opening parenthesis,
		/// and the caller discards it.
		/// </summary>
		private static bool AppendComparison(TextBuilder output, string ldapType, string attribute, string comparisonOperator, string value, bool enhancedSql) {
			// Syntax names are compared without spaces and in lower case, so Directory String
			// matches directorystring. An empty type is treated as comparable.
			string type = ldapType.Replace(" ", "").ToLower();
			if (type.Equals("aciitem") || type.Equals("audio") || type.Equals("binary") || type.Equals("certificate") || type.Equals("certificatelist") || type.Equals("certificatepair") || type.Equals("fax") || type.Equals("jpeg") || type.Equals("supportedalgorithm")) {
				if (enhancedSql) {
					return false;
				}

				throw LdapErrorMessages.CreateOperationError("The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.", new object[] { comparisonOperator, attribute, ldapType });
			}

			output.ZT("(");
			if (StringSlice.F(comparisonOperator, "=")) {
				output.ZT(attribute);
				output.ZT("=");
				output.ZT(value);
			} else if (StringSlice.F(comparisonOperator, "<>") || StringSlice.F(comparisonOperator, "!=")) {
				// != and <> become a negated equality, (!(attr=value)).
				output.ZT("!(");
				output.ZT(attribute);
				output.ZT("=");
				output.ZT(value);
				output.ZT(")");
			} else if (StringSlice.F(comparisonOperator, "<=")) {
				if (type.Equals("") || type.Equals("boolean") || type.Equals("enumeration") || type.Equals("integer") || type.Equals("ia5string") || type.Equals("printablestring") || type.Equals("directorystring") || type.Equals("utctime") || type.Equals("generalizedtime")) {
					output.ZT(attribute);
					output.ZT("<=");
					output.ZT(value);
				} else {
					if (enhancedSql) {
						return false;
					}

					throw LdapErrorMessages.CreateOperationError("The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.", new object[] { comparisonOperator, attribute, ldapType });
				}
			} else if (StringSlice.F(comparisonOperator, ">=")) {
				if (type.Equals("") || type.Equals("boolean") || type.Equals("enumeration") || type.Equals("integer") || type.Equals("ia5string") || type.Equals("printablestring") || type.Equals("directorystring") || type.Equals("utctime") || type.Equals("generalizedtime")) {
					output.ZT(attribute);
					output.ZT(">=");
					output.ZT(value);
				} else {
					if (enhancedSql) {
						return false;
					}

					throw LdapErrorMessages.CreateOperationError("The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.", new object[] { comparisonOperator, attribute, ldapType });
				}
			} else if (StringSlice.F(comparisonOperator, "LIKE")) {
				// LIKE is written as an equality because the value already carries * wildcards
				// from EscapeValue. For example, cn LIKE 'Bo%' gives (cn=Bo*).
				if (type.Equals("") || type.Equals("ia5string") || type.Equals("printablestring") || type.Equals("directorystring")) {
					output.ZT(attribute);
					output.ZT("=");
					output.ZT(value);
				} else {
					if (enhancedSql) {
						return false;
					}

					throw LdapErrorMessages.CreateOperationError("The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.", new object[] { comparisonOperator, attribute, ldapType });
				}
			} else {
				if (enhancedSql) {
					return false;
				}

				throw LdapErrorMessages.CreateOperationError("The operator {0} is not supported when SupportEnhancedSQL=false", new object[] { comparisonOperator });
			}

			output.ZT(")");
			return true;
		}

		/// <summary>
		/// Escapes *, ( and ), and doubles the backslash in \,. This happens before the LIKE
		/// conversion, so asterisks typed by the user stay escaped. For LIKE, % and _ then become
		/// *, and ** collapses: 50%% becomes 50*.
		/// </summary>
		private static string EscapeValue(LdapTable.ColumnInfo value, string comparisonOperator) {
			string escaped = StringUtil.aE(value.Name, "*", "\\*");
			escaped = StringUtil.aE(escaped, "(", "\\(");
			escaped = StringUtil.aE(escaped, ")", "\\)");
			escaped = StringUtil.aE(escaped, "\\,", "\\\\,");
			if (comparisonOperator.Equals("LIKE")) {
				escaped = StringUtil.aE(escaped, "%", "*");
				escaped = StringUtil.aE(escaped, "_", "*");
				escaped = StringUtil.aE(escaped, "**", "*");
			}

			return escaped;
		}

		/// <summary>
		/// Linear search that is true when any column name matches name under StringSlice.F.
		/// </summary>
		private bool HasColumn(string name) {
			for (int index = 0; index < columns.j(); index++) {
				string columnName = columns.r(index);
				if (StringSlice.F(columnName, name)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes the text from the last underscore onward when StringUtil.GJ accepts what follows
		/// it. A name without an underscore is returned unchanged.
		/// </summary>
		private static string StripIndexSuffix(string name) {
			if (name.Contains("_")) {
				string suffix = StringSlice.h(name, name.LastIndexOf("_") + 1);
				if (StringUtil.GJ(suffix)) {
					return StringSlice.s(name, 0, name.LastIndexOf("_"));
				}
			}

			return name;
		}

		/// <summary>
		/// Only &gt;= and &lt;= change when the operands swap sides. =, !=, LIKE and skipcriteria
		/// are returned unchanged.
		/// </summary>
		private string InvertOperator(string comparisonOperator) {
			if (comparisonOperator.Equals(">=")) {
				return "<=";
			}

			if (comparisonOperator.Equals("<=")) {
				return ">=";
			}

			return comparisonOperator;
		}

		/// <summary>
		/// When enhanced SQL is off, &gt; and &lt; fall through to skipcriteria, which
		/// AppendCriteria turns into an error.
		/// </summary>
		private string GetOperator(ComparisonExpression comparison, bool reversed, bool enhancedSql) {
			string result = "";
			if (comparison.W() == ComparisonOp.Equal) {
				result = "=";
			} else if (comparison.W() == ComparisonOp.NotEqual) {
				result = "!=";
			} else if (comparison.W() == ComparisonOp.GreaterOrEqual || (enhancedSql && comparison.W() == ComparisonOp.Greater)) {
				result = ">=";
			} else if (comparison.W() == ComparisonOp.LessOrEqual || (enhancedSql && comparison.W() == ComparisonOp.Less)) {
				result = "<=";
			} else if (comparison.W() == ComparisonOp.Like) {
				result = "LIKE";
			} else {
				result = "skipcriteria";
			}

			if (reversed) {
				result = InvertOperator(result);
			}

			return result;
		}

		/// <summary>
		/// A node that is neither a column reference nor a literal yields a default ColumnInfo of
		/// kind Unknown.
		/// </summary>
		private LdapTable.ColumnInfo ToColumnInfo(SchemaNode node) {
			LdapTable.ColumnInfo info = new LdapTable.ColumnInfo();
			if (node is NamedExpression) {
				info = this.FromColumnReference((NamedExpression)node);
			} else if (node is RowMatch) {
				info = FromLiteral((RowMatch)node);
			}

			return info;
		}

		private LdapTable.ColumnInfo FromColumnReference(NamedExpression reference) {
			LdapTable.ColumnInfo info = new LdapTable.ColumnInfo();
			info.Kind = LdapTable.ColumnKind.Column;
			ColumnDescriptor column = FindColumn(reference.t());
			info.Column = column;
			// An unresolved column gets an empty Name, which AppendCriteria treats as a blank
			// filter.
			info.Name = column != null ? column.GetNativeTypeName() : "";
			return info;
		}

		/// <summary>
		/// Literal kinds other than string, boolean, number and null keep the Unknown kind. A null
		/// literal gets kind Null and a null Name.
		/// </summary>
		private LdapTable.ColumnInfo FromLiteral(RowMatch node) {
			LdapTable.ColumnInfo info = new LdapTable.ColumnInfo();
			LiteralValue literal = node.RR();
			if (literal.r() == LiteralKind.String) {
				info.Kind = LdapTable.ColumnKind.String;
			} else if (literal.r() == LiteralKind.Boolean) {
				info.Kind = LdapTable.ColumnKind.Boolean;
			} else if (literal.r() == LiteralKind.Number) {
				info.Kind = LdapTable.ColumnKind.Number;
			}

			info.Name = literal.W(null);
			if (literal.r() == LiteralKind.Null) {
				info.Kind = LdapTable.ColumnKind.Null;
				info.Name = null;
			}

			return info;
		}

		/// <summary>
		/// Returns null when columns is null or columns.N() is true. Any lookup exception is
		/// rethrown as an unrecognized-column error, with columns.s(0) filling the table
		/// placeholder in the message.
		/// </summary>
		private ColumnDescriptor FindColumn(string name) {
			ColumnDescriptor column = null;
			try {
				if (columns != null && !columns.N()) {
					column = columns.B(name);
				}
			} catch (Exception) {
				throw LdapErrorMessages.CreateOperationError("Unrecognized column [{0}] in query for table [{1}].", new object[] { name, columns.s(0) });
			}

			return column;
		}

		/// <summary>
		/// Kind stays Unknown unless a literal or column conversion sets it.
		/// </summary>
		public sealed class ColumnInfo {
			public string Name = "";

			public LdapTable.ColumnKind Kind = LdapTable.ColumnKind.Unknown;

			public ColumnDescriptor Column = null;
		}
	}

	/// <summary>
	/// Equality and hash depend only on the name, compared case-sensitively. The enabled flag is
	/// ignored, so keys with the same name are equal whatever their flag.
	/// </summary>
	internal class NameKey {
		private bool enabled = false;

		private string name = "";

		public NameKey(string name) {
			this.name = name;
		}

		public bool GetEnabled() {
			return enabled;
		}

		public void SetEnabled(bool value) {
			enabled = value;
		}

		public string GetName() {
			return name;
		}

		public override int GetHashCode() {
			return name == null ? 0 : name.GetHashCode();
		}

		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}

			if (obj == (object)this) {
				return true;
			}

			if (!(obj is NameKey)) {
				return false;
			}

			NameKey other = (NameKey)obj;
			return other.GetName().Equals(GetName());
		}
	}

	internal class DnHelper {
		public static string StripServerPrefix(string dn, string server) {
			string result = dn;
			string prefix = "LDAP://";
			if (dn.StartsWith(prefix)) {
				result = StringSlice.s(dn, prefix.Length, dn.Length);
				if (!result.StartsWith(server)) {
					throw LdapErrorMessages.CreateConnectionError("The server specified in the DN does not match the server specified in the connection string.", new object[0]);
				}

				result = StringSlice.s(dn, prefix.Length + server.Length + 1, dn.Length);
			}

			return result;
		}

		/// <summary>
		/// Returns StringUtil.nJ of the text after the last underscore when StringUtil.GJ accepts
		/// it, and -1 otherwise or when there is no underscore.
		/// </summary>
		public static int ParseIndexSuffix(string name) {
			if (name.IndexOf("_") >= 0) {
				string suffix = StringSlice.h(name, name.LastIndexOf("_") + 1);
				if (StringUtil.GJ(suffix)) {
					return StringUtil.nJ(suffix, -1);
				}
			}

			return -1;
		}

		/// <summary>
		/// Same rule as LdapTable.StripIndexSuffix.
		/// </summary>
		public static string StripIndexSuffix(string name) {
			if (name.IndexOf("_") >= 0) {
				string suffix = StringSlice.h(name, name.LastIndexOf("_") + 1);
				if (StringUtil.GJ(suffix)) {
					return StringSlice.s(name, 0, name.LastIndexOf("_"));
				}
			}

			return name;
		}
	}

	internal class DnsDecode : ScalarFunctionBase {
		/// <summary>
		/// ParseRecords replaces this list and ToJson reads it, so within one invocation they must
		/// run in that order.
		/// </summary>
		internal ValueList<DnsDecode.DnsRecord> records;

		public DnsDecode() : base("DNS_DECODE", 16, 1, 1) {
		}

		/// <summary>
		/// Returns an empty string when IsValidArgument(args[0]) is true. Otherwise a string
		/// argument is parsed and returned as JSON, and any other argument type raises a coded
		/// error.
		/// </summary>
		public override object Invoke(EvaluationContext context, object[] args) {
			ValidateArgumentCount(args);
			if (this.IsValidArgument(args[0])) {
				return "";
			}

			string result = "";
			if (args[0] is string) {
				ParseRecords(args[0].ToString());
				result = this.ToJson();
			} else {
				throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetCode(327684).SetMessage("BASE64_DECODE requires a byte array or String as input.").BuildWithSource());
			}

			return result;
		}

		/// <summary>
		/// Each ;-separated part is turned into bytes by StringUtil.uZ and read in a fixed order.
		/// The first value is the data length, followed by Type, Flags, Serial, TtlSeconds and
		/// TimeStamp. Four bytes are passed over with Za(4), and then dataLength bytes of record
		/// data are read.
		/// </summary>
		private void ParseRecords(string value) {
			this.records = new ValueList<DnsDecode.DnsRecord>();
			string[] parts = StringSlice.t(value, ";");
			for (int index = 0; index < parts.Length; index++) {
				sec reader = new sec(StringUtil.uZ(parts[index]));
				DnsDecode.DnsRecord record = new DnsDecode.DnsRecord();
				int dataLength = reader.cm();
				record.Type = reader.cm();
				record.Flags = reader.cc();
				record.Serial = reader.cc();
				record.TtlSeconds = reader.cc();
				record.TimeStamp = reader.cc();
				reader.Za(4);
				byte[] data = reader.ZS(dataLength);
				record.Record = StringUtil.EQ(StringUtil.Fk(data, false), "US-ASCII");
				this.records.Add(record);
			}
		}

		/// <summary>
		/// Builds a JSON array under /json with one object per record, in list order, addressed by
		/// paths such as /json[0]/Type. The numeric fields and Record are written with different
		/// node kinds.
		/// </summary>
		private string ToJson() {
			cU json = new cU();
			json.N("/json", "[]", RB<JsonNode>.ams);
			int index = 0;
			Enumerator2<DnsDecode.DnsRecord> enumerator = this.records.M();
			try {
				while (enumerator.MoveNext()) {
					DnsDecode.DnsRecord record = enumerator.Current;
					json.N("/json[" + index + "]/Type", StringUtil.Gs(record.Type), RB<JsonNode>.O);
					json.N("/json[" + index + "]/Flags", StringUtil.Gs(record.Flags), RB<JsonNode>.O);
					json.N("/json[" + index + "]/Serial", StringUtil.Gs(record.Serial), RB<JsonNode>.O);
					json.N("/json[" + index + "]/TtlSeconds", StringUtil.Gs(record.TtlSeconds), RB<JsonNode>.O);
					json.N("/json[" + index + "]/TimeStamp", StringUtil.Gs(record.TimeStamp), RB<JsonNode>.O);
					json.N("/json[" + index + "]/Record", StringUtil.uf(record.Record), RB<JsonNode>.amu);
					index++;
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			return json.ToString();
		}

		public override bool IsDeterministic() {
			return false;
		}

		internal sealed class DnsRecord {
			public int Type;

			public int Flags;

			public int Serial;

			public int TtlSeconds;

			public int TimeStamp;

			public string Record;
		}
	}

	internal class ActiveDirectoryProvider : Qjf {
		/// <summary>
		/// Copies a new PropertyBag into the factory's static Options. When the Schema setting is
		/// Static, it clears that setting and sets profile to ActiveDirectory, ignoring any
		/// failure. It then registers DNS_DECODE.
		/// </summary>
		public override void yZ() {
			PropertyBag options = new PropertyBag();
			options.CopyTo(LdapConnectionFactory.Options);
			if (StringUtil.nk("Static", this.ne().ym("Schema"))) {
				try {
					this.ne().dO("Schema", "");
					this.ne().dO("profile", "ActiveDirectory");
				} catch (Exception) {
				}
			}

			FunctionRegistry.N(new DnsDecode());
		}

		protected internal override string lV() {
			// The lowercased schema setting, with "" as the fallback.
			return StringUtil.na(this.ne().ym("schema"), "").ToLower();
		}
	}

	internal class LdapConnectionFactory {
		public static LookupTable<string, Type> ProcedureTypes;

		public static LookupTable<string, Type> FallbackTypes;

		public static PropertyBag Options;

		/// <summary>
		/// First clears a Static Schema setting, ignoring errors. When kind is reference-equal to
		/// TypeKind.Unset, the chain is ExecutionModel over QDg over SchemaConnection; otherwise
		/// QDg sits directly over SchemaConnection.
		/// </summary>
		public static IDataSource CreateConnection(ConfigReader config, TypeKind kind) {
			IDataSource schema, source, connection;
			if (StringUtil.nk("Static", config.ym("Schema"))) {
				try {
					config.dO("Schema", "");
				} catch (Exception) {
				}
			}

			if (ReferenceEquals(kind, TypeKind.Unset)) {
				schema = new SchemaConnection(config, null);
				source = new QDg(config, schema);
				connection = new ExecutionModel(config, source);
			} else {
				schema = new SchemaConnection(config, null);
				connection = new QDg(config, schema);
			}

			return connection;
		}

		/// <summary>
		/// Sets the default provider options: enhanced SQL on, metadata caching on, identity from
		/// User and Server, two date formats, three system tables and the provider type. It also
		/// maps procedure names to their command types. FallbackTypes starts as null.
		/// </summary>
		static LdapConnectionFactory() {
			ProcedureTypes = new LookupTable<string, Type>();
			FallbackTypes = null;
			Options = new PropertyBag();
			Options.WithProperty(ConnectionFlag.ColumnSetMode, ColumnSet.cgt);
			Options.WithProperty(ConnectionFlag.SupportsEnhancedSql, true);
			Options.WithProperty(ConnectionFlag.IdentityProperties, new string[] { "User", "Server" });
			Options.WithProperty(ConnectionFlag.SupportsMetadataCaching, true);
			Options.WithProperty(ConnectionFlag.DateFormats, new string[] { "FILETICKS", "yyyyMMddHHmmss.fZ" });
			Options.WithProperty(ConnectionFlag.SystemTables, new string[] { "Columns", "Tables", "Views" });
			Options.WithProperty(ConnectionFlag.ProviderType, typeof(ActiveDirectoryProvider));
			ProcedureTypes.j("MELMETRO.LDAPADOOPS.STOREDPROCEDURES", typeof(LdapOperationBase2));
			ProcedureTypes.j("MELMETRO.LDAPADOOPS.GETATTRIBUTES", typeof(GetAttributesOperation));
			ProcedureTypes.j("MELMETRO.LDAPADOOPS.LDAP", typeof(LdapCommand));
			ProcedureTypes.j("MELMETRO.LDAPOPS.DYNAMICCOLUMNMETADATA", typeof(DynamicColumnMetadataCommand));
			ProcedureTypes.j("MELMETRO.LDAPOPS.DYNAMICTABLEMETADATA", typeof(DynamicMetadataQuery));
		}
	}

	internal class StopFlag {
		public void RequestStop() {
			stopRequested = true;
		}

		/// <summary>
		/// Declared volatile so that a write from RequestStop is seen by other threads without a
		/// lock.
		/// </summary>
		private volatile bool stopRequested = false;
	}

	internal class ValueParser {
		/// <summary>
		/// Null gives 0. Otherwise the value is trimmed, and any int.Parse failure, including
		/// overflow, becomes a CodedException quoting the raw value.
		/// </summary>
		public static int ParseInt(string value) {
			if (value == null) {
				return 0;
			}

			try {
				return int.Parse(value.Trim());
			} catch (Exception) {
				throw new CodedException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
			}
		}

		/// <summary>
		/// After trimming, accepts 1, yes and true or 0, no and false, case-insensitively. Null
		/// gives false, and anything else, including an empty string, throws.
		/// </summary>
		public static bool ParseBool(string value) {
			if (value == null) {
				return false;
			}

			value = value.Trim();
			if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
				return true;
			}

			if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
				return false;
			}

			throw new CodedException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
		}
	}

	internal sealed class Crc32 {
		/// <summary>
		/// One entry per byte value, built once in the static constructor.
		/// </summary>
		public static readonly uint[] CrcTable;

		/// <summary>
		/// Each entry runs its byte value through eight shift steps, XORing the fixed constant in
		/// whenever the low bit is set.
		/// </summary>
		static Crc32() {
			CrcTable = new uint[256];
			for (uint index = 0u; index < 256u; index++) {
				uint value = index;
				for (int bit = 0; bit < 8; bit++) {
					if ((value & 1u) != 0u) {
						value = value >> 1 ^ 3988292384u;
					} else {
						value >>= 1;
					}
				}

				CrcTable[index] = value;
			}
		}

		/// <summary>
		/// Restores the all-ones starting register. Update accumulates into the register, so a new
		/// checksum on the same instance needs Reset first.
		/// </summary>
		public void Reset() {
			crc = uint.MaxValue;
		}

		/// <summary>
		/// Folds count bytes starting at offset into the register with one table lookup per byte,
		/// indexed by the low byte of crc XOR the input byte. offset + count must lie within
		/// buffer.
		/// </summary>
		public void Update(byte[] buffer, uint offset, uint count) {
			for (uint index = 0u; index < count; index++) {
				crc = CrcTable[(byte)crc ^ buffer[offset + index]] ^ crc >> 8;
			}
		}

		/// <summary>
		/// Same as Update, but with int parameters. The loop compares a uint with an int in long
		/// arithmetic, so a negative count processes nothing.
		/// </summary>
		public void UpdateAt(byte[] buffer, int offset, int count) {
			for (uint index = 0u; index < count; index++) {
				crc = CrcTable[(byte)crc ^ buffer[offset + index]] ^ crc >> 8;
			}
		}

		/// <summary>
		/// Reading the checksum XORs the register with all ones and leaves the state unchanged, so
		/// more bytes can still be added.
		/// </summary>
		public uint GetCrc() {
			return crc ^ uint.MaxValue;
		}

		/// <summary>
		/// Starts at the same all-ones value as Reset, so a fresh instance needs no Reset.
		/// </summary>
		private uint crc = 4294967295u;
	}
}
