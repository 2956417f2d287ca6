namespace GmailConnector
{
  using System;

  /// <summary>
  ///   Class for Gmail qualification.
  /// </summary>
  internal class GmailSearchQueryBuilder : QueryProviderBase
  {
    /// <summary>
    /// Both names are matched through StringHelper.V in GetFunctionValue, so a function call is
    /// recognised however the query spells the name, as long as V treats the strings as equal.
    /// </summary>
    private static string SearchCriteriaFunction = "MailMessagesSearchCriteria";
    private static string MessagesCountFunction = "MailMessagesCount";

    /// <summary>
    ///   Gets the list of functions that are not supportable in the Where clause.
    /// </summary>
    /// <returns />
    public override ItemList<string> MD()
    {
      // Both search functions are added to the base list, so the Where clause never evaluates them
      // locally; GH produces their text instead.
      ItemList<string> functions = base.MD();
      functions.Add(GmailSearchQueryBuilder.SearchCriteriaFunction);
      functions.Add(GmailSearchQueryBuilder.MessagesCountFunction);

      return functions;
    }

    /// <summary>
    /// Gets a comparable value of a scalar function.
    /// </summary>
    /// <param name="functionName">Name of the function.</param>
    /// <param name="context">
    /// Native.WithSql.Qualification expression object.
    /// </param>
    /// <returns>
    /// The value of the function as a comparable string. It returns an empty string if the function is not supported in the where clause.
    /// </returns>
    public override string GH(string functionName, QueryContext context)
    {
      string value = this.GetFunctionValue(functionName, context);
      // An empty string from GetFunctionValue means the function is not one of the two handled
      // here, so the base class gets its turn. A search that legitimately produces no criteria
      // also falls through to the base.
      if (value == null || value.Length <= 0)
      {
        value = base.GH(functionName, context);
      }

      return value;
    }

    /// <summary>
    /// Gets pass-through text created from the criteria expression.
    /// </summary>
    /// <param name="functionName">String representing the name of the scalar function.</param>
    /// <param name="context">
    /// Native.WithSql.Qualification expression object.
    /// </param>
    /// <returns>The Search criteria.</returns>
    private string GetFunctionValue(string functionName, QueryContext context)
    {
      string value;
      if (StringHelper.V(functionName, GmailSearchQueryBuilder.SearchCriteriaFunction))
      {
        DescriptionBuilder criteria = new DescriptionBuilder();
        // A query with no WHERE clause leaves criteria empty, and the result is an empty string
        // rather than a search term.
        if (context.w != null && context.w.b() != null && context.w.b().bnz != null)
        {
          // The root call passes isRoot = true so the first term gets no leading space.
          GmailSearchQueryBuilder.AppendSearchCriteria(context.w.b().bnz, criteria, context.p, true);
        }

        value = criteria.ToString();
      }
      else if (StringHelper.V(functionName, GmailSearchQueryBuilder.MessagesCountFunction) && context.w != null && context.w.b() != null)
      {
        // GetCountMailbox either returns a mailbox name or throws; it never returns criteria.
        value = GmailSearchQueryBuilder.GetCountMailbox(context.w.b(), context.p);
      }
      else
      {
        value = "";
      }

      return value;
    }

    /// <summary>
    ///   Recursively translates a tree of criteria expressions into IMAP search criteria.
    /// </summary>
    /// <param name="criterion">
    /// Instance of Native.WithSql.Expression class or any of its child classes.
    /// The param may also be a child expression class of the Expression subclass.
    /// </param>
    /// <param name="builder">
    /// StringBuilder instance modified by this method to append the unsupported expression string.
    /// </param>
    /// <param name="parameters">List of parameters.</param>
    /// <param name="isRoot">
    /// True only for the root criterion; no separating space is added then.
    /// </param>
    private static void AppendSearchCriteria(Criterion criterion, DescriptionBuilder builder, ItemList<QueryParameter> parameters, bool isRoot)
    {
      // AND emits both sides next to each other with a space, because IMAP treats a list of search
      // keys as an implicit AND. OR needs the prefix form "OR (a) (b)".
      if (criterion is CompoundCriterion)
      {
        // Logical expression case
        CompoundCriterion compound = (CompoundCriterion)criterion;
        LogicalOperator logicalOperator = compound.u;

        // When OR is used, a grouping by parenthesis must be used
        if (logicalOperator == LogicalOperator.Or)
        {
          // Both sides are built first; the group is left out unless each side produced criteria.
          DescriptionBuilder left = new DescriptionBuilder();
          DescriptionBuilder right = new DescriptionBuilder();
          GmailSearchQueryBuilder.AppendSearchCriteria(compound.boq, left, parameters, true);
          GmailSearchQueryBuilder.AppendSearchCriteria(compound.v, right, parameters, true);
          if (left.K() <= 0 || right.K() <= 0)
          {
            return;
          }

          // When is the first logical expression being grouped after = MailMessagesSearchCriteria
          if (builder.K() > 0)
          {
            builder.Dt(" ");
          }

          builder.Dt("OR (" + left.ToString() + ") (" + right.ToString() + ")");
          return;
        }

        // AND: left is written before right.
        GmailSearchQueryBuilder.AppendSearchCriteria(compound.boq, builder, parameters, false);
        GmailSearchQueryBuilder.AppendSearchCriteria(compound.v, builder, parameters, false);
      }
      else
      {
        // Relational expression case
        ComparisonCriterion comparison = (ComparisonCriterion)criterion;
        string query = string.Empty;

        // For supporting case-insensetive comparison of header options as per http://tools.ietf.org/html/rfc3501.
        string[] supportedColumns = new string[8] { "Flags", "Date", "Size", "Labels", "Attachments", "HasAttachments", "ThreadId", "MsgId" };
        string[] headerColumns = new string[6] { "BCC", "CC", "From", "MessageBody", "Subject", "To" };
        string[] headerOperators = new string[3] { "=", "<>", "LIKE" };
        string[] flagValues = new string[13] { "ANSWERED", "DELETED", "DRAFT", "FLAGGED", "NEW", "OLD", "RECENT", "SEEN", "UNANSWERED", "UNDELETED", "UNDRAFT", "UNFLAGGED", "UNSEEN" };
        string[] equalityOperators = new string[2] { "=", "<>" };
        string[] attachmentOperators = new string[3] { "=", "<>", "LIKE" };
        string[] idOperators = new string[2] { "=", "<>" };
        string[] dateOperators = new string[5] { "=", "<", "<=", ">", ">=" };
        string[] sizeOperators = new string[2] { "<", ">" };
        string comparisonOperator = comparison.p;
        string column = comparison.O.Y;

        // A supported column with an unsupported operator throws, unlike an unknown column. For
        // example, Size = 10 fails because only < and > map to SMALLER and LARGER.
        if (GmailSearchQueryBuilder.ContainsValue(headerColumns, column) || GmailSearchQueryBuilder.ContainsValue(supportedColumns, column))
        {
          // Generic condition
          if (GmailSearchQueryBuilder.ContainsValue(headerColumns, column) && GmailSearchQueryBuilder.ContainsValue(headerOperators, comparisonOperator))
          {
            // For example, Subject <> 'x' becomes NOT SUBJECT "x". LIKE produces the same
            // substring search as =, with the % signs removed by GetCriterionValue.
            if (comparisonOperator.Equals("<>"))
            {
              query += "NOT ";
            }

            // not case-sensitive
            if (StringHelper.V(column, "MessageBody"))
            {
              query += "BODY ";
            }
            else
            {
              query = query + column.ToUpper() + " ";
            }

            query = query + "\"" + GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator) + "\"";
          }
          else if (StringHelper.V(column, "Flags") && GmailSearchQueryBuilder.ContainsValue(equalityOperators, comparisonOperator))
          {
            if (comparisonOperator.Equals("<>"))
            {
              query += "NOT ";
            }

            // Flags are case-insensitive
            string flag = GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator).ToUpper();
            if (GmailSearchQueryBuilder.ContainsValue(flagValues, flag))
            {
              query += flag;
            }
            else
            {
              throw GmailErrorMessages.CreateException("GmailProviderQueryValidation", "Invalid flag {0} included in the search criteria.", new object[1] { flag });
            }
          }
          else if (StringHelper.V(column, "Labels") && GmailSearchQueryBuilder.ContainsValue(equalityOperators, comparisonOperator))
          {
            if (comparisonOperator.Equals("<>"))
            {
              query += "NOT ";
            }

            query = query + "X-GM-LABELS \"" + GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator) + "\"";
          }
          else if (StringHelper.V(column, "Date") && GmailSearchQueryBuilder.ContainsValue(dateOperators, comparisonOperator))
          {
            // The date is reduced to day precision. For example, '2010-12-31 15:00' becomes
            // "31-Dec-2010", so any time of day is lost.
            string date = GmailSearchQueryBuilder.ToImapDate(GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator));

            // Date = ON date format is required, date format eg."01-Jan-2048".
            if (comparisonOperator.Equals("<>"))
            {
              query = query + "NOT ON \"" + date + "\"";
            }
            else if (comparisonOperator.Equals("="))
            {
              query = query + "ON \"" + date + "\"";
            }
            else if (comparisonOperator.Equals("<"))
            {
              query = query + "BEFORE \"" + date + "\"";
            }
            else if (comparisonOperator.Equals("<="))
            {
              // IMAP has no inclusive before-or-on key, so <= becomes BEFORE d OR ON d. >= uses
              // SINCE OR ON in the same way.
              query = query + "OR (BEFORE \"" + date + "\") (ON \"" + date + "\")";
            }
            else if (comparisonOperator.Equals(">"))
            {
              // IMAP SINCE already includes the given day, so > d matches messages on d as well.
              query = query + "SINCE \"" + date + "\"";
            }
            else if (comparisonOperator.Equals(">="))
            {
              query = query + "OR (SINCE \"" + date + "\") (ON \"" + date + "\")";
            }
          }
          else if (StringHelper.V(column, "Size") && GmailSearchQueryBuilder.ContainsValue(sizeOperators, comparisonOperator))
          {
            if (comparisonOperator.Equals("<"))
            {
              query = query + "SMALLER \"" + GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator) + "\"";
            }
            else
            {
              query = query + "LARGER \"" + GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator) + "\"";
            }
          }
          else if (StringHelper.V(column, "HasAttachments") && comparisonOperator.Equals("="))
          {
            string hasAttachments = GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator);
            // Any value other than "true" (as judged by StringHelper.V), including an empty one,
            // produces the negated -has:attachment search.
            if (StringHelper.V(hasAttachments, "true"))
            {
              query += "X-GM-RAW \"has:attachment\"";
            }
            else
            {
              query += "X-GM-RAW \"-has:attachment\"";
            }
          }
          else if (StringHelper.V(column, "Attachments") && GmailSearchQueryBuilder.ContainsValue(attachmentOperators, comparisonOperator))
          {
            if (comparisonOperator.Equals("<>"))
            {
              query = query + "X-GM-RAW \"-filename:" + GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator) + "\"";
            }
            else
            {
              query = query + "X-GM-RAW \"filename:" + GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator) + "\"";
            }
          }
          else if (StringHelper.V(column, "ThreadId") && GmailSearchQueryBuilder.ContainsValue(idOperators, comparisonOperator))
          {
            if (comparisonOperator.Equals("<>"))
            {
              query += "NOT ";
            }

            query = query + "X-GM-THRID \"" + GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator) + "\"";
          }
          else if (StringHelper.V(column, "MsgId") && GmailSearchQueryBuilder.ContainsValue(idOperators, comparisonOperator))
          {
            if (comparisonOperator.Equals("<>"))
            {
              query += "NOT ";
            }

            query = query + "X-GM-MSGID \"" + GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator) + "\"";
          }
          else
          {
            throw GmailErrorMessages.CreateException("GmailProviderQueryValidation", "The operator {0} is not supported for column {1}.", new object[2] { comparisonOperator, column });
          }
        }
        else
        {
          return;
        }

        // add space between string when adding more and exclude open parenthesis
        if (builder.K() > 0 && builder.T(builder.K() - 1) != '(' && builder.T(builder.K() - 1) != ' ' && !isRoot)
        {
          builder.Dt(" ");
        }

        builder.Dt(query);
      }
    }

    /// <summary>
    /// Gets the search criteria value for relational expressions. This is not applicable for logical expressions.
    /// </summary>
    /// <param name="comparison">SQL expression in a logical tree object.</param>
    /// <param name="parameters">List of parameters supplied with the query.</param>
    /// <param name="comparisonOperator">
    /// The comparison operator of the expression.
    /// </param>
    /// <returns>
    /// String representing the value compared in the WHERE clause, escaped for an IMAP quoted string.
    /// </returns>
    private static string GetCriterionValue(ComparisonCriterion comparison, ItemList<QueryParameter> parameters, string comparisonOperator)
    {
      ColumnValue value = comparison.P;
      // A parameter reference is replaced by its bound value as text. If the parameter is missing
      // or null, the expression's own value is kept unchanged.
      if (comparison.P.K() && parameters != null)
      {
        QueryParameter parameter = ParameterResolver.d(parameters, comparison.P.Y);
        if (parameter != null && parameter.g != null)
        {
          ValueKind kind = ValueKind.String;
          value = new ColumnValue(parameter.g.ToString(), kind);
        }
      }

      string text = value.Y;

      // Remove the % symbols.
      if (StringHelper.V(comparisonOperator, "LIKE"))
      {
        text = StringUtil.P(value.Y, "%", string.Empty);
      }

      // Backslashes are doubled first, then quotes are escaped, so the backslash added before a
      // quote is not doubled again. For example, a"b\ becomes a\"b\\.
      string result = text == null ? null : text.Replace("\\", "\\\\").Replace("\"", "\\\"");
      return result;
    }

    /// <summary>
    /// Converts the supplied date string to [dd-MMM-yyyy] as required by the IMAPv4 specification.
    /// </summary>
    /// <param name="value">The date string.</param>
    /// <returns>The converted date string.</returns>
    private static string ToImapDate(string value)
    {
      DateValue date = DateValue.i(value, false, true);

      // en-US is fixed so the month abbreviation stays English (Dec) whatever the machine's
      // culture is, as IMAP dates require.
      string formatted = date.W("dd-MMM-yyyy", false, System.Globalization.CultureInfo.CreateSpecificCulture("en-US")); // 31-Dec-2010
      return formatted;
    }

    /// <summary>
    /// Checks if a value exists a string array.
    /// </summary>
    /// <param name="values">List of strings to search.</param>
    /// <param name="value">The searched value of the string.</param>
    /// <returns>True if value exists, otherwise false.</returns>
    private static bool ContainsValue(string[] values, string value)
    {
      // The matching rule is StringHelper.V, the same comparison used for column and function
      // names.
      int index = 0;
      while (index < values.Length)
      {
        string candidate = values[index];
        if (StringHelper.V(candidate, value))
        {
          return true;
        }

        index++;
      }

      return false;
    }

    /// <summary>
    /// Note, we do not support counting with WHERE clauses.
    /// </summary>
    /// <param name="statement">Native.WithSql.SelectStatement.</param>
    /// <param name="parameters">List of SQL parameters from the command.</param>
    /// <returns>Query representing the mailbox to count.</returns>
    private static string GetCountMailbox(SelectStatement statement, ItemList<QueryParameter> parameters)
    {
      // If root expression is not a logical expression, SELECT COUNT(*) is used and no where clause was provided in the query.
      GoogleApiException notSupported = GmailErrorMessages.CreateException("GmailProviderQueryValidation", "Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.", new object[0]);
      string mailbox = "";

      // For each of the columns specified in the count select list.
      ItemEnumerator<SelectColumn> columns = statement.I.y();
      try
      {
        while (columns.MoveNext())
        {
          SelectColumn column = columns.Current;
          // Non-function columns are ignored, and so are functions other than COUNT. If no COUNT
          // is present, the result stays an empty string.
          if (column.b == ColumnKind.Function)
          {
            string functionName = column.t;
            if (StringHelper.V(functionName, "COUNT"))
            {
              FunctionColumn function = (FunctionColumn)column;

              // COUNT should have only one parameter.
              if (function.I.X() > 1)
              {
                throw notSupported;
              }

              string argument = function.I.W(0).t;
              if (StringHelper.V(argument, "*") || StringHelper.V(argument, "Id"))
              {
                if (statement.bnz == null)
                {
                  mailbox = "ALLMAIL";
                }
                else
                {
                  if (statement.bnz is CompoundCriterion)
                  {
                    // Logical expression, contains WHERE clause.
                    // Note: The parser creates nested logical expressions, for example: ((((WHERE = 'Mailbox') OR (WHERE = 'Mailbox2')) OR (WHERE = 'Mailbox3')) OR (WHERE = 'Mailbox4'))
                    throw notSupported;
                  }

                  ComparisonCriterion comparison = (ComparisonCriterion)statement.bnz;
                  string comparisonOperator = comparison.p;
                  string columnName = comparison.O.Y;

                  if (comparisonOperator.Equals("=") && StringHelper.V(columnName, "Flags"))
                  {
                    string flag = GmailSearchQueryBuilder.GetCriterionValue(comparison, parameters, comparisonOperator);
                    if (StringHelper.V(flag, "RECENT"))
                    {
                      throw notSupported;
                    }

                    throw notSupported;
                  }

                  throw notSupported;
                }
              }
              else
              {
                throw notSupported;
              }
            }
          }
        }
      }
      finally
      {
        // The enumerator is disposed even when the loop throws notSupported.
        if (columns != null)
        {
          ((System.IDisposable)columns).Dispose();
        }
      }

      return mailbox;
    }
  }
}
