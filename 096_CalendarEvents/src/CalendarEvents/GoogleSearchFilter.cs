/*
 * Turns the WHERE condition tree of a query into provider search strings. BuildWhereClause asks
 * ResolveFilterValue for a value keyed by filter name and falls back to the base class when that
 * value is null or empty. Each known name picks a column list and an operator list, then walks the
 * tree with AppendConditions, which gathers the values of the matching comparisons. GDriveQuery
 * instead uses AppendDriveConditions, which writes a query expression with " AND " between terms.
 * In both walkers a parameter placeholder is replaced by its bound value before the value is used.
 */
using System;
using System.Xml.Serialization;
using CalendarEvents;

namespace CalendarEvents {
  class GoogleSearchFilter : ProviderFilterBase {
    /// <summary>
    /// Filter names matched by ResolveFilterValue through OptionMatcher.g. All except GDriveQuery
    /// are also returned by GetFilterKeys.
    /// </summary>
    static string CalendarEventsTimemax = "CalendarEventsTimemax";
    static string CalendarEventsTimemin = "CalendarEventsTimemin";
    static string CalendarEventsUpdatedmin = "CalendarEventsUpdatedmin";
    static string CalendarEventsQuery = "CalendarEventsQuery";
    static string ContactsQuery = "ContactsQuery";
    static string ContactGroupsStartModifiedDate = "ContactGroupsStartModifiedDate";
    static string ContactGroupsEndModifiedDate = "ContactGroupsEndModifiedDate";
    static string ContactsStartModifiedDate = "ContactsStartModifiedDate";
    static string ContactsEndModifiedDate = "ContactsEndModifiedDate";
    static string DocumentsStartModifiedDate = "DocumentsStartModifiedDate";
    static string DocumentsEndModifiedDate = "DocumentsEndModifiedDate";
    static string GDriveQuery = "GDriveQuery";
    /// <summary>
    /// Shared by all instances, and the constructor appends its names to this single list.
    /// </summary>
    static ItemList<string> DateMacros = new ItemList<string>();

    public GoogleSearchFilter() : base() {
      DateMacros.Add("TODAY");
      DateMacros.Add("YESTERDAY");
      DateMacros.Add("LAST_7_DAYS");
      DateMacros.Add("THIS_WEEK_SUN_TODAY");
      DateMacros.Add("THIS_WEEK_MON_TODAY");
      DateMacros.Add("LAST_WEEK");
      DateMacros.Add("LAST_14_DAYS");
      DateMacros.Add("LAST_30_DAYS");
      DateMacros.Add("LAST_BUSINESS_WEEK");
      DateMacros.Add("LAST_WEEK_SUN_SAT");
      DateMacros.Add("THIS_MONTH");
    }
    
    /// <summary>
    /// The base keys come first and the calendar, contact and document filter names are appended
    /// after them.
    /// </summary>
    public override ItemList<string> GetFilterKeys() {
      ItemList<string> keys = base.GetFilterKeys();
      keys.Add(CalendarEventsTimemax);
      keys.Add(CalendarEventsTimemin);
      keys.Add(CalendarEventsUpdatedmin);
      keys.Add(CalendarEventsQuery);
      keys.Add(ContactsQuery);
      keys.Add(ContactGroupsStartModifiedDate);
      keys.Add(ContactGroupsEndModifiedDate);
      keys.Add(ContactsStartModifiedDate);
      keys.Add(ContactsEndModifiedDate);
      keys.Add(DocumentsStartModifiedDate);
      keys.Add(DocumentsEndModifiedDate);
      return keys;
    }

    /// <summary>
    /// An unknown filter name makes ResolveFilterValue return "", so such a name always reaches the
    /// base implementation.
    /// </summary>
    public override string BuildWhereClause(string filterName, LookupContext context) {
      string result = ResolveFilterValue(filterName, context);
      if((result == null || result.Length == 0)) {
        result = base.BuildWhereClause(filterName, context);
      }
      return result;
    }
    
    /// <summary>
    /// Each branch walks the tree only if context.K, its j() result and that result's bre are all
    /// non-null. Otherwise it returns a fresh builder's ToString(). bre is passed as the root
    /// Condition and context.x as the bound parameters.
    /// </summary>
    private string ResolveFilterValue(string filterName, LookupContext context) {
      XmlBuilder builder;
      string[] columns;
      string[] operators;

      if((OptionMatcher.g(filterName, CalendarEventsTimemax))) {
        builder = new XmlBuilder();
        // The upper time bound takes only "<", "<=" and "=" on the start or end column. Other
        // operators and other columns are skipped because the strict flag is false.
        if((context.K != null && context.K.j() != null && context.K.j().bre != null)) {
          columns = new string[] { "StartDateTime", "EndDateTime" };
          operators = new string[] { "<", "<=", "=" };
          AppendConditions(context.K.j().bre, builder, context.x, columns, operators, null, false);
        }
        return builder.ToString();
      } else if((OptionMatcher.g(filterName, CalendarEventsTimemin))) {
        builder = new XmlBuilder();
        if((context.K != null && context.K.j() != null && context.K.j().bre != null)) {
          columns = new string[] { "StartDateTime", "EndDateTime" };
          operators = new string[] { ">", ">=", "=" };
          AppendConditions(context.K.j().bre, builder, context.x, columns, operators, null, false);
        }
        return builder.ToString();        
      } else if((OptionMatcher.g(filterName, CalendarEventsUpdatedmin))) {
        builder = new XmlBuilder();
        if((context.K != null && context.K.j() != null && context.K.j().bre != null)) {
          columns = new string[] { "Updated" };
          operators = new string[] { ">", ">=", "=" };
          AppendConditions(context.K.j().bre, builder, context.x, columns, operators, null, false);
        }
        return builder.ToString();
      } else if((OptionMatcher.g(filterName, CalendarEventsQuery))) {
        builder = new XmlBuilder();
        if((context.K != null && context.K.j() != null && context.K.j().bre != null)) {
          columns = new string[] { "Summary", "Description", "Location", "CreatorEmail", "CreatorDisplayName", "OrganizerEmail", "OrganizerDisplayName", "AttendeesEmails", "AttendeesDisplayNames" };
          operators = new string[] { "=", "like" };
          AppendConditions(context.K.j().bre, builder, context.x, columns, operators, " ", true);
        }
        return builder.ToString();
      } else if((OptionMatcher.g(filterName, ContactsQuery))) {
        builder = new XmlBuilder();
        if((context.K != null && context.K.j() != null && context.K.j().bre != null)) {
          columns = new string[] { "Id", "Fullname", "FirstName", "MiddleName", "LastName", "Nickname", "Notes", "HomeEmailAddresses", "WorkEmailAddresses", "CustomEmailAddresses", "HomePhoneNumbers", "WorkPhoneNumbers", "MobilePhoneNumbers", "GoogleVoicePhoneNumbers", "HomeFaxes", "WorkFaxes", "Pagers", "CustomPhoneNumbers", "HomeAddresses", "WorkAddresses", "CustomAddresses", "BillingInfo", "RelationValues", "IMValues", "WebsiteValues" };
          operators = new string[] { "=", "like" };
          AppendConditions(context.K.j().bre, builder, context.x, columns, operators, " ", true);
        }
        return builder.ToString();
      } else if((OptionMatcher.g(filterName, ContactGroupsStartModifiedDate) || OptionMatcher.g(filterName, ContactsStartModifiedDate) || OptionMatcher.g(filterName, DocumentsStartModifiedDate))) {
        builder = new XmlBuilder();
        if((context.K != null && context.K.j() != null && context.K.j().bre != null)) {
          columns = new string[] { "Updated" };
          operators = new string[] { ">", ">=", "=" };
          AppendConditions(context.K.j().bre, builder, context.x, columns, operators, " ", false);
        }
        return builder.ToString();
      } else if((OptionMatcher.g(filterName, ContactGroupsEndModifiedDate) || OptionMatcher.g(filterName, ContactsEndModifiedDate) || OptionMatcher.g(filterName, DocumentsEndModifiedDate))) {
        builder = new XmlBuilder();
        if((context.K != null && context.K.j() != null && context.K.j().bre != null)) {
          columns = new string[] { "Updated" };
          operators = new string[] { "<", "<=", "=" };
          AppendConditions(context.K.j().bre, builder, context.x, columns, operators, " ", false);
        }
        return builder.ToString();
      } else if((OptionMatcher.g(filterName, GDriveQuery))) {
        builder = new XmlBuilder();
        if((context.K != null && context.K.j() != null && context.K.j().bre != null)) {
          AppendDriveConditions(context.K.j().bre, builder, context.x, true);
        }
        return builder.ToString();
      } else {
        return "";
      }
    }
    
    /// <summary>
    /// Walks the tree depth-first, left branch t before right branch d, so values come out in query
    /// order. The composite's logical operator is never read, so AND and OR nodes are handled
    /// alike. A non-composite node is cast to ComparisonCondition, and any other type throws
    /// InvalidCastException. A leaf contributes only when its H.s is in columns and its t is in
    /// operators. A miss on either list throws only when strict is true, and otherwise the leaf
    /// adds nothing.
    /// </summary>
    private static void AppendConditions(Condition condition, XmlBuilder builder, ItemList<QueryParameter> parameters, string[] columns, string[] operators, string separator, bool strict) {
      if((condition is CompositeCriteria)) {
        CompositeCriteria composite = (CompositeCriteria)condition;
        AppendConditions(composite.t, builder, parameters, columns, operators, separator, strict);
        AppendConditions(composite.d, builder, parameters, columns, operators, separator, strict);
      } else {
        ComparisonCondition comparison = (ComparisonCondition)condition;
        if((ContainsIgnoreCase(columns, comparison.H.s))) {
          if((ContainsIgnoreCase(operators, comparison.t))) {
            string value = GetConditionValue(comparison, parameters, comparison.t);
            // With a null separator, as the calendar bounds pass, builder.s(0) is called before
            // each value in place of a separator. With a separator, it is appended only once
            // builder.L() is above 0.
            if(separator == null) {
              builder.s(0);
            } else if(builder.L() > 0) {
              builder.XG(separator);
            }
            builder.XG(value);
          } else if(strict) {
            throw ErrorFactory2.A("QueryItemException", "\'{0}\' is not supported for column \'{1}\' in ProviderGoogle.", comparison.t, comparison.H.s);
          }
        } else if(strict) {
          throw ErrorFactory2.A("QueryItemException", "The column {0} is not a searchable column.", comparison.H.s);
        }
      }
    }
    
    /// <summary>
    /// Any OR composite throws immediately, so only AND trees get through. A leaf whose column is
    /// in searchableColumns adds " AND " when builder.L() is above 0, then its own term. A leaf in
    /// unsearchableColumns throws, and a column in neither list contributes nothing. Column and
    /// operator names come from ToString() on H.s and t.
    /// </summary>
    private static void AppendDriveConditions(Condition condition, XmlBuilder builder, ItemList<QueryParameter> parameters, bool isRoot) {
      if((condition is CompositeCriteria)) {
        CompositeCriteria composite = (CompositeCriteria)condition;
        LogicalOperator logicalOperator = composite.Y;
        if((logicalOperator == LogicalOperator.OR)) {
          throw ErrorFactory2.A("QueryItemException", "Google Drive does not support the OR operator.");
        }
        AppendDriveConditions(composite.t, builder, parameters, false);
        AppendDriveConditions(composite.d, builder, parameters, false);
      } else {
        ComparisonCondition comparison = (ComparisonCondition)condition;
        string operatorName = comparison.t.ToString();
        string columnName = comparison.H.s.ToString();
        string[] unsearchableColumns = new string[] { "Formats", "Extension", "CreatedDate", "Size", "Restricted", "Viewed", "ETag", "ParentIsRoot", "ChildIds", "ChildLinks" };
        string[] searchableColumns = new string[] { "Title", "Description", "MIMEType", "ModifiedDate", "Owners", "Folder", "Starred", "Hidden", "Trashed", "ParentIds" };
        string[] titleOperators = new string[] { "like", "=", "not like", "<>", "!=" };
        string[] descriptionOperators = new string[] { "like" };
        string[] mimeTypeOperators = new string[] { "=", "!=", "<>" };
        string[] dateOperators = new string[] { "<=", "<", "=", ">", ">=" };
        string[] trashedOperators = new string[] { "=" };
        string[] starredOperators = new string[] { "=" };
        string[] hiddenOperators = new string[] { "=" };
        string[] parentOperators = new string[] { "in", "not in" };
        string[] ownersOperators = new string[] { "in", "not in" };
        string[] folderOperators = new string[] { "=", "!=", "<>" };
        // The searchable check comes before the per-column operator lists. A listed column with an
        // unlisted operator therefore falls to the final else and throws, after " AND " may
        // already have been appended.
        if((ContainsIgnoreCase(searchableColumns, columnName))) {
          if(builder.L() > 0) {
            builder.XG(" AND ");
          }
          // The first test compares with == against "LIKE" and the others go through
          // OptionMatcher.g. "!=" and "<>" both produce a negated equality.
          if((OptionMatcher.g(columnName, "title")) && ContainsIgnoreCase(titleOperators, operatorName)) {
            if((operatorName == "LIKE")) {
              builder.XG("title contains ");
            } else if((OptionMatcher.g(operatorName, "="))) {
              builder.XG("title = ");
            } else if((OptionMatcher.g(operatorName, "NOT LIKE"))) {
              builder.XG("not title contains ");
            } else if((OptionMatcher.g(operatorName, "!="))) {
              builder.XG("not title = ");
            } else if((OptionMatcher.g(operatorName, "<>"))) {
              builder.XG("not title = ");
            }
            builder.XG(GetQuotedValue(comparison, parameters, operatorName, true));
          } else if((OptionMatcher.g(columnName, "description")) && ContainsIgnoreCase(descriptionOperators, operatorName)) {
            builder.XG("fullText contains ");
            builder.XG(GetQuotedValue(comparison, parameters, operatorName, true));
          } else if((OptionMatcher.g(columnName, "mimetype")) && ContainsIgnoreCase(mimeTypeOperators, operatorName)) {
            if((OptionMatcher.g(operatorName, "="))) {
              builder.XG("mimeType = " + GetQuotedValue(comparison, parameters, operatorName, true));
            } else if((OptionMatcher.g(operatorName, "<>") || OptionMatcher.g(operatorName, "!="))) {
              builder.XG("mimeType != " + GetQuotedValue(comparison, parameters, operatorName, true));
            }
          } else if((OptionMatcher.g(columnName, "modifieddate")) && ContainsIgnoreCase(dateOperators, operatorName)) {
            builder.XG("modifiedDate " + operatorName + " ");
            builder.XG(FormatDriveDate(GetQuotedValue(comparison, parameters, operatorName, true)));
          } else if((OptionMatcher.g(columnName, "trashed") && ContainsIgnoreCase(trashedOperators, operatorName)) || (OptionMatcher.g(columnName, "starred") && ContainsIgnoreCase(starredOperators, operatorName)) || (OptionMatcher.g(columnName, "hidden") && ContainsIgnoreCase(hiddenOperators, operatorName))) {
            if((OptionMatcher.g(operatorName, "="))) {
              builder.XG(columnName.ToLower() + " " + operatorName + " ");
              builder.XG(GetQuotedValue(comparison, parameters, operatorName, false));
            } else if((OptionMatcher.g(operatorName, "<>") || OptionMatcher.g(operatorName, "!="))) {
              builder.XG("not " + columnName.ToLower() + " = ");
              builder.XG(GetQuotedValue(comparison, parameters, operatorName, false));
            }
          } else if((OptionMatcher.g(columnName, "parentIds") && ContainsIgnoreCase(parentOperators, operatorName)) || (OptionMatcher.g(columnName, "owners") && ContainsIgnoreCase(ownersOperators, operatorName))) {
            if((OptionMatcher.g(columnName, "parentIds"))) {
              builder.XG("parents " + operatorName + " ");
            } else {
              builder.XG(columnName.ToLower() + " " + operatorName + " ");
            }
            builder.XG(GetQuotedValue(comparison, parameters, operatorName, true));
          } else if((OptionMatcher.g(columnName, "folder") && ContainsIgnoreCase(folderOperators, operatorName))) {
            string value = GetQuotedValue(comparison, parameters, operatorName, true);
            if((OptionMatcher.g(value, "\'true\'"))) {
              builder.XG("mimeType = \'application/vnd.google-apps.folder\'");
            } else if((OptionMatcher.g(value, "\'false\'"))) {
              builder.XG("mimeType != \'application/vnd.google-apps.folder\'");
            } else {
              throw ErrorFactory2.A("QueryItemException", "The Folder column is type boolean, and requires a value of TRUE or FALSE.");
            }
          } else {
            throw ErrorFactory2.A("QueryItemException", "\'{0}\' is not supported for column \'{1}\' in ProviderGoogle.", operatorName, columnName);
          }
        } else if((ContainsIgnoreCase(unsearchableColumns, columnName))) {
          throw ErrorFactory2.A("QueryItemException", "The column {0} is not a searchable column.", columnName);
        }
      }
    }
    
    /// <summary>
    /// When X.x() holds and parameters is non-null, ConnectionStringCodec.s looks up X.s. If that
    /// parameter has a non-null m, a DataNative token of m.ToString() stands in for the literal, so
    /// bound and inline values are handled the same way. For LIKE, the value is then passed through
    /// StringUtil2.V with "%" and "".
    /// </summary>
    private static string GetConditionValue(ComparisonCondition condition, ItemList<QueryParameter> parameters, string operatorName) {
      ParamToken token = condition.X;
      if((condition.X.x() && parameters != null)) {
        QueryParameter parameter = ConnectionStringCodec.s(parameters, condition.X.s);
        if((parameter != null && parameter.m != null)) {
          TokenKind kind = TokenKind.DataNative;
          token = new ParamToken(parameter.m.ToString(), kind);
        }
      }
      string returnValue;
      returnValue = token.s;
      if((OptionMatcher.g(operatorName, "LIKE"))) {
        returnValue = StringUtil2.V(token.s, "%", "");
      }
      return returnValue;
    }
    
    /// <summary>
    /// Uses the same parameter substitution as GetConditionValue, and also applies the "%" step for
    /// NOT LIKE. A value starting and ending with a single quote goes through OptionMatcher.m with
    /// 1 and Length - 1. The value is then passed through StringUtil2.V for backslashes and then
    /// for single quotes, and finally wrapped in single quotes when quote is true.
    /// </summary>
    private static string GetQuotedValue(ComparisonCondition condition, ItemList<QueryParameter> parameters, string operatorName, bool quote) {
      ParamToken token = condition.X;
      if((condition.X.x() && parameters != null)) {
        QueryParameter parameter = ConnectionStringCodec.s(parameters, condition.X.s);
        if((parameter != null && parameter.m != null)) {
          TokenKind kind = TokenKind.DataNative;
          token = new ParamToken(parameter.m.ToString(), kind);
        }
      }
      string value;
      value = token.s;
      if((OptionMatcher.g(operatorName, "LIKE") || OptionMatcher.g(operatorName, "NOT LIKE"))) {
        value = StringUtil2.V(token.s, "%", "");
      }
      if((value.StartsWith("\'") && value.EndsWith("\'"))) {
        value = OptionMatcher.m(value, 1, (value.Length - 1));
      }
      value = StringUtil2.V(value, "\\", "\\\\");
      value = StringUtil2.V(value, "\'", "\\\'");
      if((quote)) {
        value = "\'" + value + "\'";
      }
      return value;
    }
    
    /// <summary>
    /// Receives the single-quoted value from GetQuotedValue and parses it with DateParser.x. It
    /// returns the date.x text for the pattern "YYYY-MM-DDTHH:mm:ssz" wrapped in single quotes, as
    /// the operand after modifiedDate.
    /// </summary>
    private static string FormatDriveDate(string value) {
      DateParser date = DateParser.x(value, false, true);
      string returnValue = "\'" + date.x("YYYY-MM-DDTHH:mm:ssz") + "\'";
      return returnValue;
    }
    /// <summary>
    /// Returns true at the first element for which OptionMatcher.g(element, value) holds. An empty
    /// array gives false.
    /// </summary>
    private static bool ContainsIgnoreCase(string[] values, string value) {
      bool returnValue = false;
      for(int index = 0; index < values.Length; index++) {
        string candidate = values[index];
        if((OptionMatcher.g(candidate, value))) {
          returnValue = true;
          break;
        }
      }
      
      return returnValue;
    }
    
  }
}
