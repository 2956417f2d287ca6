/*
 * Turns a query's filter trees into SOQL condition text: the WHERE clause through BuildWhereClause
 * and the HAVING clause through BuildRootCriteria. Both walk the tree with AppendCriteriaTree,
 * which recurses through AND/OR/NOT nodes and sends each leaf to AppendComparison, or to
 * AppendHavingCriterion when building HAVING. A leaf SOQL cannot express is passed to
 * ColumnResolver.RequireOrAdd with the shared unsupportedCriteria list and the collectUnsupported
 * flag, and the leaf is left out of the text. Fields such as subqueryCount, the one-time subquery
 * scan flags, hasUnfilterableColumn and filterScope live on the instance, so their values carry
 * over from one walk to the next on the same builder.
 */
namespace SalesforceConnector
{
	/// <summary>
	/// One instance serves one query. Its state fields are never reset, so a second walk sees the
	/// counters and flags left by the first.
	/// </summary>
	internal class SoqlWhereBuilder
	{
		/// <summary>
		/// The name of the main object. The constructor fixes it, and it is used for metadata
		/// lookups, the view (reserved name) rules and the same-object check on subqueries.
		/// </summary>
		private readonly string objectName;

		/// <summary>
		/// Set only by AppendComparison, when an "=" criterion names FilterScope and the object has
		/// no such column. It is read back through GetFilterScope and is never written into the
		/// SOQL text.
		/// </summary>
		private string filterScope;

		private readonly bool collectUnsupported;

		private readonly bool useFriendlyNames;

		/// <summary>
		/// Set when a column that cannot be filtered is collected instead of thrown. From then on,
		/// every OR node reached returns with no output, because keeping only one side of an OR
		/// would make the filter stricter than asked.
		/// </summary>
		private bool hasUnfilterableColumn;

		private readonly ConfigProvider settings;

		private readonly DescribeProvider query;

		private readonly SelectClauseWriter selectWriter;

		private readonly FieldResolver fieldResolver;

		private readonly RelationshipGraph relationships;

		private readonly ItemList<object> unsupportedCriteria;

		/// <summary>
		/// Counts IN-subquery leaves that passed every check. When it reaches 2, any further
		/// subquery leaf is rejected.
		/// </summary>
		private int subqueryCount;

		/// <summary>
		/// Makes the subquery/OR scan run once, on the first boolean node reached. For a tree with
		/// a boolean root, that node is the root.
		/// </summary>
		private bool subqueryScanDone;

		private bool hasOrOperator;

		/// <summary>
		/// True only when the tree has an IN subquery and no OR. In that case the boolean nodes are
		/// written without wrapping parentheses.
		/// </summary>
		private bool omitParentheses;

		private bool hasInSubquery;

		/// <summary>
		/// Prefers the root table name from the relationship graph when the graph is present and
		/// that name is non-empty. Otherwise it uses the query's own object name.
		/// </summary>
		public SoqlWhereBuilder(ConfigProvider settings, DescribeProvider query, ItemList<object> unsupportedCriteria, RelationshipGraph relationships, FieldResolver fieldResolver, SelectClauseWriter selectWriter, bool collectUnsupported, bool useFriendlyNames)
		{
			this.query = query;
			this.relationships = relationships;
			this.settings = settings;
			this.collectUnsupported = collectUnsupported;
			this.useFriendlyNames = useFriendlyNames;
			this.selectWriter = selectWriter;
			this.fieldResolver = fieldResolver;
			this.unsupportedCriteria = unsupportedCriteria;
			objectName = ((relationships != null && !SafeStringUtil.IsNullOrEmpty(relationships.GetRootTableName())) ? relationships.GetRootTableName() : ((IQueryObject)query).GetObjectName());
		}

		/// <summary>
		/// Writes "FUNC(expr) op value" into text for one HAVING leaf. The left side must be a
		/// function call with exactly one argument, and that argument must be a plain entity
		/// column. Any other shape is reported and the method returns.
		/// </summary>
		private void AppendHavingCriterion(IReportFilterItem criterion, QueryTextBuilder text)
		{
			IReportFilterNode left = criterion.GetLeft();
			if (left is ColumnRef)
			{
				string functionName = ((ColumnRef)left).GetName();
				text.Append(functionName);
				text.Append("(");
				if (((ColumnRef)left).GetArguments().Size() == 1)
				{
					IReportFilterNode argument = ((ColumnRef)left).GetArguments().GetAt(0);
					// Aggregates over COUNT(*) or over a literal value are rejected by the else
					// branch below. Only column arguments reach the resolver.
					if (!(argument is CountStarField) && !(argument is IReportValue))
					{
						if (!(argument is EntityFieldDescriptor))
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "sql:having", "The aggregate function  in the HAVING clause must take a column as the parameter.", collectUnsupported);
							return;
						}
						else
						{
							FieldDescriptor column = (FieldDescriptor)((ColumnRef)left).GetArguments().GetAt(0);
							// The column is turned into SOQL through the shared field resolver, so
							// relationship paths are qualified the same way as in the rest of the
							// query.
							string expression = fieldResolver.ResolveColumn(column).Expression;
							text.Append(expression);
							text.Append(")");
						}
					}
					else
					{
						ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "sql:having", "The HAVING clause cannot aggregate functions with values/wildcards.", collectUnsupported);
						return;
					}
				}
				else
				{
					ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "sql:having", "The HAVING clause can only have aggregate funtions with one parameter in criteria.", collectUnsupported);
					return;
				}
			}
			else
			{
				ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "sql:having", "The HAVING clause can only have aggregate functions in the criteria.", collectUnsupported);
				return;
			}
			// SQL null tests become SOQL equality with null. For example, "SUM(x) IS NULL" is
			// written as "SUM(x) = null ".
			string op = criterion.GetOperatorText();
			if (op.Equals("IS"))
			{
				text.Append(" = null ");
				return;
			}
			if (op.Equals("IS NOT"))
			{
				text.Append(" != null ");
				return;
			}
			text.Append(" ");
			text.Append(criterion.GetOperatorText());
			text.Append(" ");
			try
			{
				// The right value is rendered with the configured culture's format. A failure here
				// is reported through RequireOrAdd instead of escaping.
				text.Append(criterion.GetRight().GetValue().ToText("", settings.GetCultureHelper().GetFormat()));
			}
			catch (System.Exception ex)
			{
				ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "sql:having", ExceptionFormatter.GetMessage(ex), collectUnsupported);
			}
		}

		/// <summary>
		/// Builds the whole WHERE text in three steps, in this order: the user criteria, then
		/// "Alias.Id != NULL" guards for an inner-join root, then RecordTypeId conditions when
		/// ExposeConceptualEntities is on. Each later part adds " AND" only when text is already
		/// non-empty.
		/// </summary>
		public string BuildWhereClause()
		{
			QueryTextBuilder text = new QueryTextBuilder();
			IQueryTable criteria = query.GetWhereCriteria();
			// An IN whose subquery contains its own subquery is reported, but building goes on, so
			// the rest of the criteria are still processed.
			if (criteria is InSubqueryCriterion && ((InSubqueryCriterion)criteria).GetSubquery().GetWhereInfo().HasSubquery())
			{
				ColumnResolver.RequireOrAdd(unsupportedCriteria, criteria, "sql:in", "The where clause cannot support the 'IN' which has the NestedQuery", collectUnsupported);
			}
			if (criteria != null)
			{
				// With joins present, the active relationship states give a lowercase set of
				// related object names. Each query source named in that set only has its criteria
				// checked. The other sources are rendered, each limited to its own fields.
				if (relationships != null && relationships.GetJoinCount() > 0)
				{
					ItemList<string> relatedObjects = new ItemList<string>();
					using (ItemCursor<QueryState> states = relationships.GetRelationships().GetCursor())
					{
						while (states.MoveNext())
						{
							QueryState item = states.Current;
							if (item.IsActivePhase())
							{
								if (!relatedObjects.Contains(item.primaryObject.ToLower()))
								{
									relatedObjects.Add(item.primaryObject.ToLower());
								}
								// The secondary object is added only when its name differs from
								// the state's objectName.
								if (!SafeStringUtil.EqualsIgnoreCase(item.secondaryObject, item.objectName) && !relatedObjects.Contains(item.secondaryObject.ToLower()))
								{
									relatedObjects.Add(item.secondaryObject.ToLower());
								}
							}
						}
					}
					using (ItemEnumerator<EntityDefinition> sources = ColumnResolver.CollectSources(query).Enumerate())
					{
						while (sources.MoveNext())
						{
							EntityDefinition source = sources.Current;
							if (relatedObjects.Contains(source.GetName().ToLower()))
							{
								// The list size before and after the check shows whether this
								// source added an entry. For example, a count of 2 before and 3
								// after makes the whole WHERE clause come back empty.
								int count = unsupportedCriteria.GetCount();
								ReportUnsupportedRelationshipCriteria(criteria, source.GetName());
								if (count < unsupportedCriteria.GetCount())
								{
									return "";
								}
							}
							else
							{
								// Passing the source name makes AppendCriteriaTree skip every leaf
								// whose field does not belong to this source.
								AppendCriteriaTree(criteria, text, source.GetName(), false, false);
							}
						}
					}
				}
				else
				{
					AppendCriteria(criteria, text, false);
				}
			}
			if (relationships != null && relationships.GetRelationships().GetCount() > 0)
			{
				// An inner-join root is expressed by requiring each related record's Id to be
				// non-null.
				if (relationships.GetRootKind() == QueryOperation.InnerJoin)
				{
					AppendIdNotNull(relationships.GetRelationships(), text);
				}
				// For each source whose description carries a RecordTypeId, the matching
				// relationship state decides the form. A match on the state's objectName, or on
				// the secondary target, gives a bare "RecordTypeId = '…'". A match on the primary
				// or secondary object gives a condition qualified by the state's name. Only the
				// first matching state is used.
				if (SafeStringUtil.ToBoolean(settings.GetSetting("ExposeConceptualEntities"), false))
				{
					using (ItemEnumerator<EntityDefinition> sources = ColumnResolver.CollectSources(query).Enumerate())
					{
						while (sources.MoveNext())
						{
							EntityDefinition source = sources.Current;
							IFieldDescription description = MetadataHelper.DescribeObject(settings, source.GetName(), true);
							string describedName = description.GetName();
							string recordTypeId = description.GetProperty(RecordTypeViewReader.RecordTypeIdColumn);
							if (SafeStringUtil.IsNullOrEmpty(recordTypeId))
							{
								continue;
							}
							using (ItemCursor<QueryState> states = relationships.GetRelationships().GetCursor())
							{
								while (states.MoveNext())
								{
									QueryState current = states.Current;
									if (!current.MatchesSecondaryTarget())
									{
										// A plain state (operation None) that is active and
										// matches no target ends the search for this source
										// without adding a condition.
										if (current.GetOperation() == QueryOperation.None && !current.MatchesAnyTarget() && current.IsActivePhase())
										{
											break;
										}
										if (SafeStringUtil.EqualsIgnoreCase(describedName, current.objectName))
										{
											if (text.GetLength() > 0)
											{
												text.Append(" AND");
											}
											text.Append(" RecordTypeId = '").Append(description.GetProperty(RecordTypeViewReader.RecordTypeIdColumn)).Append("'");
											break;
										}
										if (SafeStringUtil.EqualsIgnoreCase(describedName, current.primaryObject) || SafeStringUtil.EqualsIgnoreCase(describedName, current.secondaryObject))
										{
											if (text.GetLength() > 0)
											{
												text.Append(" AND");
											}
											text.Append(" ").Append(SafeStringUtil.Coalesce(current.description, current.alias)).Append(".RecordTypeId = '")
												.Append(description.GetProperty(RecordTypeViewReader.RecordTypeIdColumn))
												.Append("'");
											break;
										}
									}
									else if (ColumnResolver.MatchesSecondary(current, source, relationships.GetAliases()))
									{
										if (text.GetLength() > 0)
										{
											text.Append(" AND");
										}
										text.Append(" RecordTypeId = '").Append(description.GetProperty(RecordTypeViewReader.RecordTypeIdColumn)).Append("'");
										break;
									}
								}
							}
						}
					}
				}
			}
			else if (SafeStringUtil.ToBoolean(settings.GetSetting("ExposeConceptualEntities"), false))
			{
				using (ItemEnumerator<EntityDefinition> sources = ColumnResolver.CollectSources(query).Enumerate())
				{
					while (sources.MoveNext())
					{
						EntityDefinition source = sources.Current;
						IFieldDescription description = MetadataHelper.DescribeObject(settings, source.GetName(), true);
						if (!SafeStringUtil.IsNullOrEmpty(description.GetProperty(RecordTypeViewReader.RecordTypeIdColumn)))
						{
							if (text.GetLength() > 0)
							{
								text.Append(" AND");
							}
							text.Append(" RecordTypeId = '").Append(description.GetProperty(RecordTypeViewReader.RecordTypeIdColumn)).Append("'");
						}
					}
				}
			}
			return text.ToString();
		}

		/// <summary>
		/// Walks the criteria tree and reports every leaf that refers to a field of sourceName.
		/// Both sides of AND/OR nodes are visited, and NOT nodes pass their operand through. The
		/// caller compares the list size to see whether anything was added.
		/// </summary>
		private void ReportUnsupportedRelationshipCriteria(IQueryTable criteria, string sourceName)
		{
			if (criteria is IReportBooleanFilter)
			{
				ReportUnsupportedRelationshipCriteria(((IReportBooleanFilter)criteria).GetFirst(), sourceName);
				ReportUnsupportedRelationshipCriteria(((IReportBooleanFilter)criteria).GetSecond(), sourceName);
			}
			else if (criteria is NotCriterion)
			{
				ReportUnsupportedRelationshipCriteria(((NotCriterion)criteria).GetOperand(), sourceName);
			}
			else if (criteria is IReportFilterItem && ColumnResolver.HasNamedField(sourceName, (IReportFilterItem)criteria))
			{
				ColumnResolver.RequireOrAdd(unsupportedCriteria, criteria, "", "SUBSOQL Criteria that could not be honoured in p2C relationship queries is found!", collectUnsupported);
			}
		}

		/// <summary>
		/// Appends " Name.Id != NULL" for every relationship state, in list order, using the name
		/// SafeStringUtil.Coalesce picks from description and alias. For example, text "(A = 'x')"
		/// and states a, b give "(A = 'x') AND a.Id != NULL AND b.Id != NULL".
		/// </summary>
		public static void AppendIdNotNull(ItemList<QueryState> states, QueryTextBuilder text)
		{
			using (ItemCursor<QueryState> cursor = states.GetCursor())
			{
				while (cursor.MoveNext())
				{
					QueryState current = cursor.Current;
					if (text.GetLength() > 0)
					{
						text.Append(" AND");
					}
					text.Append(" ").Append(SafeStringUtil.Coalesce(current.description, current.alias)).Append(".Id != NULL");
				}
			}
		}

		/// <summary>
		/// An empty source name turns off per-source filtering, and having is false, so every leaf
		/// goes through AppendComparison.
		/// </summary>
		public void AppendCriteria(IQueryTable criteria, QueryTextBuilder text, bool negate)
		{
			AppendCriteriaTree(criteria, text, "", negate, false);
		}

		/// <summary>
		/// Renders one node into text. For a boolean node, each side is rendered into its own
		/// builder first, so an empty side can drop the joiner. Both children get negate = false,
		/// so a NOT takes effect only when it directly wraps a leaf.
		/// </summary>
		public void AppendCriteriaTree(IQueryTable criteria, QueryTextBuilder text, string sourceName, bool negate, bool having)
		{
			if (criteria == null)
			{
				return;
			}
			if (criteria is IReportBooleanFilter)
			{
				IReportBooleanFilter filter = (IReportBooleanFilter)criteria;
				QueryTextBuilder combined = new QueryTextBuilder();
				QueryTextBuilder leftText = new QueryTextBuilder();
				QueryTextBuilder rightText = new QueryTextBuilder();
				if (!subqueryScanDone)
				{
					// This scan runs here, on the first boolean node, because hasOrOperator and
					// omitParentheses must be known before any subquery leaf is checked below.
					hasInSubquery = ContainsInSubquery(criteria);
					if (hasInSubquery)
					{
						hasOrOperator = ContainsOrOperator(criteria);
						omitParentheses = !hasOrOperator;
					}
					subqueryScanDone = true;
				}
				AppendCriteriaTree(filter.GetFirst(), leftText, sourceName, false, having);
				AppendCriteriaTree(filter.GetSecond(), rightText, sourceName, false, having);
				string joiner = "";
				if (filter.GetLogicalOperator() == BooleanOperator.And)
				{
					joiner = "AND";
				}
				else if (filter.GetLogicalOperator() == BooleanOperator.Or)
				{
					// Checked after both sides are rendered, so an unfilterable column inside this
					// OR's own subtree also suppresses it.
					if (hasUnfilterableColumn)
					{
						return;
					}
					joiner = "OR";
					// Views accept only AND, so an OR over a reserved object name is reported.
					if (ColumnResolver.IsReservedName(objectName))
					{
						ColumnResolver.RequireOrAdd(unsupportedCriteria, filter, "300", "Only AND logic operator is supported in views", collectUnsupported);
						return;
					}
				}
				// Either side being empty leaves no joiner. For example, left "(A = 'x')" with an
				// empty right gives "((A = 'x'))", or "(A = 'x')" when parentheses are omitted.
				joiner = ((leftText.GetLength() == 0 || rightText.GetLength() == 0) ? "" : (" " + joiner + " "));
				if (leftText.GetLength() != 0 || rightText.GetLength() != 0)
				{
					if (!omitParentheses)
					{
						combined.Append("(");
					}
					combined.Append(leftText).Append(joiner).Append(rightText);
					if (!omitParentheses)
					{
						combined.Append(")");
					}
				}
				// An AND keeps whatever side survived. An OR with a missing side is dropped
				// entirely, because one side alone would filter out rows the other side allowed.
				if (filter.GetLogicalOperator() != BooleanOperator.Or || !SafeStringUtil.IsNullOrEmpty(joiner))
				{
					text.Append(combined);
				}
			}
			else if (criteria is NotCriterion)
			{
				AppendCriteriaTree(((NotCriterion)criteria).GetOperand(), text, sourceName, true, having);
			}
			else
			{
				IReportFilterItem item = (IReportFilterItem)criteria;
				// With a source name set, leaves that do not use a field of that source produce no
				// text.
				if (!SafeStringUtil.IsNullOrEmpty(sourceName) && !ColumnResolver.HasNamedField(sourceName, item))
				{
					return;
				}
				// A criterion carrying the fixed id literal checked by HasPlaceholderId is added
				// to the list directly, without going through RequireOrAdd.
				if (HasPlaceholderId(item))
				{
					unsupportedCriteria.Add(item);
					return;
				}
				// An IN subquery must pass every check below, in order. The first failure reports
				// the criterion and returns, and the leaf produces no text.
				if (criteria is InSubqueryCriterion)
				{
					InSubqueryCriterion inCriterion = (InSubqueryCriterion)criteria;
					if (inCriterion.GetRight() is SubqueryValue && inCriterion.GetSubquery() != null)
					{
						SubqueryValue subqueryValue = (SubqueryValue)inCriterion.GetRight();
						IOffsetExpression subquery = inCriterion.GetSubquery();
						if (hasOrOperator)
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "Only AND logic operator is supported with subqueries. ", collectUnsupported);
							return;
						}
						// Counting happens only after all checks pass, so two accepted subqueries
						// are the limit and the third is refused here.
						if (subqueryCount == 2)
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "No more than two IN or NOT IN statements per WHERE clause with subqueries.", collectUnsupported);
							return;
						}
						if (!(inCriterion.GetLeft() is EntityFieldDescriptor))
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "The left operand is not a reference or primary key column.", collectUnsupported);
							return;
						}
						if (subquery.HasRelationships())
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "Cannot use relationships in criteria subquery.", collectUnsupported);
							return;
						}
						if (subquery.GetWhereInfo().HasSubquery())
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "Nested semi-joins or anti-joins are not supported in SOQL.", collectUnsupported);
							return;
						}
						if ((subquery.GetGroupBy() != null && subquery.GetGroupBy().Size() > 0) || (subquery.GetOrderBy() != null && subquery.GetOrderBy().Size() > 0) || subquery.GetLimit() != null)
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "GROUP BY, ORDER BY, and LIMIT aren’t supported in subqueries.", collectUnsupported);
							return;
						}
						if (SafeStringUtil.EqualsIgnoreCase(((IQueryObject)subquery).GetObjectName(), objectName))
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "You can’t query on the same object in a subquery as in the main query.", collectUnsupported);
							return;
						}
						if (subquery.GetSelectColumns().Size() != 1)
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "More than one reference in IN condition.", collectUnsupported);
							return;
						}
						if (!(subquery.GetSelectColumns().GetAt(0) is EntityFieldDescriptor))
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "The selected column in a subquery must be a reference field.", collectUnsupported);
							return;
						}
						EntityFieldDescriptor leftColumn = (EntityFieldDescriptor)inCriterion.GetLeft();
						// An empty table name counts as the main table. Any other table must equal
						// objectName, ignoring case.
						if (!SafeStringUtil.IsNullOrEmpty(leftColumn.GetTableName()) && !SafeStringUtil.EqualsIgnoreCase(leftColumn.GetTableName(), objectName))
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "The left operand can't use relationships and it should be a column of the main table.", collectUnsupported);
							return;
						}
						string subqueryObject = SalesforceCommand.ResolveConceptualName(useFriendlyNames, settings, ((IQueryObject)subquery).GetObjectName());
						// Only the listed objects, or names ending in "Tag", are accepted as
						// subquery sources. The names are compared after conceptual-name
						// resolution.
						if (!SafeStringUtil.EqualsIgnoreCase(subqueryObject, "ActivityHistory") && !SafeStringUtil.EqualsIgnoreCase(subqueryObject, "EventAttendee") && !SafeStringUtil.EqualsIgnoreCase(subqueryObject, "OpenActivity") && !SafeStringUtil.EqualsIgnoreCase(subqueryObject, "Attachments") && !SafeStringUtil.EqualsIgnoreCase(subqueryObject, "Event") && !SafeStringUtil.EqualsIgnoreCase(subqueryObject, "Note") && !SafeStringUtil.EqualsIgnoreCase(subqueryObject, "Task") && !SafeStringUtil.EndsWith(subqueryObject, "Tag", false))
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "This object " + subqueryObject + " is not currently supported in subqueries", collectUnsupported);
							return;
						}
						ColumnDescriptor rightColumn = MetadataHelper.GetColumns(settings, ((IQueryObject)subquery).GetObjectName()).GetColumn(subquery.GetSelectColumns().GetAt(0).GetName());
						ColumnDescriptor mainColumn = MetadataHelper.GetColumns(settings, objectName).GetColumn(leftColumn.GetName());
						string rightReference = rightColumn.GetProperty("referenceto");
						string mainReference = mainColumn.GetProperty("referenceto");
						// At least one side must carry a referenceto value before the reference
						// comparison below makes sense.
						if (SafeStringUtil.IsNullOrEmpty(rightReference) && SafeStringUtil.IsNullOrEmpty(mainReference))
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "The left and right operand must query a reference field.", collectUnsupported);
							return;
						}
						// The pair is accepted when the subquery column references the main
						// object, the main column references the subquery's table, or both
						// reference the same object. Otherwise the comma-separated targets of
						// polymorphic columns are searched. For example, a polymorphic right
						// reference "A,B" with main object B matches.
						if (!SafeStringUtil.EqualsIgnoreCase(rightReference, SalesforceCommand.ResolveConceptualName(useFriendlyNames, settings, objectName)) && !SafeStringUtil.EqualsIgnoreCase(mainReference, SalesforceCommand.ResolveConceptualName(useFriendlyNames, settings, rightColumn.GetTableName())) && !SafeStringUtil.EqualsIgnoreCase(rightReference, mainReference))
						{
							bool referenceMatched = false;
							if (SafeStringUtil.ToBoolean(rightColumn.GetProperty("isPolymorphic"), false))
							{
								string[] targets = SafeStringUtil.Split(rightReference, ",");
								foreach (string target in targets)
								{
									if (SafeStringUtil.EqualsIgnoreCase(target, SalesforceCommand.ResolveConceptualName(useFriendlyNames, settings, objectName)))
									{
										referenceMatched = true;
										break;
									}
								}
							}
							if (!referenceMatched && SafeStringUtil.ToBoolean(mainColumn.GetProperty("isPolymorphic"), false))
							{
								string[] targets = SafeStringUtil.Split(mainReference, ",");
								foreach (string target in targets)
								{
									if (SafeStringUtil.EqualsIgnoreCase(target, SalesforceCommand.ResolveConceptualName(useFriendlyNames, settings, rightColumn.GetTableName())))
									{
										referenceMatched = true;
										break;
									}
								}
							}
							if (!referenceMatched)
							{
								ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "The left operand must query a primary key or foreign key field. The selected field in a subquery can be a reference field (can’t traverse relationships) and it should reference the same object type as the main query.", collectUnsupported);
								return;
							}
						}
						// The subquery's own WHERE may not contain IN or NOT IN, whether or not
						// that IN has a subquery.
						if (subquery.GetWhereCriteria() != null && ContainsInOperator(subquery.GetWhereCriteria()))
						{
							ColumnResolver.RequireOrAdd(unsupportedCriteria, subqueryValue, "", "You can’t use subqueries with IN, NOT IN.", collectUnsupported);
							return;
						}
						subqueryCount++;
					}
				}
				// having selects the HAVING writer, which ignores negate.
				if (!having)
				{
					AppendComparison(item, text, negate);
				}
				else
				{
					AppendHavingCriterion(item, text);
				}
			}
		}

		/// <summary>
		/// True when any leaf in the tree, including leaves under NOT, uses In or NotIn.
		/// </summary>
		private bool ContainsInOperator(IQueryTable criteria)
		{
			if (criteria == null)
			{
				return false;
			}
			if (criteria is IReportBooleanFilter)
			{
				return ContainsInOperator(((IReportBooleanFilter)criteria).GetFirst()) || ContainsInOperator(((IReportBooleanFilter)criteria).GetSecond());
			}
			if (criteria is NotCriterion)
			{
				return ContainsInOperator(((NotCriterion)criteria).GetOperand());
			}
			if (criteria is IReportFilterItem)
			{
				IReportFilterItem item = (IReportFilterItem)criteria;
				if (item.GetOperator() != ReportFilterOperator.In)
				{
					return item.GetOperator() == ReportFilterOperator.NotIn;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when a leaf has a subquery as its right side and its operator is In or NotIn.
		/// </summary>
		private bool ContainsInSubquery(IQueryTable criteria)
		{
			if (criteria == null)
			{
				return false;
			}
			if (criteria is IReportBooleanFilter)
			{
				return ContainsInSubquery(((IReportBooleanFilter)criteria).GetFirst()) || ContainsInSubquery(((IReportBooleanFilter)criteria).GetSecond());
			}
			if (criteria is NotCriterion)
			{
				return ContainsInSubquery(((NotCriterion)criteria).GetOperand());
			}
			if (criteria is IReportFilterItem)
			{
				if (((IReportFilterItem)criteria).GetRight() is SubqueryValue)
				{
					return ContainsInOperator(criteria);
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Only follows boolean nodes. A NOT node or a leaf yields false, so an OR beneath a NOT is
		/// not found.
		/// </summary>
		private bool ContainsOrOperator(IQueryTable criteria)
		{
			if (criteria == null)
			{
				return false;
			}
			if (criteria is IReportBooleanFilter)
			{
				if (((IReportBooleanFilter)criteria).GetLogicalOperator() == BooleanOperator.Or)
				{
					return true;
				}
				return ContainsOrOperator(((IReportBooleanFilter)criteria).GetFirst()) || ContainsOrOperator(((IReportBooleanFilter)criteria).GetSecond());
			}
			return false;
		}

		/// <summary>
		/// Writes one WHERE leaf as "(member op value)". First it works out the member name and
		/// column metadata from the kind of left operand. Then it applies the support rules, some
		/// of which report and return. Last it formats the value according to the column's data
		/// type.
		/// </summary>
		private void AppendComparison(IReportFilterItem criterion, QueryTextBuilder text, bool negate)
		{
			if (criterion == null)
			{
				return;
			}
			string memberName = criterion.GetColumnName();
			ResolvedField resolved = null;
			ColumnListBuilder columns = null;
			bool isFunction = false;
			bool isSupported = true;
			string functionName = null;
			ColumnDescriptor column = null;
			IReportFilterNode left = criterion.GetLeft();
			// A function on the left is accepted only when HasExcludedName returns true. Its
			// rendered text then becomes the member name. Otherwise the leaf is marked
			// unsupported.
			if (left is ColumnRef)
			{
				QueryTextBuilder functionText = new QueryTextBuilder();
				selectWriter.WriteFunction(functionText, (ColumnRef)left);
				if (ColumnResolver.HasExcludedName((ColumnRef)left))
				{
					functionName = ((ColumnRef)left).GetName();
					memberName = functionText.ToString();
					isFunction = true;
				}
				else
				{
					isSupported = false;
				}
			}
			else if (fieldResolver is RelationshipFieldResolver)
			{
				resolved = fieldResolver.ResolveColumn((FieldDescriptor)criterion.GetLeft());
				string entityName = resolved.EntityName;
				memberName = resolved.Expression;
				columns = MetadataHelper.GetColumns(settings, entityName);
				try
				{
					ColumnDescriptor polymorphicColumn = columns.GetColumn(criterion.GetColumnName());
					if (polymorphicColumn != null && !SafeStringUtil.IsNullOrEmpty(polymorphicColumn.GetProperty("polymorphicnamepointing")))
					{
						string[] parts = SafeStringUtil.Split(memberName, ".");
						if (parts.Length > 1)
						{
							memberName = "";
							for (int index = 0; index < parts.Length; index++)
							{
								if (index == parts.Length - 1)
								{
									memberName = memberName + polymorphicColumn.GetProperty("polymorphicnamepointing") + ".Type";
								}
								else
								{
									memberName = memberName + parts[index] + ".";
								}
							}
						}
						else if (parts.Length == 1)
						{
							memberName = polymorphicColumn.GetProperty("polymorphicnamepointing") + ".Type";
						}
					}
				}
				catch (ConfigurationError)
				{
				}
			}
			else
			{
				memberName = criterion.GetColumnName();
				string tableName = ((criterion.GetLeft() is EntityFieldDescriptor) ? ((EntityFieldDescriptor)criterion.GetLeft()).GetTableName() : "");
				try
				{
					// The column's own table is used when the left operand names one. Otherwise
					// objectName is used.
					columns = MetadataHelper.GetColumns(settings, SafeStringUtil.Coalesce(tableName, objectName));
					ColumnDescriptor filterColumn = MetadataHelper.RequireColumn(memberName, columns);
					bool filterable = SafeStringUtil.ToBoolean(filterColumn.GetProperty("filterable"), false);
					// A column not marked filterable still counts as filterable when it is a
					// pseudo column.
					if (!filterable)
					{
						filterable = SafeStringUtil.ToBoolean(filterColumn.GetProperty("IsPseudoColumn"), false);
					}
					if (!SafeStringUtil.IsNullOrEmpty(filterColumn.GetProperty("polymorphicnamepointing")))
					{
						memberName = filterColumn.GetProperty("polymorphicnamepointing") + ".Type";
					}
					// These two objects accept only equality filters, so any other operator makes
					// the column count as unfilterable.
					if (filterable && (SafeStringUtil.EqualsIgnoreCase(objectName, "PickListValues") || SafeStringUtil.EqualsIgnoreCase(objectName, "JobRecordResultsV2")))
					{
						filterable = criterion.GetOperator() == ReportFilterOperator.Equal;
					}
					// With AggregateCompoundFields on, a compound field (one with a compound type)
					// is treated as unfilterable.
					if (filterable && SafeStringUtil.ToBoolean(settings.GetSetting("AggregateCompoundFields"), false))
					{
						filterable = SafeStringUtil.IsNullOrEmpty(SalesforceCommand.GetCompoundFieldType(filterColumn));
					}
					// The check applies only while the member name still equals the column name.
					// After the polymorphic rewrite to "P.Type", it is skipped. Without
					// collectUnsupported the error is thrown. With it, the leaf is collected and
					// later OR nodes are suppressed.
					if (SafeStringUtil.EqualsIgnoreCase(filterColumn.GetName(), memberName) && !filterable)
					{
						if (!collectUnsupported)
						{
							throw new SalesforceJobException("Column is not filterable.");
						}
						unsupportedCriteria.Add(criterion);
						hasUnfilterableColumn = true;
						return;
					}
				}
				catch (ConfigurationError)
				{
				}
			}
			string op = criterion.GetOperatorText();
			// Filters on a description field are always refused, whatever the operator.
			if (SafeStringUtil.EqualsIgnoreCase(memberName, "description") || (resolved != null && SafeStringUtil.EqualsIgnoreCase(resolved.FieldName, "description")))
			{
				isSupported = false;
			}
			else if (op.Equals("LIKE"))
			{
				// A LIKE is refused when it targets id or its pattern holds a bracketed range. For
				// example, "ab[1-5]%" or "[a-c]x" both match the regex. A LIKE on a column whose
				// sf_type is reference is refused as well.
				string pattern = "^.*\\[(\\d+-\\d+|[A-Z]-[A-Z])].*$";
				string likeText = ((IReportValue)criterion.GetRight()).GetText();
				if (SafeStringUtil.EqualsIgnoreCase(memberName, "id") || new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase).IsMatch(likeText))
				{
					isSupported = false;
				}
				else if (columns != null)
				{
					ColumnDescriptor likeColumn = columns.FindColumn(memberName, null);
					if (likeColumn != null)
					{
						isSupported = !"reference".Equals(likeColumn.GetProperty("sf_type"));
					}
				}
			}
			// Reserved-name objects (views) accept only "=" on TableName or RecordTypeId.
			if (ColumnResolver.IsReservedName(objectName))
			{
				if (!op.Equals("="))
				{
					ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "300", "Only '=' is supported for this view.", collectUnsupported);
					return;
				}
				if (!SafeStringUtil.EqualsIgnoreCase(memberName, "TableName") && !SafeStringUtil.EqualsIgnoreCase(memberName, "RecordTypeId"))
				{
					ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "300", "You can only filter with TableName.", collectUnsupported);
					return;
				}
			}
			// The new builder is only local. It keeps the caller's builder untouched when the
			// FilterScope branch below returns early.
			if (!isSupported)
			{
				text = new QueryTextBuilder();
			}
			// A FilterScope "=" is taken out of the SOQL text and stored, but only when the column
			// list has no FilterScope column (index -1).
			if (op.Equals("=") && SafeStringUtil.EqualsIgnoreCase(memberName, "FilterScope") && columns != null && columns.IndexOf(memberName, memberName) == -1)
			{
				if (criterion.GetRight() is IReportValue)
				{
					filterScope = ((IReportValue)criterion.GetRight()).GetText();
				}
				return;
			}
			if (!isSupported)
			{
				ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "Evaluation", "The specified criteria cannot be supported by SOQL.", collectUnsupported);
				return;
			}
			// Every leaf is wrapped in parentheses. The matching ")" is appended at the very end.
			text.Append("(");
			// negate affects only LIKE (a "NOT " prefix), IN (turned into NOT IN) and IS / IS NOT
			// (flipped below). Other operators are written unchanged under negate.
			if (op.Equals("LIKE") && negate)
			{
				text.Append("NOT ");
			}
			if ((op.Equals("IN") && negate) || op.Equals("NOT IN"))
			{
				op = "NOT IN";
			}
			text.Append(SalesforceCommand.ResolveInternalName(useFriendlyNames, settings, objectName, memberName));
			if (op.Equals("IS"))
			{
				if (!negate)
				{
					text.Append(" = null ");
				}
				else
				{
					text.Append(" != null ");
				}
			}
			else if (op.Equals("IS NOT"))
			{
				if (negate)
				{
					text.Append(" = null ");
				}
				else
				{
					text.Append(" != null ");
				}
			}
			else
			{
				// The default type is "number" for functions other than tolabel and "string"
				// otherwise. A column's int_dstype overrides it when found.
				string dataType = ((isFunction && !SafeStringUtil.EqualsIgnoreCase(functionName, "tolabel")) ? "number" : "string");
				bool isSubquery = false;
				bool isList = false;
				string valueText = null;
				// Plain comparison operators are refused when both operands are columns or when
				// the right value is null. Null tests must use IS / IS NOT.
				if (IsComparisonOperator(op))
				{
					if (criterion.GetLeft() is EntityFieldDescriptor && criterion.GetRight() is EntityFieldDescriptor)
					{
						ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "300", "Filtering using operators `=, !=, <, >, <=, >=, <>` does not work when both operands are columns.", collectUnsupported);
						return;
					}
					if (criterion.GetRight().GetValue().GetKind() == ValueKind.Null)
					{
						ColumnResolver.RequireOrAdd(unsupportedCriteria, criterion, "300", "Filtering using operators `=, !=, <, >, <=, >=, <>` with null is not supported properly in SOQL query.", collectUnsupported);
						return;
					}
				}
				if (!isFunction)
				{
					string lookupName = memberName;
					if (resolved != null)
					{
						lookupName = resolved.FieldName;
					}
					if (columns != null)
					{
						ColumnDescriptor candidate = columns.FindColumn(lookupName, null);
						if (candidate != null && candidate.GetName() != null)
						{
							string declaredType = SalesforceCommand.GetColumnProperty(candidate, "int_dstype");
							if (declaredType != null)
							{
								dataType = declaredType.ToLower();
							}
							column = candidate;
						}
					}
					dataType = dataType.ToLower();
					try
					{
						IReportFilterNode right = criterion.GetRight();
						// A subquery value is written as "(SELECT field FROM Object WHERE …)". It
						// uses the wrapper's cached name as the field and its display name as the
						// WHERE text. "=" becomes IN, and the string type with isSubquery set
						// keeps the text from being quoted.
						if (right is SubqueryValue)
						{
							IOffsetExpression subquery = ((SubqueryValue)right).GetQuery();
							if (subquery is DescribeProvider)
							{
								QueryStatementWrapper statement = new QueryStatementWrapper(settings, subquery, collectUnsupported);
								string subqueryWhere = statement.GetDisplayName();
								valueText = "(SELECT " + statement.GetCachedName() + " FROM " + SalesforceCommand.ResolveConceptualName(useFriendlyNames, settings, ((IQueryObject)subquery).GetObjectName());
								if (subqueryWhere != null && !subqueryWhere.Equals(""))
								{
									valueText = valueText + " WHERE " + subqueryWhere;
								}
								valueText += ")";
								if (SafeStringUtil.EqualsIgnoreCase(op, "="))
								{
									op = "IN";
								}
								dataType = "string";
								isSubquery = true;
							}
						}
						if (valueText == null)
						{
							// The order matters: "datetime" also ends with "time", so it has to be
							// caught first.
							if (dataType.EndsWith("datetime") || dataType.EndsWith("date"))
							{
								valueText = criterion.GetRight().GetValue().ToDateText("", false).Trim();
							}
							else if (dataType.EndsWith("time"))
							{
								valueText = DateFormatter.Parse(criterion.GetRight().GetValue().ToRawText(""), false, true).Format("");
							}
							else
							{
								CultureHelper culture = settings.GetCultureHelper();
								valueText = criterion.GetRight().GetValue().ToText("", culture.GetFormat()).Trim();
								// Doubles go through a culture-aware parse and a fixed formatter.
								// A custom field (ending "__c") with no decimal point gets ".0",
								// so "5" becomes "5.0".
								if (dataType.EndsWith("double"))
								{
									double number = (double)culture.Convert(valueText, 8, -1);
									valueText = SafeStringUtil.FormatDouble(number);
									if (column != null && SafeStringUtil.Coalesce(SalesforceCommand.GetInternalName(column), column.GetName()).EndsWith("__c") && !valueText.Contains("."))
									{
										valueText += ".0";
									}
								}
							}
						}
					}
					catch (System.Exception innerException)
					{
						// Any formatting failure comes out as a ConfigurationError carrying the
						// original message.
						throw new ConfigurationError("", ExceptionFormatter.GetMessage(innerException));
					}
					// Builds the value list for IN / NOT IN. Numbers are written bare and other
					// values quoted, for example "(1,'x')". Date types instead build "col = d1 OR
					// col = d2", or "col != d1 AND col != d2" for NOT IN, with no list
					// parentheses.
					if ((SafeStringUtil.EqualsIgnoreCase(op, "IN") || SafeStringUtil.EqualsIgnoreCase(op, "NOT IN")) && !isSubquery)
					{
						isList = true;
						bool isDate = dataType.EndsWith("datetime") || dataType.EndsWith("date");
						bool isNotIn = SafeStringUtil.EqualsIgnoreCase(op, "NOT IN");
						QueryTextBuilder listValue = new QueryTextBuilder();
						QueryTextBuilder listText = new QueryTextBuilder();
						if (!isDate)
						{
							listValue.Append("(");
						}
						try
						{
							if (criterion.GetRight() is MultiValue)
							{
								MultiValue values = (MultiValue)criterion.GetRight();
								IReportFilterNode[] items = values.GetItems();
								for (int index = 0; index < items.Length; index++)
								{
									IReportFilterNode item = items[index];
									string itemText = item.GetValue().ToRawText("");
									if (isDate)
									{
										AppendDateCondition(listText, dataType, itemText, isNotIn, memberName);
										continue;
									}
									if (listText.GetLength() > 0)
									{
										listText.Append(",");
									}
									if (ValueKind.Number == item.GetValue().GetKind())
									{
										listText.Append(itemText);
									}
									else
									{
										listText.Append(ColumnResolver.QuoteString(itemText, criterion.GetOperator()));
									}
								}
								listValue.Append(listText.ToString());
							}
							else
							{
								// A single non-list value is treated as a one-item list. A column
								// on the right is refused here by throwing.
								if (criterion.GetRight() is EntityFieldDescriptor)
								{
									throw new SalesforceJobException("The right criteria is a general column which does not supported in this version.");
								}
								string singleText = criterion.GetRight().GetValue().ToRawText("");
								if (isDate)
								{
									AppendDateCondition(listText, dataType, singleText, isNotIn, memberName);
									listValue.Append(listText);
								}
								else if (ValueKind.Number == ((IReportValue)criterion.GetRight()).GetValue().GetKind())
								{
									listValue.Append(singleText);
								}
								else
								{
									listValue.Append(ColumnResolver.QuoteString(singleText, criterion.GetOperator()));
								}
							}
							if (!isDate)
							{
								listValue.Append(")");
							}
							valueText = listValue.ToString();
						}
						catch (System.Exception innerException2)
						{
							throw new ConfigurationError("", ExceptionFormatter.GetMessage(innerException2));
						}
					}
				}
				else
				{
					try
					{
						valueText = criterion.GetRight().GetValue().ToText("", settings.GetCultureHelper().GetFormat()).Trim();
					}
					catch (System.Exception innerException3)
					{
						throw new ConfigurationError("", ExceptionFormatter.GetMessage(innerException3));
					}
				}
				// Multipicklist columns use SOQL set operators: IN and "=" become includes, NOT IN
				// and "!=" become excludes.
				if ((op.Equals("IN") || op.Equals("NOT IN") || op.Equals("=") || op.Equals("!=")) && column != null)
				{
					string salesforceType = column.GetProperty("sf_type");
					if (!SafeStringUtil.IsNullOrEmpty(salesforceType) && salesforceType.Equals("multipicklist"))
					{
						op = (op.Equals("IN") || op.Equals("=")) ? "includes" : "excludes";
					}
				}
				text.Append(" ").Append(op).Append(" ");
				if (dataType.EndsWith("string") || dataType.EndsWith("id"))
				{
					// Scalar string or id values are quoted, and an empty value becomes ''. Lists
					// and subqueries are already fully formatted.
					if (!isList && !isSubquery)
					{
						if (SafeStringUtil.IsNullOrEmpty(valueText))
						{
							valueText = "''";
						}
						else
						{
							valueText = ColumnResolver.QuoteString(valueText, criterion.GetOperator());
						}
					}
					string originalOperator = criterion.GetOperatorText();
					// includes/excludes need a parenthesised list. A value that came from "=" or
					// "!=" is wrapped, so "= 'a;b'" becomes "includes ('a;b')".
					if ((op.Equals("includes") || op.Equals("excludes")) && (originalOperator.Equals("=") || originalOperator.Equals("!=")))
					{
						valueText = "(" + valueText + ")";
					}
					text.Append(valueText);
				}
				else if (dataType.EndsWith("datetime") || dataType.EndsWith("date"))
				{
					if (isList)
					{
						// The date condition list already repeats the column, so everything after
						// the first "(" is removed. For example, "(CreatedDate IN " becomes "(",
						// followed by "CreatedDate = d1 OR CreatedDate = d2" and ")".
						text.Replace(text.IndexOf("(") + 1, text.GetLength(), "");
					}
					else
					{
						// A scalar date is parsed again and formatted: datetimes with the default
						// format, dates as yyyy-MM-dd. If parsing fails, the value text stays as
						// it was.
						string formatted = "";
						try
						{
							DateFormatter date = DateFormatter.Parse(valueText, false, true);
							if (dataType.EndsWith("datetime"))
							{
								formatted = date.Format("");
							}
							else if (dataType.EndsWith("date"))
							{
								formatted = date.Format("yyyy-MM-dd");
							}
						}
						catch (System.Exception)
						{
						}
						if (!formatted.Equals(""))
						{
							valueText = formatted;
						}
					}
					text.Append(valueText);
				}
				else if (dataType.EndsWith("boolean"))
				{
					if (isList)
					{
						// IN lists over boolean columns are refused by throwing. A scalar boolean
						// is written as literal true or false.
						throw new ConfigurationError("SFSQL", "The IN and NOT IN operators are supported with only string and number columns.");
					}
					text.Append((SafeStringUtil.ToBoolean(valueText, false) ? "true" : "false"));
				}
				else
				{
					text.Append(valueText);
				}
			}
			text.Append(")");
		}

		/// <summary>
		/// Appends one "column = value" (or "!=" when exclude) to the list text, using OR between
		/// inclusions and AND between exclusions. A value that cannot be parsed as a date stays
		/// raw, and an empty value adds nothing.
		/// </summary>
		private void AppendDateCondition(QueryTextBuilder text, string dataType, string value, bool exclude, string columnName)
		{
			string formatted = "";
			try
			{
				DateFormatter date = DateFormatter.Parse(value, false, true);
				if (dataType.EndsWith("datetime"))
				{
					formatted = date.Format("");
				}
				else if (dataType.EndsWith("date"))
				{
					formatted = date.Format("yyyy-MM-dd");
				}
			}
			catch (ConfigurationError)
			{
			}
			if (!formatted.Equals(""))
			{
				value = formatted;
			}
			if (!SafeStringUtil.IsNullOrEmpty(value))
			{
				if (text.GetLength() > 0)
				{
					text.Append(exclude ? " AND " : " OR ");
				}
				text.Append(columnName).Append(exclude ? " != " : " = ").Append(value);
			}
		}

		/// <summary>
		/// Exact matches only. LIKE, IN and the IS forms fall outside this set.
		/// </summary>
		private static bool IsComparisonOperator(string op)
		{
			if (op.Equals("=") || op.Equals("!=") || op.Equals("<>") || op.Equals("<") || op.Equals("<=") || op.Equals(">") || op.Equals(">="))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pulls the criterion's values, as a list or a single value, through
		/// MetadataHelper.ExtractValues. Returns true when any of them equals the fixed literal
		/// below, and false when extraction fails.
		/// </summary>
		private bool HasPlaceholderId(IReportFilterItem criterion)
		{
			FieldPair values = new FieldPair();
			if (MetadataHelper.ExtractValues(criterion, new FieldPair(), values, null, criterion.GetOperator(), "other:internalname"))
			{
				if (values.GetValues() != null && values.GetValues().GetCount() > 0)
				{
					using (ItemCursor<string> cursor = values.GetValues().GetCursor())
					{
						while (cursor.MoveNext())
						{
							string current = cursor.Current;
							if ("000000000000000AAA".Equals(current))
							{
								return true;
							}
						}
					}
				}
				else if ("000000000000000AAA".Equals(values.GetValue()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stays null until a FilterScope criterion has been processed by a WHERE walk.
		/// </summary>
		public string GetFilterScope()
		{
			return filterScope;
		}

		/// <summary>
		/// Renders the HAVING criteria, or returns an empty string when there are none. It shares
		/// state with BuildWhereClause, so after a WHERE walk the subquery scan is not repeated.
		/// </summary>
		public string BuildRootCriteria()
		{
			QueryTextBuilder text = new QueryTextBuilder();
			string result;
			if (query != null && query.GetHavingCriteria() != null)
			{
				AppendCriteriaTree(query.GetHavingCriteria(), text, "", true, true);
				result = text.ToString();
			}
			else
			{
				result = text.ToString();
			}
			return result;
		}
	}
}
