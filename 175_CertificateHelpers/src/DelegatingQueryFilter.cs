/*
 * Turns a parsed query into filter strings for four named clauses and leaves every other clause to
 * the base DefaultFilter. DelegatingQueryFilter forwards both of its calls to a private
 * MarketoQueryFilter. BuildFilter tries ResolveClause first and falls back to the base filter when
 * the result is null or empty. The Where and SOAPWhere clauses walk the QueryNode tree
 * recursively, checking each AND/OR pairing and collecting one ColumnMap entry per
 * column-and-operator key. Both walks look each column up in lstFields to settle its name and
 * type.
 */
using System;

namespace CertificateHelpers
{
  /// <summary>
  /// Has no behavior of its own, so its keywords and filters are exactly those of
  /// MarketoQueryFilter.
  /// </summary>
  class DelegatingQueryFilter : FilterBase
  {
    public override ItemList<string> GetSupportedKeywords()
    {
      ItemList<string> lstClauses = innerFilter.GetSupportedKeywords();
      return lstClauses;
    }
    public override string BuildFilter(string sClause, QueryContext qyParse)
    {
      string sRet = innerFilter.BuildFilter(sClause, qyParse);
      return sRet;
    }
    private MarketoQueryFilter innerFilter = new MarketoQueryFilter();
  }
  class MarketoQueryFilter : DefaultFilter
  {
    /// <summary>
    /// Keeps the base keywords and adds the four clause names: REST Where, IncludeAttributes,
    /// SOAPWhere, then SOAPIncludeAttributes.
    /// </summary>
    public override ItemList<string> GetSupportedKeywords()
    {
      ItemList<string> lstClauses = base.GetSupportedKeywords();
      lstClauses.Add(WhereClause);
      lstClauses.Add(IncludeAttributesClause);
      lstClauses.Add(SoapWhereClause);
      lstClauses.Add(SoapIncludeAttributesClause);
      return lstClauses;
    }
    public override string BuildFilter(string sClause, QueryContext qyParse)
    {
      string sRet = ResolveClause(sClause, qyParse);
      // ResolveClause returns "" both for clauses it does not handle and for handled clauses that
      // produce nothing, such as a Where with no conditions, so both reach the base filter.
      if (sRet == null || sRet.Length <= 0)
      {
        sRet = base.BuildFilter(sClause, qyParse); 
      }
      return sRet;
    }
    /// <summary>
    /// Tests the clause name with StringHelper.M in the order Where, IncludeAttributes, SOAPWhere,
    /// SOAPIncludeAttributes. Any unmatched clause, and any matched branch that returns nothing,
    /// ends at the final "".
    /// </summary>
    private string ResolveClause(string sClause, QueryContext qyParse)
    {
      ItemList<AttributeBag> lstFields = qyParse.X;
      if (StringHelper.M(sClause, WhereClause))
      {
        ColumnMap htWhere = new ColumnMap();
        // The REST walk uses the node under Q().bfb and tries O().bfb only when the first is
        // missing. The SOAP branch below has no such fallback.
        if (qyParse.e != null && qyParse.e.Q() != null && qyParse.e.Q().bfb != null) this.ParseRestWhere(qyParse.e.Q().bfb, htWhere, qyParse.y, lstFields);
        else
        if (qyParse.e != null && qyParse.e.O() != null && qyParse.e.O().bfb != null) this.ParseRestWhere(qyParse.e.O().bfb, htWhere, qyParse.y, lstFields);
        TextBuilder sbWhere = new TextBuilder();
        KeyEnumerator iEnum = htWhere.G();
        while (iEnum.pg())
        {
          string sKey = (string)iEnum.pU();
          if (sbWhere.w() > 0) sbWhere.mN(";");
          sbWhere.mN(sKey).mN(htWhere.H(sKey));
        }
        if (sbWhere.w() > 0)
          return sbWhere.ToString(); 
      }
      else  
      if (StringHelper.M(sClause, IncludeAttributesClause)) {
        if (qyParse.e != null && qyParse.e.Q() != null && qyParse.e.Q().bez != null)
        {
          // Keys each field's lowercased ColumnName to its index in lstFields, so selected columns
          // are matched without regard to case.
          StringMap<string, int> htFields = new StringMap<string, int>();
          for (int i = 0; i < lstFields.P(); i++)
          {
            htFields.H(lstFields.T(i).GetAttr("ColumnName").ToLower(), i); 
          }
          TextBuilder sbSelect = new TextBuilder();
          ItemList<SelectColumn> lstColumns = qyParse.e.Q().bez;
          for (int i = 0; i < lstColumns.P(); i++)
          {
            // A selected column with no matching field is dropped, and so is one whose field's
            // other:filterOnly passes Text2.e. The rest keep their selection order and are comma
            // separated. Example: selecting Email, Id and Score, where Score is filter-only and Id
            // has no field, gives Email.
            if (htFields.ContainsKey(lstColumns.T(i).V.ToLower())) 
            {
              if (!Text2.e(lstFields.T(htFields.G(lstColumns.T(i).V.ToLower())).GetAttr("other:filterOnly"), false))
              {
                if (sbSelect.w() > 0) sbSelect.mN(",");
                sbSelect.mN(lstColumns.T(i).V);
              }
            }
          }
          // If every selected column was dropped, "*" is returned instead, so this branch never
          // yields "" once a select list exists.
          if (sbSelect.w() == 0) sbSelect.mN("*");
          return sbSelect.ToString();
        }
      } 
      else if (StringHelper.M(sClause, SoapWhereClause)) {
        ColumnMap htWhere = new ColumnMap();
        if (qyParse.e != null && qyParse.e.Q() != null && qyParse.e.Q().bfb != null)
          this.ParseSoapWhere(qyParse.e.Q().bfb, htWhere, qyParse.y, lstFields);
        TextBuilder sbWhere = new TextBuilder();
        KeyEnumerator iEnum = htWhere.G();
        while (iEnum.pg())
        {
          string sKey = (string)iEnum.pU();
          if (sbWhere.w() > 0) sbWhere.mN(";");
          sbWhere.mN(sKey).mN(htWhere.H(sKey));
        }
        if (sbWhere.w() > 0)
          return sbWhere.ToString();
      }
      else if (StringHelper.M(sClause, SoapIncludeAttributesClause)) {
        // Keeps every selected column, with no field lookup or filter-only check, and separates
        // them with ';' rather than ','.
        if (qyParse.e != null && qyParse.e.Q() != null && qyParse.e.Q().bez != null)
        {
          TextBuilder sbSelect = new TextBuilder();
          ItemList<SelectColumn> lstColumns = qyParse.e.Q().bez;
          for (int i = 0; i < lstColumns.P(); i++)
          {
            if (i > 0) sbSelect.mN(";");
            sbSelect.mN(lstColumns.T(i).V);
          }
          return sbSelect.ToString();
        }
      }
      return "";
    }
    /// <summary>
    /// Walks depth first. At a LogicalNode it first handles the e side, then checks the operator's
    /// pairing, then handles the B side. Keys are therefore added in that order, and an error
    /// inside the e subtree is raised before this node's check.
    /// </summary>
    private void ParseRestWhere(QueryNode fdParentNode, ColumnMap aWhereSettings, ItemList<QueryParameter> lstAttr, ItemList<AttributeBag> lstFields)
    {
      if (fdParentNode == null) return;
      //  Are we in a logical operator node?
      if (fdParentNode is LogicalNode)
      {
        LogicalNode fdLogOperator = (LogicalNode)fdParentNode;
        //  Process the left node first
        this.ParseRestWhere(fdLogOperator.e, aWhereSettings, lstAttr, lstFields);
        //  Drill down to the leaf nodes on both sides to find the columns being combined.
        QueryNode leftNode = fdLogOperator.e;
        #region While unknowned node is an Operation Drill Down
        // The loop stops at the first node that is not a LogicalNode, and that node must be a
        // ConditionNode or the cast throws.
        while (leftNode is LogicalNode)
        {
          leftNode = ((LogicalNode)leftNode).B;
        }
        string sLeftColumn = ((ConditionNode)leftNode).b.A;
        #endregion
        //  Same for the right side... but this will find the leaf nodes
        QueryNode rightNode = fdLogOperator.B;
        #region While unknowned node is an Operation Drill Down
        while (rightNode is LogicalNode)
        {
          rightNode = ((LogicalNode)rightNode).e;
        }
        string sRightColumn = ((ConditionNode)rightNode).b.A;
        #endregion
        switch (fdLogOperator.h) {
          case LogicalOperator.AND:
            //  An AND on the same column fails when both operators are the same or either one is an equality.
            if (sLeftColumn.ToLower().Equals(sRightColumn.ToLower())) {
              string leftOperator = ((ConditionNode)leftNode).bfp;
              string rightOperator = ((ConditionNode)rightNode).bfp;
              if (leftOperator.Equals(rightOperator) || leftOperator.Equals("=") || rightOperator.Equals("="))
                throw new MarketoException2("MarketoQueryItemImpl", "Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + sLeftColumn + " AND " + sRightColumn);
            }
            break;
          // Because names are lowercased first, Col = 1 OR col = 2 passes.
          case LogicalOperator.OR:
            //  If the left and right columns don't match throw it as we can't do OR...ie Col1=1 OR Col2=2 which Marketo doesn't supply.
            if (!sLeftColumn.ToLower().Equals(sRightColumn.ToLower())) throw new MarketoException2("MarketoQueryItemImpl", "Invalid use of OR operator.  An OR cannot be performed on different columns: " + sLeftColumn + " OR " + sRightColumn);
            break;
          default:
            throw new MarketoException2("MarketoQueryItemImpl", "Invalid logical operator.  Only the AND and OR operators are supported.");
        }
        //  Process the right node
        this.ParseRestWhere(fdLogOperator.B, aWhereSettings, lstAttr, lstFields);
      } else {
        //  This isn't a logOp ... it is a matching operation comparing column with value
        ConditionNode fdCompareOp = (ConditionNode)fdParentNode;
        // If no field in lstFields matches, the name stays as written in the condition, the type
        // stays "string", and no filterable check is made.
        string sCompName = fdCompareOp.b.A;
        string sColXPath = "";

        #region Walk down attributes to find the compName
        string sCompType = "string";
        bool b_cRequired = false;
        ItemEnumerator<AttributeBag> fieldEnum = lstFields.H();
        try {
          while (fieldEnum.MoveNext()) {
            AttributeBag fIter = fieldEnum.Current;
            string sFieldName = fIter.GetAttr("ColumnName");
            // Only the first matching field is used, because the break ends the search.
            if (StringHelper.M(sFieldName, sCompName)) {
              // A matched field is rejected for REST filtering unless its other:Filterable passes
              // Text2.e with a default of false.
              if (!Text2.e(fIter.GetAttr("other:Filterable"), false)) { throw new MarketoException2("MarketoQueryItemImpl", "The Marketo API does not support filtering results on " + sCompName + "."); }
              sColXPath = Text2.G(fIter.GetAttr("other:xPath"), "");
              sColXPath = StringHelper.j(sColXPath, sColXPath.IndexOf('/') > 0 ? sColXPath.LastIndexOf('/') : 0);
              // A non-empty value derived from other:xPath replaces the compared name. Otherwise
              // the field's own ColumnName spelling is used, and that name is what the section key
              // is built from.
              if (sColXPath.Length > 0) {
                sCompName = sColXPath;
              } else {
                sCompName = sFieldName;
              }
              sCompType = fIter.GetAttr("DataType").ToLower();
              b_cRequired = Text2.e(fIter.GetAttr("Required"), false);
              break;
            }
          }
        } finally {
          // Disposes the enumerator even when the filterable check throws partway through the
          // search.
          if (fieldEnum != null) ((IDisposable)fieldEnum).Dispose();
        }
        #endregion

        #region Check the operator.  Only = and IN are supported, plus > and >= on the activity date.
        string sCompOp = fdCompareOp.bfp;
        // The name tested here is the one after the field lookup, compared in lower case. Example:
        // ActivityDate > d passes, ActivityDate < d throws, Email = x and Email in (...) pass, and
        // Email != x throws.
        if (!sCompName.ToLower().Equals("activitydate") || (!sCompOp.Equals(">") && !sCompOp.Equals(">="))) {
          if (!sCompOp.Equals("=") && !sCompOp.ToUpper().Equals("IN"))
            throw new MarketoException2("MarketoQueryItemImpl", "Invalid condition (" + sCompOp + ") for: " + sCompName + ".");
        }
        #endregion

        string sCompVal;
        // Datetime fields go through format_datetime so that an unparsable value raises an error
        // quoting it. Other types use SqlValueResolver.ResolveString directly.
        if (sCompType.Equals("datetime")) sCompVal = format_datetime(fdCompareOp, lstAttr);
        else sCompVal = SqlValueResolver.ResolveString(fdCompareOp, lstAttr);

        // IN is rewritten as "=" after its value is passed through Text2.c for each of ( ) ' and
        // ". As a result, Col IN (...) and Col = x share the key Col[=].
        if (sCompOp.ToUpper().Equals("IN")) {
          sCompVal = Text2.c(sCompVal, "(", "");
          sCompVal = Text2.c(sCompVal, ")", "");
          sCompVal = Text2.c(sCompVal, "'", "");
          sCompVal = Text2.c(sCompVal, "\"", "");
          sCompOp = "=";
        }

        // Keys look like Email[=] or activityDate[>=]. A compared name of cookies, in any case, is
        // keyed as cookie.
        string sSectionKey = sCompName;
        if (sSectionKey.ToLower().Equals("cookies"))
          sSectionKey = "cookie";
        sSectionKey = sSectionKey + '[' + sCompOp + ']';
        // A repeated key keeps a single entry: the earlier value, a comma, then the new value.
        // Example: Col = 1 OR Col = 2 resolving to 1 and 2 gives Col[=] with "1,2".
        if (aWhereSettings.ContainsKey(sSectionKey)) {
          string sSectionAnd = (string)aWhereSettings.H(sSectionKey);
          aWhereSettings.R(sSectionKey);
          aWhereSettings.k(sSectionKey, sSectionAnd + "," + sCompVal);
        }
        else {
          aWhereSettings.k(sSectionKey, sCompVal);
        }
      }
    }
    /// <summary>
    /// Uses the same walk and AND/OR checks as ParseRestWhere, but has no filterable check and no
    /// operator restriction, and builds keys differently.
    /// </summary>
    private void ParseSoapWhere(QueryNode fdParentNode, ColumnMap aWhereSettings, ItemList<QueryParameter> lstAttr, ItemList<AttributeBag> lstFields)
    {
      if (fdParentNode == null) return;
      //  Are we in a logical operator node?
      if (fdParentNode is LogicalNode)
      {
        LogicalNode fdLogOperator = (LogicalNode)fdParentNode;
        //  Process the left node first
        this.ParseSoapWhere(fdLogOperator.e, aWhereSettings, lstAttr, lstFields);
        //  Drill down to the leaf nodes on both sides to find the columns being combined.
        QueryNode leftNode = fdLogOperator.e;
        #region While unknowned node is an Operation Drill Down
        while (leftNode is LogicalNode)
        {
          leftNode = ((LogicalNode)leftNode).B;
        }
        string sLeftColumn = ((ConditionNode)leftNode).b.A;
        #endregion
        //  Same for the right side... but this will find the leaf nodes
        QueryNode rightNode = fdLogOperator.B;
        #region While unknowned node is an Operation Drill Down
        while (rightNode is LogicalNode)
        {
          rightNode = ((LogicalNode)rightNode).e;
        }
        string sRightColumn = ((ConditionNode)rightNode).b.A;
        #endregion
        switch (fdLogOperator.h) {
          case LogicalOperator.AND:
            //  An AND on the same column fails when both operators are the same or either one is an equality.
            if (sLeftColumn.ToLower().Equals(sRightColumn.ToLower())) {
              string leftOperator = ((ConditionNode)leftNode).bfp;
              string rightOperator = ((ConditionNode)rightNode).bfp;
              if (leftOperator.Equals(rightOperator) || leftOperator.Equals("=") || rightOperator.Equals("="))
                throw new MarketoException2("MarketoQueryItemImpl", "Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + sLeftColumn + " AND " + sRightColumn);
            }
            break;
          case LogicalOperator.OR:
            //  If the left and right columns don't match throw it as we can't do OR...ie Col1=1 OR Col2=2 which Marketo doesn't supply.
            if (!sLeftColumn.ToLower().Equals(sRightColumn.ToLower())) throw new MarketoException2("MarketoQueryItemImpl", "Invalid use of OR operator.  An OR cannot be performed on different columns: " + sLeftColumn + " OR " + sRightColumn);
            break;
          default:
            throw new MarketoException2("MarketoQueryItemImpl", "Invalid logical operator.  Only the AND and OR operators are supported.");
        }
        //  Process the right node
        this.ParseSoapWhere(fdLogOperator.B, aWhereSettings, lstAttr, lstFields);
      } else {
        //  This isn't a logOp ... it is a matching operation comparing column with value
        ConditionNode fdCompareOp = (ConditionNode)fdParentNode;
        string sCompName = fdCompareOp.b.A;
        string sColXPath = "";

        #region Walk down attributes to find the compName
        string sCompType = "string";
        bool b_cRequired = false;
        ItemEnumerator<AttributeBag> fieldEnum = lstFields.H();
        try {
          while (fieldEnum.MoveNext()) {
            AttributeBag fIter = fieldEnum.Current;
            string sFieldName = fIter.GetAttr("ColumnName");
            // There is no other:Filterable check here, so any matched field may be filtered.
            if (StringHelper.M(sFieldName, sCompName)) {
              sColXPath = Text2.G(fIter.GetAttr("other:xPath"), "");
              sColXPath = StringHelper.j(sColXPath, sColXPath.IndexOf('/') > 0 ? sColXPath.LastIndexOf('/') : 0);
              if (sColXPath.Length > 0) {
                sCompName = sColXPath;
              } else {
                sCompName = sFieldName;
              }
              sCompType = fIter.GetAttr("DataType").ToLower();
              b_cRequired = Text2.e(fIter.GetAttr("Required"), false);
              break;
            }
          }
        } finally {
          if (fieldEnum != null) ((IDisposable)fieldEnum).Dispose();
        }
        #endregion

        #region Map the operator.  Anything unrecognized is treated as equality.
        // Matching is exact, so "=", "IN", lowercase "like" and any other operator all become
        // <EQ>.
        string sCompOp = fdCompareOp.bfp;
        if (sCompOp.Equals("!=")) 
          sCompOp = "<NE>";
        else if (sCompOp.Equals("<")) 
          sCompOp = "<LT>";
        else if (sCompOp.Equals("<=")) 
          sCompOp = "<LE>";
        else if (sCompOp.Equals(">")) 
          sCompOp = "<GT>";
        else if (sCompOp.Equals(">=")) 
          sCompOp = "<GE>";
        else if (sCompOp.Equals("LIKE"))
          sCompOp = "<LIKE>";
        else 
          sCompOp = "<EQ>";
        #endregion

        string sCompVal;
        // Names ending in UpdatedAt or CreatedAt are matched case-sensitively and formatted as
        // dates even when the field type is not datetime or no field matched.
        if (sCompType.Equals("datetime") ||
            sCompName.EndsWith("UpdatedAt") ||
            sCompName.EndsWith("CreatedAt") ) sCompVal = format_datetime(fdCompareOp, lstAttr);
        else sCompVal = SqlValueResolver.ResolveString(fdCompareOp, lstAttr);

        // The tag follows the name directly, giving keys such as Email<EQ> or updatedAt<GE>.
        string sSectionKey = sCompName + sCompOp;

        // Repeated keys join their values with '|' instead of ','. Example: Email = a OR Email = b
        // gives Email<EQ> with "a|b".
        if (aWhereSettings.ContainsKey(sSectionKey))
        {
          string sSectionAnd = (string)aWhereSettings.H(sSectionKey);
          aWhereSettings.R(sSectionKey);
          aWhereSettings.k(sSectionKey, sSectionAnd + "|" + sCompVal);
        }
        else
        {
          aWhereSettings.k(sSectionKey, sCompVal); 
        }
      }
    }

    /// <summary>
    /// Resolves the condition's value as text and parses it with DateParser.c. A MarketoException2
    /// from parsing is replaced by one that quotes the bad text. The text returned by tt("") on the
    /// parsed value is the result.
    /// </summary>
    private static string format_datetime(ConditionNode fdOp, ItemList<QueryParameter> lstAttr) {
      string swDate = SqlValueResolver.ResolveString(fdOp, lstAttr);
      DateParser edt = null;
      try {
        edt = DateParser.c(swDate);
      }
      catch (MarketoException2) {
        throw new MarketoException2("MarketoQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + swDate + ")");
      }
      string sWhereDtarg = edt.tt("");
      return sWhereDtarg;
    }
    /// <summary>
    /// These clause names are offered by GetSupportedKeywords and checked by ResolveClause. The
    /// SOAP pair selects the SOAP tree walk and the ';'-separated column list.
    /// </summary>
    private static string WhereClause = "Where";
    private static string IncludeAttributesClause = "IncludeAttributes";

    private static string SoapWhereClause = "SOAPWhere";
    private static string SoapIncludeAttributesClause = "SOAPIncludeAttributes";

  }
}
