/*
 * Turns the query held in the AV context into text fragments chosen by key: comma lists for select
 * and order-by, criteria XML in a quer: or b: prefixed form picked from the CRMVersion setting,
 * and FetchXML attribute, order and filter elements for the main table or a join. It answers each
 * key through ResolveValue and falls back to base.It when that result is null or empty. Column
 * metadata entries (BTA items read with tY on keys such as ColumnName, internalcolumnname,
 * originalname and datasourcedatatype) decide which names and types are written, and
 * GetAttributeName trims reference-type suffixes from every name. The tableAliases field is set by
 * several branches and read by ResolveAlias and RemoveJoinConditions, so it carries over from one
 * call to the next. IsJoinCondition stores matched join comparisons on the join objects, and the
 * join criteria keys read them from there.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;

namespace ralriRen {
  class BST : xf {
    /// <summary>
    /// Key names that ResolveValue compares the requested key against. Only the first three are
    /// added to the list NK returns. The JOIN_QUERY key has no field and is matched as a literal.
    /// </summary>
    private static String OrderByKey = "MSCRMOrderBy";
    private static String SelectKey = "MSCRMSelect";
    private static String QueryKey = "MSCRMQuery";
    private static String FetchXmlKey = "FetchXML";
    private static String JoinTypeKey = "JoinType";
    private static String JoinCriteriaLeftKey = "JOIN_CRITERIA_LEFT";
    private static String JoinCriteriaRightKey = "JOIN_CRITERIA_RIGHT";
    private static String AggregateKey = "AGGREGATE";
    /// <summary>
    /// Assigned from context.m.q().O in the FetchXML, JOIN_QUERY and join criteria branches and
    /// never cleared. ResolveAlias maps names only while it is non-null. RemoveJoinConditions
    /// passes it to IsJoinCondition. A branch that reads it before assigning it sees whatever an
    /// earlier call left.
    /// </summary>
    private BEf<String, String> tableAliases;
    public BST()
      : base() {

    }

    /// <summary>
    /// Adds the three MSCRM keys to the BET returned by base.NK and returns that same instance, so
    /// the base list itself gains the entries.
    /// </summary>
    public override BET<String> NK() {
      BET<String> a = base.NK();
      a.Add(OrderByKey);
      a.Add(SelectKey);
      a.Add(QueryKey);
      BET<String> n = a;
      return n;
    }

    /// <summary>
    /// ResolveValue is asked first. A null or empty string counts as unresolved and hands the key
    /// to base.It. Example: JoinType with no joins makes ResolveValue return an empty string, so
    /// base.It supplies the answer.
    /// </summary>
    public override String It(String key, AV context) {
      String c = ResolveValue(key, context);
      String d;
      Boolean e = ((c != null) && (c.Length > 0));
      if (!e) {
        c = base.It(key, context);
      }
      d = c;
      return d;
    }

    /// <summary>
    /// Dispatches on the key to one branch per key. Each branch reads context.m and the column
    /// metadata and builds its text. A branch that produces nothing falls through to the empty
    /// string at the end. Every exception raised inside, including the QueryItemImplException ones
    /// created through Bni.i, is rethrown as a BYA made from BYn.On(ex).
    /// </summary>
    private String ResolveValue(String key, AV context) {
      BET<BTA> columns;
      String result;
      nw field;
      BTA column;
      String[] dataTypes;
      String[] names;
      Boolean useCrm4Schema;
      String version;
      BET<SY> orderItems;
      SY orderItem;
      String direction;
      BEA criteria;
      String filters;
      String orders;
      BEA selectBuilder;
      BEA filterBuilder;
      Boolean isAggregate;
      Boolean mapValues;
      Boolean useCrm4Services;
      Int32 aggregateCount;
      Boolean isCrm4;
      Boolean[] allAttributes;
      String tableName;
      String orderColumn;
      String mainTable;
      BET<SC> joins;
      SC join;
      nZ joinCondition;
      String attributes;
      String leftColumn;
      String rightColumn;
      String mainTableName;
      String joinTable;
      String joinColumn;
      String mainColumn;
      BET<BTA> joinColumns;
      Boolean found;
      BET<BTA> mainColumns;
      Int32 aliasIndex;
      Si function;
      nw argument;
      String fieldName;
      String columnName;
      String aggregate;
      String distinct;
      String alias;
      BEV<nw> fieldEnum;
      BEV<BTA> columnEnum;
      BEV<SY> orderEnum;
      BEV<SC> joinEnum;
      try {
        // Main-table column metadata. The Select, OrderBy, Query and FetchXML branches match
        // against it, while the join branches fetch per-table lists through context.g.c instead.
        columns = context.l;
        // Builds a comma list from the select fields. Each field uses the first column whose
        // ColumnName matches its D through BoE.QJ, and every originalname part of that column goes
        // through GetAttributeName together with the datasourcedatatype part at the same index.
        // Example: two fields whose columns have originalname name and revenue give name,revenue.
        if (BEM.e(key, SelectKey)) {
          result = "";
          if ((context.m != null) && (context.m.q() != null) && (context.m.q().j != null)) {
            fieldEnum = context.m.q().j.x();
            try {
              while (fieldEnum.MoveNext()) {
                field = fieldEnum.get_Current();
                columnEnum = columns.x();
                try {
                  while (columnEnum.MoveNext()) {
                    column = columnEnum.get_Current();
                    if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), field.D)) {
                      // A matched column for which BYn.kj holds on its data type adds nothing, yet
                      // it still ends the search for that field, because the break below sits
                      // outside this test.
                      if (BYn.kj(column.tY("datasourcedatatype")) == false) {
                        dataTypes = BYn.SO(column.tY("datasourcedatatype"), BnH.D);
                        names = BYn.SO(column.tY("originalname"), BnH.D);
                        {
                          Int32 index = 0;
                          // names and dataTypes are indexed together, so a column is expected to
                          // have at least as many datasourcedatatype parts as originalname parts.
                          while ((index < names.Length)) {
                            // A comma goes before every entry except the very first of the whole
                            // result, so separators fall both between fields and between parts of
                            // one combined column.
                            if ((result != "")) {
                              result += ",";
                            }
                            result += GetAttributeName(names[index], dataTypes[index]);
                            index += 1;
                          }
                        }
                      }
                      // Only the first matching column is used, so a later entry with the same
                      // ColumnName never contributes.
                      break;
                    }
                  }
                }
                finally {
                  if ((columnEnum != null)) {
                     columnEnum.Dispose();
                  }
                }
              }
            }
            finally {
              if ((fieldEnum != null)) {
                 fieldEnum.Dispose();
              }
            }
          }
          return result;
        }
        else if (BEM.e(key, OrderByKey)) {
          result = "";
          if ((context.m.bfq != null) && (context.m.bfq.bfh != null)) {
            orderItems = context.m.bfq.bfh;
            orderEnum = orderItems.x();
            try {
              while (orderEnum.MoveNext()) {
                orderItem = orderEnum.get_Current();
                columnEnum = columns.x();
                try {
                  while (columnEnum.MoveNext()) {
                    column = columnEnum.get_Current();
                    if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), orderItem.V)) {
                      if (BYn.kj(column.tY("datasourcedatatype")) == false) {
                        dataTypes = BYn.SO(column.tY("datasourcedatatype"), BnH.D);
                        names = BYn.SO(column.tY("originalname"), BnH.D);
                        // Reset for each matched item so one item's direction cannot carry into
                        // the next. An item whose M is neither nk.noe nor nk.nof gets no suffix.
                        direction = "";
                        if (orderItem.M == nk.noe) {
                          direction = " desc";
                        }
                        if (orderItem.M == nk.nof) {
                          direction = " asc";
                        }
                        {
                          Int32 index = 0;
                          while ((index < names.Length)) {
                            if ((result != "")) {
                              result += ",";
                            }
                            result = ((result + GetAttributeName(names[index], dataTypes[index])) + direction);
                            index += 1;
                          }
                        }
                      }
                      break;
                    }
                  }
                }
                finally {
                  if ((columnEnum != null)) {
                     columnEnum.Dispose();
                  }
                }
              }
            }
            finally {
              if ((orderEnum != null)) {
                 orderEnum.Dispose();
              }
            }
          }
          return result;
        }
        else if (BEM.e(key, QueryKey)) {
          criteria = new BEA();
          if ((context.m.bfq is Sl) && (context.m.bfq.bff != null)) {
            // The quer: markup is chosen when the version (default CRM2011, spaces removed) is
            // CRM4.0 or CRM4.0IFD, when BYn.kj holds for it, or when it is CRM2011 and
            // crm4.0services is set. Example: CRM 4.0 becomes CRM4.0 and selects quer: markup.
            // CRM2011 without the services flag selects b: markup.
            useCrm4Schema = false;
            // mapValues is passed down to AppendCondition, where it decides whether values go
            // through BnH.n and whether statuscode comparisons are rejected.
            mapValues = BYn.Sr(context.t.z(BnP.q), true);
            version = BYn.Sd(context.t.z("CRMVersion"), "CRM2011").Replace(" ", "");
            useCrm4Services = BYn.Sr(context.t.z("crm4.0services"), false);
            if (BYn.kj(version) || BEM.e(version, "CRM4.0") || BEM.e(version, "CRM4.0IFD") || (BEM.e(version, "CRM2011") && useCrm4Services))
            {
              useCrm4Schema = true;
            }
            // isRoot is true only for this top call, so only the outermost element becomes the
            // Criteria wrapper and nested nodes get filter elements.
            AppendCriteria(context.m.bfq.bff, criteria, context.a, columns, context.m.q().j, true, useCrm4Schema, mapValues);
            result = criteria.ToString();
            return result;
          }
        }
        else if (BEM.e(key, FetchXmlKey)) {
          filters = "";
          orders = "";
          selectBuilder = new BEA();
          filterBuilder = new BEA();
          isAggregate = false;
          aggregateCount = 0;
          if (context.m.q().j != null) {
            fieldEnum = context.m.q().j.x();
            try {
              while (fieldEnum.MoveNext()) {
                field = fieldEnum.get_Current();
                if ((field is Si) && (context.t.bau.A(((Si)(field))) == true)) {
                  isAggregate = true;
                  aggregateCount = (aggregateCount + 1);
                }
              }
            }
            finally {
              if ((fieldEnum != null)) {
                 fieldEnum.Dispose();
              }
            }
          }
          if (((context.m.bfq.bfi != null) && (context.m.bfq.bfi.y() > 0)))
          {
            isAggregate = true;
          }
          isCrm4 = false;
          version = BYn.Sd(context.t.z("CRMVersion"), "CRM2011");
          // The version is compared lower-cased with spaces removed, so CRM 4.0, crm4.0 and CRM4.0
          // all turn on the CRM 4.0 rules, as do CRM4.0IFD and its variants.
          if ((version.ToLower().Replace(" ", "").Equals("CRM4.0".ToLower()) || version.ToLower().Replace(" ", "").Equals("CRM4.0IFD".ToLower())))
          {
            isCrm4 = true;
          }
          // Under the CRM 4.0 versions an aggregate query may not use bfi entries, and it may not
          // count more than one function. Either case throws before any output is built. Example:
          // two counted functions throw under CRM4.0IFD but pass under CRM2011.
          if ((isCrm4 && isAggregate)) {
            if ((context.m.bfq.bfi != null) && (context.m.bfq.bfi.y() > 0))
            {
              throw Bni.i("QueryItemImplException", "GROUP BY in the query is not supported by CRM 4.0.");
            }
            if ((aggregateCount > 1))
            {
              throw Bni.i("QueryItemImplException", "CRM 4.0 does not support more than one aggregate function.");
            }
          }
          if ((context.m.q().j != null)) {
            // A one-element array used as an out flag shared with AppendSelectAttribute and its
            // recursion. Once all-attributes has been written the flag is raised, and this loop
            // stops, so fields after a * are not written.
            allAttributes = new Boolean[1];
            // Assigned before the select fields are processed because AppendSelectAttribute
            // resolves dotted names through ResolveAlias, which reads this field.
            tableAliases = context.m.q().O;
            fieldEnum = context.m.q().j.x();
            try {
              while (fieldEnum.MoveNext()) {
                field = fieldEnum.get_Current();
                AppendSelectAttribute(field, context, selectBuilder, columns, isCrm4, isAggregate, allAttributes);
                if (allAttributes[0] == true) {
                  break;
                }
              }
            }
            finally {
              if ((fieldEnum != null)) {
                 fieldEnum.Dispose();
              }
            }
          }
          mapValues = BYn.Sr(context.t.z(BnP.q), true);
          // The filter's table name is the tableAliases entry for bfe, or bfe itself when BYn.kj
          // holds for that entry. AppendFetchFilter keeps a dotted column reference only when its
          // prefix matches this name.
          if (((context.m != null) && (context.m.q() != null) && (context.m.q().bff != null))) {
            tableAliases = context.m.q().O;
            tableName = tableAliases.c(context.m.bfq.bfe);
            if ((BYn.kj(tableName) == true))
            {
              tableName = context.m.bfq.bfe;
            }
            AppendFetchFilter(context.m.q().bff, filterBuilder, context.a, columns, context.m.q().j, ("    "), mapValues, tableName);
            // The outer filter element is added only when filterBuilder.g() is positive, so a
            // WHERE tree whose comparisons all target other tables or unknown columns leaves no
            // empty filter element.
            if ((filterBuilder.g() > 0))
            {
              filters += "    <filter>\r\n";
              filters += filterBuilder.ToString();
              filters += "    </filter>\r\n";
            }
          }
          if ((context.m.bfq != null) && (context.m.bfq.bfh != null))
          {
            orderItems = context.m.bfq.bfh;
            orderEnum = orderItems.x();
            try {
              while (orderEnum.MoveNext()) {
                orderItem = orderEnum.get_Current();
                orderColumn = orderItem.V.ToLower();
                mainTable = context.m.bfq.bfe.ToLower();
                // When joins exist, order items that lack the main table prefix are skipped here
                // and left to the JOIN_QUERY key. Example: with main table account, account.name
                // is matched as name, and contact.fullname is skipped.
                if ((context.m.bfq.bfj != null) && (context.m.bfq.bfj.y() != 0) && orderColumn.StartsWith((mainTable + ".")) == false)
                {
                  continue;
                }
                if (orderColumn.StartsWith((mainTable + ".")) == true) {
                  orderColumn = BYn.Cf(orderColumn, (mainTable + "."), "");
                }
                columnEnum = columns.x();
                try {
                  while ((columnEnum.MoveNext() == true)) {
                    column = columnEnum.get_Current();
                    if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), orderColumn)) {
                      names = BYn.SO(column.tY("internalcolumnname"), BnH.D);
                      dataTypes = BYn.SO(column.tY("datasourcedatatype"), BnH.D);
                      {
                        Int32 index = 0;
                        while ((index < names.Length)) {
                          // An aggregate query orders by alias instead of attribute. Group-by
                          // attributes written by AppendSelectAttribute carry an alias equal to
                          // their attribute name, so those orders line up. Every part is named
                          // with the data type at index 0, and descending is true only for nk.noe.
                          if ((isAggregate == true))
                          {
                            orders += BYn.SJ("    <order alias=\"{0}\" descending=\"{1}\"/>\r\n", new String[] {
                              GetAttributeName(names[index], dataTypes[0]),
                              ((orderItem.M == nk.noe) ? ("true") : ("false"))
                            });
                          }
                          else
                          {
                            orders += BYn.SJ("    <order attribute=\"{0}\" descending=\"{1}\"/>\r\n", new String[] {
                              GetAttributeName(names[index], dataTypes[0]),
                              ((orderItem.M == nk.noe) ? ("true") : ("false"))
                            });
                          }
                          index += 1;
                        }
                      }
                      break;
                    }
                  }
                }
                finally {
                  if ((columnEnum != null)) {
                     columnEnum.Dispose();
                  }
                }
              }
            }
            finally {
              if ((orderEnum != null)) {
                 orderEnum.Dispose();
              }
            }
          }
          result = (((selectBuilder.ToString() + orders) + filters));
          return result;
        }
        else if (BEM.e(key, "JOIN_QUERY")) {
          attributes = "";
          filters = "";
          orders = "";
          isAggregate = false;
          if ((context.m.q().j != null)) {
            fieldEnum = context.m.q().j.x();
            try {
              while (fieldEnum.MoveNext()) {
                field = fieldEnum.get_Current();
                if ((field is Si) && (context.t.bau.A(((Si)(field))) == true))
                {
                  isAggregate = true;
                  break;
                }
              }
            }
            finally {
              if ((fieldEnum != null)) {
                 fieldEnum.Dispose();
              }
            }
          }
          if (((context.m.bfq != null) && (context.m.bfq.bfj != null))) {
            joins = context.m.bfq.bfj;
            joinEnum = joins.x();
            try {
              while (joinEnum.MoveNext()) {
                join = joinEnum.get_Current();
                // join.R is cast to nZ, so each join is expected to already hold its comparison at
                // this point.
                joinCondition = ((nZ)(join.R));
                // Both sides are alias-resolved and lower-cased, then assigned by prefix,
                // whichever way round they were written. Example: with main table account and join
                // table contact, contact.parentcustomerid = account.accountid and its reverse both
                // give joinColumn parentcustomerid and mainColumn accountid. If neither
                // arrangement fits, both names stay empty for the checks below.
                leftColumn = ResolveAlias(joinCondition.J.c).ToLower();
                rightColumn = ResolveAlias(joinCondition.b.c).ToLower();
                mainTableName = context.m.bfq.bfe.ToLower();
                joinTable = join.w.ToLower();
                joinColumn = "";
                mainColumn = "";
                if (leftColumn.StartsWith((joinTable + ".")) && rightColumn.StartsWith((mainTableName + ".")))
                {
                  joinColumn = leftColumn.Replace((joinTable + "."), "");
                  mainColumn = rightColumn.Replace((mainTableName + "."), "");
                }
                else if (rightColumn.StartsWith((joinTable + ".")) && leftColumn.StartsWith((mainTableName + ".")))
                {
                  joinColumn = rightColumn.Replace((joinTable + "."), "");
                  mainColumn = leftColumn.Replace((mainTableName + "."), "");
                }
                // The join-side column must exist in the join table's metadata from context.g.c,
                // and the main-side column in the main table's. Otherwise a QueryItemImplException
                // naming the column and the table is thrown. This check runs for every join before
                // any output is built.
                joinColumns = context.g.c(joinTable);
                found = false;
                columnEnum = joinColumns.x();
                try {
                  while (columnEnum.MoveNext()) {
                    column = columnEnum.get_Current();
                    if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), joinColumn))
                    {
                      found = true;
                      break;
                    }
                  }
                }
                finally {
                  if ((columnEnum != null)) {
                     columnEnum.Dispose();
                  }
                }
                if ((found == false))
                {
                  throw Bni.i("QueryItemImplException", "The column {0} does not belong to the table {1}.", new Object[] {
                    joinColumn,
                    joinTable
                  });
                }
                found = false;
                mainColumns = context.g.c(mainTableName);
                columnEnum = mainColumns.x();
                try {
                  while (columnEnum.MoveNext()) {
                    column = columnEnum.get_Current();
                    if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), mainColumn))
                    {
                      found = true;
                      break;
                    }
                  }
                }
                finally {
                  if ((columnEnum != null)) {
                     columnEnum.Dispose();
                  }
                }
                if ((found == false))
                {
                  throw Bni.i("QueryItemImplException", "The column {0} does not belong to the table {1}.", new Object[] {
                    mainColumn,
                    mainTableName
                  });
                }
              }
            }
            finally {
              if ((joinEnum != null)) {
                 joinEnum.Dispose();
              }
            }
          }
          // A single counter that numbers generated group-by aliases across all joins and fields.
          // Example: two plain fields with D name and no A give nameAlias0 and nameAlias1.
          aliasIndex = 0;
          filterBuilder = new BEA();
          if ((context.m.bfq != null) && (context.m.bfq.bfj != null))
          {
            joins = context.m.bfq.bfj;
            joinEnum = joins.x();
            try {
              while (joinEnum.MoveNext()) {
                join = joinEnum.get_Current();
                joinColumns = context.g.c(join.w.ToLower());
                // A select list made only of * writes all-attributes for each join. Otherwise only
                // fields whose resolved name starts with this join table and a dot are written,
                // and the rest are skipped with continue.
                if ((context.m.q().j.y() == 1) && "*".Equals(context.m.q().j.q(0).D)) {
                  attributes += "      <all-attributes/>\r\n";
                }
                else 
                {
                  fieldEnum = context.m.q().j.x();
                  try {
                    while (fieldEnum.MoveNext()) {
                      field = fieldEnum.get_Current();
                      fieldName = "";
                      columnName = "";
                      // A function is used only when context.t.bau.A accepts it. It must take
                      // exactly one argument, or the branch throws. An argument that is not an nw
                      // is skipped. The field name then comes from that argument, while other
                      // functions are skipped entirely.
                      if ((field is Si)) {
                        function = ((Si)(field));
                        if (context.t.bau.A(function))
                        {
                          if (function.g.g() != 1)
                          {
                            throw Bni.i("QueryItemImplException", "The count of the parameters must be 1.");
                          }
                          if ((!(function.g.n(0) is nw)))
                          {
                            continue;
                          }
                          argument = ((nw)(function.g.n(0)));
                          fieldName = ResolveAlias(argument.D.ToLower()).ToLower();
                        }
                        else
                        {
                          continue;
                        }
                      }
                      else 
                      {
                        fieldName = ResolveAlias(field.D).ToLower();
                      }
                      if (fieldName.StartsWith((join.w.ToLower() + ".")) == false) {
                        continue;
                      }
                      // Takes the segment after the table prefix as the column. Example:
                      // contact.fullname gives fullname, and contact.* writes all-attributes for
                      // the join table.
                      columnName = BYn.SO(fieldName, ".")[1];
                      if ((columnName.Equals("*")) == true)
                      {
                        attributes += "      <all-attributes/>\r\n";
                      }
                      else 
                      {
                        columnEnum = joinColumns.x();
                        try {
                          while (columnEnum.MoveNext()) {
                            column = columnEnum.get_Current();
                            if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), columnName))
                            {
                              names = BYn.SO(column.tY("internalcolumnname"), BnH.D);
                              dataTypes = BYn.SO(column.tY("datasourcedatatype"), BnH.D);
                              {
                                Int32 index = 0;
                                while ((index < names.Length)) {
                                  // In an aggregate join query, functions are written with an
                                  // aggregate attribute and the alias from AE.w, with
                                  // count_distinct becoming countcolumn plus distinct="true".
                                  // Plain columns are written with groupby and either their A or a
                                  // generated alias. Without aggregation only the attribute name
                                  // is written.
                                  if ((isAggregate == true))
                                  {
                                    if ((field is Si))
                                    {
                                      aggregate = field.D.ToLower();
                                      distinct = "";
                                      if (aggregate.Equals("count_distinct"))
                                      {
                                        aggregate = "countcolumn";
                                        distinct = "distinct=\"true\"";
                                      }
                                      alias = AE.w(((Si)(field)));
                                      attributes += BYn.SJ("      <attribute name=\"{0}\" alias=\"{1}\" aggregate=\"{2}\" {3}/>\r\n", new String[] {
                                        GetAttributeName(names[index], dataTypes[index]),
                                        alias.ToLower(),
                                        aggregate,
                                        distinct
                                      });
                                    }
                                    else 
                                    {
                                      if (BYn.kj(field.A) == true)
                                      {
                                        alias = ((field.D + "Alias") + (aliasIndex++));
                                      }
                                      else 
                                      {
                                        alias = field.A;
                                      }
                                      attributes += BYn.SJ("      <attribute name=\"{0}\" alias=\"{1}\" groupby=\"true\"/>\r\n", new String[] {
                                        GetAttributeName(names[index], dataTypes[index]),
                                        alias
                                      });
                                    }
                                  }
                                  else
                                  {
                                    attributes += BYn.SJ("      <attribute name=\"{0}\"/>\r\n", new String[] {
                                      GetAttributeName(names[index], dataTypes[index])
                                    });
                                  }
                                  index += 1;
                                }
                              }
                            }
                          }
                        }
                        finally {
                          if ((columnEnum != null)) {
                             columnEnum.Dispose();
                          }
                        }
                      }
                    }
                  }
                  finally {
                    if ((fieldEnum != null)) {
                       fieldEnum.Dispose();
                    }
                  }
                }
              }
            }
            finally {
              if ((joinEnum != null)) {
                 joinEnum.Dispose();
              }
            }
          }
          mapValues = BYn.Sr(context.t.z(BnP.q), true);
          // For each join the context's WHERE tree is replaced by the RemoveJoinConditions result,
          // and then it is filtered against that join table's columns, using the join's
          // tableAliases entry or join.w as the table name. After this key runs, context.m.q().bff
          // no longer holds the join conditions, which now sit on the joins' R fields.
          if (((context.m != null) && (context.m.q() != null) && (context.m.q().bff != null) && (context.m.bfq.bfj != null))) {
            joins = context.m.bfq.bfj;
            joinEnum = joins.x();
            try {
              while (joinEnum.MoveNext()) {
                join = joinEnum.get_Current();
                joinColumns = context.g.c(join.w.ToLower());
                tableAliases = context.m.q().O;
                tableName = tableAliases.c(join.w);
                if ((BYn.kj(tableName) == true))
                {
                  tableName = join.w;
                }
                context.m.q().bff = RemoveJoinConditions(context.m.q().bff, context.g, context.m.q().bfj);
                AppendFetchFilter(context.m.q().bff, filterBuilder, context.a, joinColumns, context.m.q().j, ("    "), mapValues, tableName);
                if ((filterBuilder.g() > 0))
                {
                  filters += "    <filter>\r\n";
                  filters += filterBuilder.ToString();
                  filters += "    </filter>\r\n";
                }
              }
            }
            finally {
              if ((joinEnum != null)) {
                 joinEnum.Dispose();
              }
            }
          }
          // Order items are written only for the join table whose prefix they carry, and the
          // prefix is cut off. Items for the main table are written by the FetchXML key instead.
          // Descending is true only for nk.noe, and every part is named with the type at index 0.
          if ((context.m.bfq != null) && (context.m.bfq.bfh != null))
          {
            joins = context.m.bfq.bfj;
            joinEnum = joins.x();
            try {
              while (joinEnum.MoveNext()) {
                join = joinEnum.get_Current();
                orderItems = context.m.bfq.bfh;
                joinColumns = context.g.c(join.w.ToLower());
                orderEnum = orderItems.x();
                try {
                  while (orderEnum.MoveNext()) {
                    orderItem = orderEnum.get_Current();
                    orderColumn = orderItem.V.ToLower();
                    joinTable = join.w.ToLower();
                    if ((context.m.bfq.bfj != null) && orderColumn.StartsWith((joinTable + ".")) == false)
                    {
                      continue;
                    }
                    if (orderColumn.StartsWith((joinTable + ".")) == true) {
                      orderColumn = BYn.Cf(orderColumn, (joinTable + "."), "");
                    }
                    columnEnum = joinColumns.x();
                    try {
                      while (columnEnum.MoveNext()) {
                        column = columnEnum.get_Current();
                        if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), orderColumn)) {
                          names = BYn.SO(column.tY("internalcolumnname"), BnH.D);
                          dataTypes = BYn.SO(column.tY("datasourcedatatype"), BnH.D);
                          {
                            Int32 index = 0;
                            while ((index < names.Length)) {
                              orders += BYn.SJ("    <order attribute=\"{0}\" descending=\"{1}\"/>\r\n", new String[] {
                                GetAttributeName(names[index], dataTypes[0]),
                                ((orderItem.M == nk.noe) ? ("true") : ("false"))
                              });
                              index += 1;
                            }
                          }
                          break;
                        }
                      }
                    }
                    finally {
                      if ((columnEnum != null)) {
                         columnEnum.Dispose();
                      }
                    }
                  }
                }
                finally {
                  if ((orderEnum != null)) {
                     orderEnum.Dispose();
                  }
                }
              }
            }
            finally {
              if ((joinEnum != null)) {
                 joinEnum.Dispose();
              }
            }
          }
          // Here attributes are followed by filters and then orders, whereas the FetchXML key puts
          // orders before filters.
          result = (((attributes + filters) + orders));
          return result;
        }
        else if (BEM.e(key, JoinTypeKey)) {
          if ((context.m.bfq != null) && (context.m.bfq.bfj != null))
          {
            if (context.m.bfq.bfj.y() > 1)
            {
              throw Bni.i("QueryItemImplException", "The current version does not support more than two tables in a JOIN.");
            }
            if ((context.m.bfq.bfj.y() == 1))
            {
              join = context.m.q().bfj.q(0);
              result = join.I;
              return result;
            }
          }
        }
        else if (BEM.e(key, JoinCriteriaLeftKey)) {
          join = context.m.q().bfj.q(0);
          tableAliases = context.m.q().O;
          if ((join.R == null))
          {
            RemoveJoinConditions(context.m.q().bff, context.g, context.m.q().bfj);
          }
          if ((join.R != null))
          {
            joinCondition = ((nZ)(join.R));
            // The left operand of the stored comparison is returned in table.column form by
            // ResolveJoinColumn. If no comparison was found, the empty string at the end is
            // returned.
            result = ResolveJoinColumn(context, joinCondition.J.c);
            return result;
          }
        }
        else if (BEM.e(key, JoinCriteriaRightKey)) {
          join = context.m.q().bfj.q(0);
          tableAliases = context.m.q().O;
          if ((join.R == null))
          {
            RemoveJoinConditions(context.m.q().bff, context.g, context.m.q().bfj);
          }
          if ((join.R != null))
          {
            joinCondition = ((nZ)(join.R));
            result = ResolveJoinColumn(context, joinCondition.b.c);
            return result;
          }
        }
        else if (BEM.e(key, AggregateKey)) {
          if ((context.m.q().j != null)) {
            fieldEnum = context.m.q().j.x();
            try {
              while (fieldEnum.MoveNext()) {
                field = fieldEnum.get_Current();
                if (ContainsAggregate(field, context) == true)
                {
                  result = "aggregate=\"true\"";
                  return result;
                }
              }
            }
            finally {
              if ((fieldEnum != null)) {
                 fieldEnum.Dispose();
              }
            }
          }
          if (((context.m.bfq.bfi != null) && (context.m.bfq.bfi.y() > 0)))
          {
            result = "aggregate=\"true\"";
            return result;
          }
          result = "";
          return result;
        }
      }
      catch (System.Exception ex) {
        throw new BYA(BYn.On(ex));
      }
      result = "";
      
      return result;

    }

    /// <summary>
    /// Recursive test. A function accepted by context.t.bau.A counts at once. Otherwise the
    /// children from function.M() are searched depth-first, so an unaccepted function that wraps an
    /// accepted one still counts. Fields that are not Si return false.
    /// </summary>
    private Boolean ContainsAggregate(nw field, AV context) {
      Si function;
      nw argument;
      Boolean result;
      if ((field is Si)) {
        function = ((Si)(field));
        if (context.t.bau.A(function) == true)
        {
          result = true;
          return result;
        }
        BEV<nw> argumentEnum = function.M().x();
        try {
          while (argumentEnum.MoveNext()) {
            argument = argumentEnum.get_Current();
            if (ContainsAggregate(argument, context) == true)
            {
              result = true;
              return result;
            }
          }
        }
        finally {
          if ((argumentEnum != null)) {
             argumentEnum.Dispose();
          }
        }
      }
      result = false;
      return result;
    }

    /// <summary>
    /// Writes the FetchXML attribute elements for one select field of the main table into builder.
    /// Accepted functions are validated and reduced to their single argument's column. Other
    /// functions are recursed into child by child, after which the function's own resolved name is
    /// still looked up like a plain field. Names prefixed with another table write nothing.
    /// </summary>
    private void AppendSelectAttribute(nw field, AV context, BEA builder, BET<BTA> columns, Boolean isCrm4, Boolean isAggregate, Boolean[] allAttributes) {
      Si function;
      nw argument;
      String fieldName;
      String columnName;
      Boolean isCount;
      nw child;
      BTA column;
      String[] names;
      String[] dataTypes;
      Int32 index;
      String aggregate;
      String alias;
      String distinct;
      fieldName = ResolveAlias(field.D).ToLower();
      columnName = fieldName;
      isCount = false;
      if ((field is Si)) {
        function = ((Si)(field));
        if (context.t.bau.A(function))
        {
          if (function.g.g() != 1)
          {
            throw Bni.i("QueryItemImplException", "The count of the parameters must be 1.");
          }
          // A non-nw argument returns before anything is written, so such a function adds no
          // attribute.
          if ((!(function.g.n(0) is nw)))
          {
            return;
          }
          argument = ((nw)(function.g.n(0)));
          fieldName = ResolveAlias(argument.D.ToLower()).ToLower();
          columnName = fieldName;
          aggregate = function.D.ToLower();
          if ((aggregate.Equals("count")))
          {
            // count is tracked separately because count(*) is resolved to the key column below
            // instead of writing all-attributes.
            isCount = true;
          }
          // count_distinct(*) throws, while count(*) is allowed.
          if ((aggregate.Equals("count_distinct") && (columnName.Equals("*") == true)))
          {
            throw Bni.i("QueryItemImplException", "* is invalid for the COUNT_DISTINCT function.");
          }
          // Under CRM 4.0 only count and count_distinct pass. Any other accepted function name,
          // for example sum, throws with that name in the message.
          if ((((isCrm4 == true) && (aggregate.Equals("count") == false)) && (aggregate.Equals("count_distinct") == false)))
          {
            throw Bni.i("QueryItemImplException", "The aggregate function {0} used in the query is not supported by CRM 4.0.", new Object[] {
              aggregate
            });
          }
        }
        else
        {
          BEV<nw> childEnum = function.M().x();
          try {
            while (childEnum.MoveNext()) {
              child = childEnum.get_Current();
              AppendSelectAttribute(child, context, builder, columns, isCrm4, isAggregate, allAttributes);
            }
          }
          finally {
            if ((childEnum != null)) {
               childEnum.Dispose();
            }
          }
        }
      }
      // A dotted name is written only for the main table. Example: with main table account,
      // account.name becomes name, while contact.name returns without output.
      if (fieldName.Contains(".")) {
        if ((fieldName.StartsWith((context.m.bfq.bfe.ToLower() + ".")) == false))
        {
          return;
        }
        columnName = BYn.SO(fieldName, ".")[1];
      }
      // A * outside count writes all-attributes and raises the shared flag that stops the caller's
      // field loop.
      if ((columnName.Equals("*") == true) && (isCount == false))
      {
        builder.tD("    <all-attributes/>\r\n");
        allAttributes[0] = true;
      }
      else 
      {
        BEV<BTA> columnEnum = columns.x();
        try {
          while (columnEnum.MoveNext()) {
            column = columnEnum.get_Current();
            names = null;
            dataTypes = null;
            // For count(*), the first column whose ISKEY setting is true stands in for *, so the
            // count is taken over that column's parts.
            if ((columnName.Equals("*") && (BYn.Sr(column.tY("ISKEY"), false) == true) && (isCount == true)))
            {
              names = BYn.SO(column.tY("internalcolumnname"), BnH.D);
              dataTypes = BYn.SO(column.tY("datasourcedatatype"), BnH.D);
            }
            else if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), columnName))
            {
              names = BYn.SO(column.tY("internalcolumnname"), BnH.D);
              dataTypes = BYn.SO(column.tY("datasourcedatatype"), BnH.D);
            }
            // Only the first column that supplies names is written, because of the break below.
            // That column may contribute several parts, each written with the data type at its own
            // index.
            if (((names != null) && (dataTypes != null)))
            {
              {
                index = 0;
                while ((index < names.Length)) {
                  if ((field is Si))
                  {
                    aggregate = field.D.ToLower();
                    distinct = "";
                    // count_distinct is written as the countcolumn aggregate with distinct="true".
                    // Other function names are written lower-cased as they are.
                    if ((aggregate.Equals("count_distinct")))
                    {
                      aggregate = "countcolumn";
                      distinct = "distinct=\"true\"";
                    }
                    alias = AE.w(((Si)(field)));
                    builder.tD(BYn.SJ("    <attribute name=\"{0}\" alias=\"{1}\" aggregate=\"{2}\" {3}/>\r\n", new String[] {
                      GetAttributeName(names[index], dataTypes[index]),
                      alias.ToLower(),
                      aggregate,
                      distinct
                    }));
                  }
                  else if (isAggregate)
                  {
                    builder.tD(BYn.SJ("    <attribute name=\"{0}\" alias=\"{0}\" groupby=\"true\"/>\r\n", new String[] {
                      GetAttributeName(names[index], dataTypes[index])
                    }));
                  }
                  else
                  {
                    builder.tD(BYn.SJ("    <attribute name=\"{0}\" />\r\n", new String[] {
                      GetAttributeName(names[index], dataTypes[index])
                    }));
                  }
                  index += 1;
                }
              }
              break;
            }
          }
        }
        finally {
          if ((columnEnum != null)) {
             columnEnum.Dispose();
          }
        }
      }
    }

    /// <summary>
    /// Maps one side of a join condition to table.column form for the join criteria keys. After
    /// alias resolution an _id suffix is handled through BYn.Cf. If the name then ends in .id, that
    /// id is replaced by the table's key column. Example: account.id with no IsKey column in the
    /// metadata gives account.accountid.
    /// </summary>
    private String ResolveJoinColumn(AV context, String columnName) {
      String[] parts;
      String tableName;
      String keyColumn;
      BET<BTA> columns;
      BTA column;
      String result;
      columnName = ResolveAlias(columnName.ToLower());
      if ((columnName.EndsWith("_id") == true))
      {
        columnName = BYn.Cf(columnName, "_id", "");
      }
      if ((columnName.EndsWith(".id") == true))
      {
        // tableName is the first dot segment. context.g may be null, in which case the table name
        // plus id fallback is used.
        parts = BYn.SO(columnName, ".");
        tableName = parts[0];
        keyColumn = null;
        if ((context.g == null))
        {
          columns = null;
        }
        else
        {
          columns = context.g.c(tableName.ToLower());
        }
        if ((columns != null))
        {
          BEV<BTA> columnEnum = columns.x();
          try {
            while (columnEnum.MoveNext()) {
              column = columnEnum.get_Current();
              // The first column whose IsKey setting is true supplies InternalColumnName as
              // written, without lower-casing.
              if (BYn.Sr(column.tY("IsKey"), false) == true)
              {
                keyColumn = column.tY("InternalColumnName");
                break;
              }
            }
          }
          finally {
            if ((columnEnum != null)) {
               columnEnum.Dispose();
            }
          }
        }
        if ((keyColumn != null))
        {
          columnName = ((((tableName + ".") + keyColumn)));
        }
        else
        {
          columnName = ((((tableName + ".") + tableName) + "id"));
        }
      }
      result = columnName;
      return result;
    }

    /// <summary>
    /// Rewrites a dotted name as alias.column, using FindAlias on the second-to-last segment and
    /// dropping any segments before it. Example: if FindAlias returns a for account, then both
    /// account.name and db.account.name become a.name. A name with no dot, or with its first dot at
    /// the start, is returned unchanged, and so is every name while tableAliases is null.
    /// </summary>
    private String ResolveAlias(String name) {
      String[] parts;
      String tableName;
      String columnName;
      String result;
      if (((tableAliases != null) && (name.IndexOf('.') > 0)))
      {
        parts = BYn.SO(name, ".");
        tableName = parts[parts.Length - 2];
        columnName = parts[parts.Length - 1];
        tableName = FindAlias(tableName, tableAliases);
        result = (tableName + ".") + columnName;
      }
      else
      {
        result = name;
      }
      return result;
    }

    /// <summary>
    /// Writes one criteria condition for a comparison node. The SQL operator becomes a condition
    /// operator name, and any operator not listed leaves it empty. The column is first swapped for
    /// a select field's D when that field's A equals it. It is then looked up for its originalname,
    /// values list and data type, which defaults to string when no column matches.
    /// </summary>
    private void AppendComparison(nZ condition, BEA builder, BET<AJ> parameters, BET<BTA> columns, BET<nw> fields, Boolean isCrm4, Boolean mapValues) {
      String sqlOperator = condition.M.ToUpper();
      String operatorName = "";
      String columnName;
      nw field;
      String dataType;
      String values;
      BTA column;
      String sourceType;
      String attribute;
      String value;
      String[] names;
      String[] conditionValues;
      String[] dataTypes;
      if (sqlOperator.Equals("="))
      {
        operatorName = "Equal";
      }
      else if (sqlOperator.Equals(">="))
      {
        operatorName = "GreaterEqual";
      }
      else if (sqlOperator.Equals("<>") || sqlOperator.Equals("!="))
      {
        operatorName = "NotEqual";
      }
      else if (sqlOperator.Equals("<="))
      {
        operatorName = "LessEqual";
      }
      else if (sqlOperator.Equals("<"))
      {
        operatorName = "LessThan";
      }
      else if (sqlOperator.Equals(">"))
      {
        operatorName = "GreaterThan";
      }
      else if (sqlOperator.Equals("IS"))
      {
        operatorName = "Null";
      }
      else if (sqlOperator.Equals("IS NOT"))
      {
        operatorName = "NotNull";
      }
      else if (sqlOperator.Equals("CONTAINS"))
      {
        operatorName = "Contains";
      }
      else if (sqlOperator.Equals("LIKE"))
      {
        operatorName = "Like";
      }
      else if (sqlOperator.Equals("NOT LIKE"))
      {
        operatorName = "NotLike";
      }
      columnName = condition.J.c;
      BEV<nw> fieldEnum = fields.x();
      try {
        while (fieldEnum.MoveNext()) {
          field = fieldEnum.get_Current();
          // There is no break, so when several fields share the same A the last one wins.
          if (field.A.Equals(columnName))
          {
            columnName = field.D;
          }
        }
      }
      finally {
        if ((fieldEnum != null)) {
           fieldEnum.Dispose();
        }
      }
      dataType = "string";
      values = "";
      BEV<BTA> columnEnum = columns.x();
      try {
        while (columnEnum.MoveNext()) {
          column = columnEnum.get_Current();
          if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), columnName)) {
            sourceType = column.tY("datasourcedatatype");
            columnName = column.tY("originalname");
            values = column.tY("values");
            if (sourceType != null && sourceType.Length > 0) {
              dataType = sourceType.ToLower();
            }
            break;
          }
        }
      }
      finally {
        if ((columnEnum != null)) {
           columnEnum.Dispose();
        }
      }
      attribute = columnName;
      // A parameter operand is replaced by its bound value through GetParameterValue, which can be
      // null. A literal operand uses its own text.
      value = (condition.b.v() ? (GetParameterValue(parameters, condition.b.c)) : (condition.b.c));
      // A combined-key column (its name holding BnH.D) allows only Equal. Names and types are
      // divided on BnH.D, and the value on BnH.cly. All three counts must agree, or the
      // invalid-format error is thrown. Example: a two-part key with two values writes an And
      // group holding two filters with one condition each.
      if ((columnName.Contains(BnH.D) == true))
      {
        if ((operatorName.Equals("Equal") == false))
        {
          throw Bni.i("QueryItemImplException", "'{0}' is a combined primary key and cannot be used with any other comparison except '='.", new Object[] {
            condition.J.c
          });
        }
        names = BYn.SO(columnName, BnH.D);
        conditionValues = BYn.SO(value, BnH.cly);
        dataTypes = BYn.SO(dataType, BnH.D);
        if (((names.Length == conditionValues.Length) && (names.Length == dataTypes.Length)))
        {
          OpenFilters(builder, isCrm4, SE.qrox);
          {
            Int32 index = 0;
            while ((index < names.Length)) {
              OpenFilter(builder, false, isCrm4);
              // The per-part conditions receive an empty values list, so value mapping in
              // AppendCondition runs without the column's values.
              AppendCondition(builder, names[index], dataTypes[index], conditionValues[index], operatorName, "", isCrm4, mapValues);
              CloseFilter(builder, false, isCrm4);
              index += 1;
            }
          }
          CloseFilters(builder, isCrm4);
        }
        else
        {
          throw Bni.i("QueryItemImplException", "{0} has an invalid format in the WHERE clause.", new Object[] {
            columnName
          });
        }
      }
      else
      {
        AppendCondition(builder, attribute, dataType, value, operatorName, values, isCrm4, mapValues);
      }
    }

    /// <summary>
    /// Recursively writes the criteria tree. Every node is wrapped by OpenFilter and CloseFilter,
    /// with the Criteria element at the root and a filter element below it. A comparison goes to
    /// AppendComparison. A logical node writes its operator and then K and Q inside one Filters
    /// element. Example: a = 1 AND b = 2 gives Criteria, FilterOperator And, and Filters with two
    /// filter elements. Any other node type produces only the empty wrapper.
    /// </summary>
    private void AppendCriteria(nn node, BEA builder, BET<AJ> parameters, BET<BTA> columns, BET<nw> fields, Boolean isRoot, Boolean isCrm4, Boolean mapValues) {
      nS logical;
      OpenFilter(builder, isRoot, isCrm4);
      if ((node is nZ))
      {
        AppendComparison(((nZ)(node)), builder, parameters, columns, fields, isCrm4, mapValues);
      }
      else if ((node is nS))
      {
        logical = ((nS)(node));
        OpenFilters(builder, isCrm4, logical.F);
        AppendCriteria(logical.K, builder, parameters, columns, fields, false, isCrm4, mapValues);
        AppendCriteria(logical.Q, builder, parameters, columns, fields, false, isCrm4, mapValues);
        CloseFilters(builder, isCrm4);
      }
      CloseFilter(builder, isRoot, isCrm4);
    }

    /// <summary>
    /// Formats one value and writes a single condition in quer: or b: markup. Conversion runs in
    /// this order: datetime formatting, Like escaping, optional value mapping, then BYn.kt. Each
    /// step sees the output of the one before it.
    /// </summary>
    private void AppendCondition(BEA builder, String attribute, String dataType, String value, String operatorName, String values, Boolean isCrm4, Boolean mapValues) {
      String formatted = value;
      String[] mapped;
      if (dataType.Equals("datetime"))
      {
        // datetime values are reformatted through BYn.CU with a pattern that carries the zone
        // offset.
        formatted = BYn.CU(formatted, "", "yyyy-MM-dd'T'HH:mm:sszzz");
      }
      if ((operatorName.Equals("Like") == true) || (operatorName.Equals("NotLike") == true))
      {
        // For Like and NotLike each % is doubled, so 50% becomes 50%%.
        formatted = formatted.Replace("%", "%%");
      }
      // With mapping on, a statuscode type throws. Every other type goes through BnH.n together
      // with the column's values list.
      if ((mapValues == true))
      {
        if (dataType.ToLower().Equals("statuscode"))
        {
          throw Bni.i("QueryItemImplException", "Specifying the StatusCode field in the WHERE clause is not supported.");
        }
        formatted = BnH.n(attribute, dataType, formatted, values, null);
      }
      // BYn.kt is applied only when BYn.kj does not hold for the formatted value.
      if ((BYn.kj(formatted) == false))
      {
        formatted = BYn.kt(formatted);
      }
      // The quer: form only renames lookup-style attributes through MapCrm4Attribute. The b: form
      // also types the value as an anyType with the type name and namespace from MapXrmType. Null
      // and NotNull write no Values element in either form.
      if ((isCrm4 == true))
      {
        mapped = MapCrm4Attribute(attribute, dataType, formatted);
        builder.tD(((((("<quer:Conditions>        <quer:Condition>          <quer:AttributeName>" + mapped[0]) + "</quer:AttributeName>          <quer:Operator>") + operatorName) + "</quer:Operator>")));
        if ((operatorName.Equals("Null") == false) && (operatorName.Equals("NotNull") == false))
        {
          builder.tD(((("         <quer:Values>\n           <quer:Value>" + mapped[1]) + "</quer:Value>\n         </quer:Values>\n")));
        }
        builder.tD("        </quer:Condition>\n     </quer:Conditions>\n");
      }
      else
      {
        mapped = MapXrmType(attribute, dataType, formatted);
        builder.tD(((((("<b:Conditions>\n        <b:ConditionExpression>\n            <b:AttributeName>" + mapped[0]) + "</b:AttributeName>\n            <b:Operator>") + operatorName) + "</b:Operator>\n")));
        if ((operatorName.Equals("Null") == false) && (operatorName.Equals("NotNull") == false))
        {
          builder.tD(((((((("            <b:Values>\n                <anyType i:type='d:" + mapped[1]) + "' \n                xmlns='http://schemas.microsoft.com/2003/10/Serialization/Arrays' \n                xmlns:d='") + mapped[2]) + "'>") + mapped[3]) + "</anyType>\n            </b:Values>\n")));
        }
        builder.tD("        </b:ConditionExpression>\n     </b:Conditions>\n");
      }
    }

    /// <summary>
    /// Must be paired with a CloseFilter call that uses the same isRoot and isCrm4, since each
    /// method picks its tag on its own. The root form declares the namespace prefix that the nested
    /// elements use.
    /// </summary>
    private void OpenFilter(BEA builder, Boolean isRoot, Boolean isCrm4) {
      if ((isRoot == true))
      {
        builder.tD(((((isCrm4) ? ("<quer:Criteria xmlns:quer=\"http://schemas.microsoft.com/crm/2006/Query\">") : ("<b:Criteria xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">")))));
      }
      else
      {
        builder.tD(((((isCrm4) ? ("<quer:Filter>") : ("<b:FilterExpression>")))));
      }
    }

    private void CloseFilter(BEA builder, Boolean isRoot, Boolean isCrm4) {
      if ((isRoot == true))
      {
        builder.tD(((((isCrm4) ? ("</quer:Criteria>") : ("</b:Criteria>")))));
      }
      else
      {
        builder.tD(((((isCrm4) ? ("</quer:Filter>") : ("</b:FilterExpression>")))));
      }
    }

    /// <summary>
    /// Writes an operator only for SE.qrox (And) and SE.qroy (Or). Any other value writes the
    /// Filters element with no operator. CloseFilters closes that element.
    /// </summary>
    private void OpenFilters(BEA builder, Boolean isCrm4, SE logicalOperator) {
      if ((logicalOperator.Equals(SE.qrox)))
      {
        builder.tD(((((isCrm4) ? ("<quer:FilterOperator>And</quer:FilterOperator>") : ("<b:FilterOperator>And</b:FilterOperator>")))));
      }
      else if ((logicalOperator.Equals(SE.qroy)))
      {
        builder.tD(((((isCrm4) ? ("<quer:FilterOperator>Or</quer:FilterOperator>") : ("<b:FilterOperator>Or</b:FilterOperator>")))));
      }
      builder.tD(((((isCrm4) ? ("<quer:Filters>") : ("<b:Filters>")))));
    }

    private void CloseFilters(BEA builder, Boolean isCrm4) {
      builder.tD(((((isCrm4) ? ("</quer:Filters>") : ("</b:Filters>")))));
    }

    /// <summary>
    /// Translates a column data type into the type name and namespace used in the b: value element,
    /// returning name, type, namespace and value in that order for AppendCondition. Types listed
    /// with an empty namespace, and any type not listed, end in the not-supported exception.
    /// Example: money gives decimal with the XML Schema namespace, and picklist, state and status
    /// give int.
    /// </summary>
    private String[] MapXrmType(String attribute, String dataType, String value) {
      String typeName = dataType.ToLower();
      String typeNamespace = "";
      String typedValue = value;
      String name = attribute;
      String[] result;
      if (typeName.Equals("bigint"))
      {
        typeName = "long";
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("boolean"))
      {
        // Boolean values are lower-cased, so True becomes true.
        typedValue = typedValue.ToLower();
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("calendarrules"))
      {
        typeNamespace = "";
      }
      else if (typeName.Equals("datetime"))
      {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
        typeName = "dateTime";
      }
      else if (typeName.Equals("decimal"))
      {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("double"))
      {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("entityname"))
      {
        typeNamespace = "";
      }
      else if (typeName.Equals("integer"))
      {
        typeName = "int";
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("lookup") || typeName.Equals("owner") || typeName.Equals("customer"))
      {
        typeName = "guid";
        typeNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
        // Lookup, owner and customer attributes must end in _id, which is removed, so
        // parentcustomerid_id becomes parentcustomerid with the guid type. Here the suffix test
        // runs on the name as given, while MapCrm4Attribute lower-cases it first.
        if ((name.EndsWith("_id") == true))
        {
          name = BEM.M(name, 0, name.Length - 3);
        }
        else
        {
          throw Bni.i("QueryItemImplException", "An Id field must be used to submit the Lookup, Customer, and Owner columns.");
        }
      }
      else if (typeName.Equals("managedproperty"))
      {
        typeNamespace = "";
      }
      else if (typeName.Equals("memo"))
      {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
        typeName = "string";
      }
      else if (typeName.Equals("money"))
      {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
        typeName = "decimal";
      }
      else if (typeName.Equals("partylist"))
      {
        typeNamespace = "";
      }
      else if (typeName.Equals("picklist"))
      {
        typeName = "int";
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("state"))
      {
        typeName = "int";
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("status"))
      {
        typeName = "int";
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("string"))
      {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("guid") || typeName.Equals("uniqueidentifier"))
      {
        typeName = "guid";
        typeNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
      }
      else if (typeName.Equals("virtual"))
      {
        typeNamespace = "";
      }
      if (BYn.kj(typeNamespace))
      {
        throw Bni.i("QueryItemImplException", "The data type {0} is not currently supported.", new Object[] {
          dataType
        });
      }
      result = new String[4];
      result[0] = name;
      result[1] = typeName;
      result[2] = typeNamespace;
      result[3] = typedValue;
      return result;
    }

    /// <summary>
    /// Returns the attribute name and the value for the quer: form. Only owner, customer and lookup
    /// types are changed: they must end in _id (tested case-insensitively), and that suffix is cut.
    /// Any other name throws. Every other type passes through untouched.
    /// </summary>
    private String[] MapCrm4Attribute(String attribute, String dataType, String value) {
      String typeName = dataType.ToLower();
      String mappedValue = value;
      String name = attribute;
      String[] result;

      if (((typeName.Equals("owner") == true) || (typeName.Equals("customer") == true)) || (typeName.Equals("lookup") == true)) {
        if ((name.ToLower().EndsWith("_id") == true)) {
          name = BEM.M(name, 0, name.Length - 3);
        }
        else {
          throw Bni.i("QueryItemImplException", "An Id field must be used to submit the Lookup, Customer, and Owner columns.");
        }
      }
      result = new String[2];
      result[0] = name;
      result[1] = mappedValue;
      return result;
    }

    /// <summary>
    /// Looks the name up with AE.s and returns the text of the parameter's O. The result is null
    /// when the list is null, when no parameter is returned, or when O is null.
    /// </summary>
    private String GetParameterValue(BET<AJ> parameters, String name) {
      AJ parameter;
      String result;
      if ((parameters != null)) {
        parameter = AE.s(parameters, name);
        if (((parameter != null) && (parameter.O != null))) {
          result = parameter.O.ToString();
          return result;
        }
      }
      result = null;
      return result;
    }

    /// <summary>
    /// Writes FetchXML filter and condition elements for the WHERE tree, limited to one table's
    /// columns. Logical nodes become nested filter elements, indented two spaces deeper at each
    /// level. A comparison becomes one condition per key part, and a comparison on another table or
    /// an unknown column writes nothing.
    /// </summary>
    private void AppendFetchFilter(nn node, BEA builder, BET<AJ> parameters, BET<BTA> columns, BET<nw> fields, String indent, Boolean mapValues, String tableName) {
      nS logical;
      String filterType;
      Boolean writeFilter;
      nZ comparison;
      String sqlOperator;
      String fetchOperator;
      String columnName;
      String[] parts;
      String dataType;
      Boolean converted;
      String values;
      Boolean found;
      BTA column;
      String sourceType;
      String[] names;
      String[] dataTypes;
      String[] conditionValues;
      String value;
      Int32 index;
      if ((node == null))
      {
        return;
      }
      if ((node is nS)) {
        logical = ((nS)(node));
        filterType = "";
        if ((logical.F.Equals(SE.qrox)))
        {
          filterType = "and";
        }
        else if ((logical.F.Equals(SE.qroy)))
        {
          filterType = "or";
        }
        writeFilter = true;
        // When the logical operator is neither And nor Or and Q is a comparison, no filter element
        // is written, but the children are still written with the deeper indent.
        if ((logical.Q is nZ) && filterType.Equals(""))
        {
          writeFilter = false;
        }
        if ((writeFilter == true))
        {
          builder.tD(((((indent + "<filter type=\"") + filterType) + "\">\r\n")));
        }
        if ((logical.K != null))
        {
          AppendFetchFilter(logical.K, builder, parameters, columns, fields, indent + "  ", mapValues, tableName);
        }
        if ((logical.Q != null))
        {
          AppendFetchFilter(logical.Q, builder, parameters, columns, fields, indent + "  ", mapValues, tableName);
        }
        if ((writeFilter == true))
        {
          builder.tD(indent + "</filter>\r\n");
        }
      }
      else {
        comparison = ((nZ)(node));
        sqlOperator = comparison.M.ToUpper();
        fetchOperator = "";
        if ((sqlOperator.Equals("=")))
        {
          fetchOperator = "eq";
        }
        else if ((sqlOperator.Equals(">=")))
        {
          fetchOperator = "ge";
        }
        else if ((sqlOperator.Equals("<>") || sqlOperator.Equals("!=")))
        {
          fetchOperator = "ne";
        }
        else if ((sqlOperator.Equals("<=")))
        {
          fetchOperator = "le";
        }
        else if ((sqlOperator.Equals("<")))
        {
          fetchOperator = "lt";
        }
        else if ((sqlOperator.Equals(">")))
        {
          fetchOperator = "gt";
        }
        else if ((sqlOperator.Equals("LIKE")))
        {
          fetchOperator = "like";
        }
        else if ((sqlOperator.Equals("NOT LIKE")))
        {
          fetchOperator = "not-like";
        }
        else if ((sqlOperator.Equals("IN")))
        {
          fetchOperator = "in";
        }
        else if ((sqlOperator.Equals("NOT IN")))
        {
          fetchOperator = "not-in";
        }
        else if ((sqlOperator.Equals("BETWEEN")))
        {
          fetchOperator = "between";
        }
        else if ((sqlOperator.Equals("NOT BETWEEN")))
        {
          fetchOperator = "not-between";
        }
        else if ((sqlOperator.Equals("BEGINSWITH")))
        {
          fetchOperator = "begins-with";
        }
        else if ((sqlOperator.Equals("NOT BEGINSWITH")))
        {
          fetchOperator = "not-begin-with";
        }
        else if ((sqlOperator.Equals("ENDSWITH")))
        {
          fetchOperator = "ends-with";
        }
        else if ((sqlOperator.Equals("NOT ENDSWITH")))
        {
          fetchOperator = "not-end-with";
        }
        else if ((sqlOperator.Equals("IS")))
        {
          fetchOperator = "null";
        }
        else if ((sqlOperator.Equals("IS NOT")))
        {
          fetchOperator = "not-null";
        }
        columnName = comparison.J.c;
        // A dotted column is kept only when it has exactly two parts and its prefix matches
        // tableName through BEM.e. Example: with tableName account, account.name becomes name,
        // while contact.name or db.account.name return without output.
        if ((columnName.IndexOf(".") != -1))
        {
          parts = BYn.SO(columnName, ".");
          if (((parts.Length == 2) && BEM.e(tableName, parts[0])))
          {
            columnName = parts[1];
          }
          else
          {
            return;
          }
        }
        dataType = "text";
        converted = false;
        values = "";
        found = false;
        BEV<BTA> columnEnum = columns.x();
        try {
          while (columnEnum.MoveNext()) {
            column = columnEnum.get_Current();
            if ((column.tY("ColumnName") != null) && BoE.QJ(column.tY("ColumnName"), columnName))
            {
              found = true;
              sourceType = column.tY("datasourcedatatype");
              // A combined-key column supports only eq, ne, null and not-null. Any other operator
              // becomes eq, so > on a two-part key is written as eq.
              if (column.tY("internalcolumnname").Contains(BnH.D) == true)
              {
                if ((fetchOperator.Equals("not-null") == false) && (fetchOperator.Equals("null") == false) && (fetchOperator.Equals("ne") == false) && (fetchOperator.Equals("eq") == false))
                {
                  fetchOperator = "eq";
                }
              }
              // columnName now holds the attribute name for the whole internalcolumnname. BEM.q
              // with BnH.D later yields its parts, and each part passes through GetAttributeName
              // again.
              columnName = GetAttributeName(column.tY("internalcolumnname"), sourceType);
              values = column.tY("values");
              if (sourceType != null && sourceType.Length > 0) {
                dataType = sourceType.ToLower();
              }
              break;
            }
          }
        }
        finally {
          if ((columnEnum != null)) {
             columnEnum.Dispose();
          }
        }
        // A comparison on a column that is missing from this table's metadata is dropped without
        // an error.
        if ((found == false))
        {
          return;
        }
        names = BEM.q(columnName, BnH.D);
        dataTypes = BYn.SO(dataType, BnH.D);
        conditionValues = new String[names.Length];
        value = (comparison.b.v() ? (GetParameterValue(parameters, comparison.b.c)) : (comparison.b.c));
        if ((value != null))
        {
          // & is replaced first so that the entities added by the later replacements are not
          // escaped again. Example: a<b&c becomes a&lt;b&amp;c.
          value = value.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
        // A null value, or text that BYn.SL matches against NULL, turns eq into null and ne into
        // not-null. Example: status = NULL is written as a null condition.
        if ((value == null) || (BYn.SL("NULL", value) == true))
        {
          if (("eq".Equals(fetchOperator) == true))
          {
            fetchOperator = "null";
          }
          else if (("ne".Equals(fetchOperator) == true))
          {
            fetchOperator = "not-null";
          }
        }
        // Values are divided per key part only when their count equals the number of parts.
        // Otherwise every part gets the whole value, which also covers ordinary single-part
        // columns. Example: a two-part key compared with one value gives both conditions that same
        // value.
        if ((value != null) && names.Length > 0 && (BYn.SO(value, BnH.cly).Length == names.Length))
        {
          conditionValues = BYn.SO(value, BnH.cly);
        }
        else
        {
          index = 0;
          while ((index < conditionValues.Length))
          {
            conditionValues[index] = value;
            index += 1;
          }
        }
        {
          index = 0;
          while ((index < names.Length)) {
            AppendFetchCondition(GetAttributeName(names[index], dataTypes[index]), dataTypes[index], comparison, converted, indent, builder, fetchOperator, sqlOperator, mapValues, values, parameters, (conditionValues[index]));
            index += 1;
          }
        }
      }
    }

    /// <summary>
    /// Writes one FetchXML condition element. The value is used as given and is not escaped here,
    /// so the caller must already have escaped it; only IN list items are escaped here.
    /// </summary>
    private void AppendFetchCondition(String attribute, String dataType, nZ condition, Boolean converted, String indent, BEA builder, String fetchOperator, String sqlOperator, Boolean mapValues, String values, BET<AJ> parameters, String value) {
      SA list;
      SH item;
      String format;
      BYH date;
      // null and not-null are written with no value attribute.
      if (((fetchOperator.Equals("null") == true) || (fetchOperator.Equals("not-null") == true)))
      {
        builder.tD((indent + BYn.SJ("<condition attribute=\"{0}\" operator=\"{1}\"/>\r\n", new String[] {
          attribute,
          fetchOperator
        })));
      }
      else if (((fetchOperator.Equals("in") == true) || (fetchOperator.Equals("not-in") == true)))
      {
        if (((condition != null) && (condition.b != null)))
        {
          if ((condition.b is SA))
          {
            list = ((SA)(condition.b));
            builder.tD((indent + BYn.SJ("<condition attribute=\"{0}\" operator=\"{1}\">\r\n", new String[] {
              attribute,
              fetchOperator
            })));
            {
              Int32 index = 0;
              while ((index < list.q())) {
                item = list.B(index);
                builder.tD((indent + BYn.SJ("<value>{0}</value>\r\n", new String[] {
                  ((item.c == null) ? (item.c) : (item.c.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;")))
                })));
                index += 1;
              }
            }
            builder.tD((indent + "</condition>\r\n"));
          }
        }
      }
      else
      {
        // datetime values are parsed with BYH and written in the pattern given, followed by a Z
        // suffix.
        if (dataType.ToLower().Equals("datetime"))
        {
          format = "yyyy-MM-dd'T'HH:mm:ss";
          date = BYH.H(value, false, true).L();
          value = (date.xx(format) + "Z");
        }
        else if (((dataType.ToLower().Equals("picklist") == true) && (mapValues == true)))
        {
          value = BnH.n(attribute, dataType, value, values, null);
        }
        // A % only at the start becomes ends-with, and a % only at the end becomes begins-with,
        // each with the % removed. Example: %son gives ends-with son, Mc% gives begins-with Mc,
        // and %a% stays like. A value of just % becomes ends-with with an empty value.
        if (sqlOperator.Equals("LIKE"))
        {
          if (value.StartsWith("%") && value.LastIndexOf("%") == 0)
          {
            fetchOperator = "ends-with";
            value = value.Replace("%", "");
          }
          else if (value.EndsWith("%") && value.IndexOf("%") == value.Length - 1)
          {
            fetchOperator = "begins-with";
            value = value.Replace("%", "");
          }
          else
          {
            fetchOperator = "like";
          }
        }
        else if (sqlOperator.Equals("NOT LIKE"))
        {
          if (value.StartsWith("%") && value.LastIndexOf("%") == 0)
          {
            fetchOperator = "not-end-with";
            value = value.Replace("%", "");
          }
          else if (value.EndsWith("%") && value.IndexOf("%") == value.Length - 1)
          {
            fetchOperator = "not-begin-with";
            value = value.Replace("%", "");
          }
          else
          {
            fetchOperator = "not-like";
          }
        }
        // boolean values are written as 1 or 0 according to BZg.T. The comparison is
        // case-sensitive, and AppendFetchFilter supplies lower-cased types.
        if (dataType.Equals("boolean"))
        {
           value = BZg.T(value) ? ("1") : ("0");
        }
        builder.tD(indent + BYn.SJ("<condition attribute=\"{0}\" operator=\"{1}\" value=\"{2}\"/>\r\n", new String[] {
          attribute,
          fetchOperator,
          value
        }));
      }
    }

    /// <summary>
    /// Lower-cases the name and trims one suffix for reference types: _id, _name or _logicalname
    /// for owner, customer and lookup, and _ids, _names or _logicalnames for partylist. Only the
    /// first matching suffix is removed. Example: ParentCustomerId_Name with type lookup gives
    /// parentcustomerid, and Name with type string gives name.
    /// </summary>
    private String GetAttributeName(String name, String dataType) {
      String attribute = name.ToLower();
      dataType = dataType.ToLower();
      String result;
      if (((dataType.Equals("owner") == true) || (dataType.Equals("customer") == true)) || (dataType.Equals("lookup") == true))
      {
        if (attribute.EndsWith("_id") == true)
        {
          attribute = BEM.M(attribute, 0, attribute.Length - 3);
        }
        else if (attribute.EndsWith("_name") == true)
        {
          attribute = BEM.M(attribute, 0, attribute.Length - 5);
        }
        else if (attribute.EndsWith("_logicalname") == true)
        {
          attribute = BEM.M(attribute, 0, attribute.Length - 12);
        }
      }
      if (dataType.Equals("partylist") == true)
      {
        if (attribute.EndsWith("_ids") == true)
        {
          attribute = BEM.M(attribute, 0, attribute.Length - 4);
        }
        else if (attribute.EndsWith("_names") == true)
        {
          attribute = BEM.M(attribute, 0, attribute.Length - 6);
        }
        else if (attribute.EndsWith("_logicalnames") == true)
        {
          attribute = BEM.M(attribute, 0, attribute.Length - 13);
        }
      }
      result = attribute;
      return result;
    }

    /// <summary>
    /// Rebuilds the WHERE tree without table-to-table = comparisons. Only AND nodes are searched:
    /// when one side is removed the AND collapses to the other side, and when both sides are
    /// removed it becomes null. Other logical nodes go through node.QI() whole, so join conditions
    /// under an OR stay in place. Example: a.x = b.y AND a.z = 5 becomes a.z = 5 when the first
    /// comparison is a join condition.
    /// </summary>
    private nn RemoveJoinConditions(nn node, BEf<String, BET<BTA>> tables, BET<SC> joins) {
      nS logical;
      nn left;
      nn right;
      nZ comparison;
      nn result;
      if ((node == null))
      {
        result = null;
      }
      else if ((node is nS))
      {
        logical = ((nS)(node));
        if ((logical.F == SE.qrox))
        {
          left = RemoveJoinConditions(logical.K, tables, joins);
          right = RemoveJoinConditions(logical.Q, tables, joins);
          if ((left == null))
          {
            result = right;
          }
          else
          {
            if ((right == null))
            {
              result = left;
            }
            else
            {
              result = new nS(SE.qrox, left, right);
            }
          }
        }
        else
        {
          result = node.QI();
        }
      }
      else
      {
        comparison = ((nZ)(node));
        // Besides the test, IsJoinCondition stores the comparison on the matching join's R. That
        // side effect is what the join criteria keys rely on.
        if (IsJoinCondition(comparison, tables, tableAliases, joins) == true)
        {
          result = null;
        }
        else
        {
          result = comparison.QI();
        }
      }
      return result;
    }

    /// <summary>
    /// Recognises an = comparison between columns of two known tables and attaches it to the joins
    /// involving them. A parameter operand on the right, where condition.b.v() is true, or any
    /// operator other than = is never a join condition.
    /// </summary>
    private static Boolean IsJoinCondition(nZ condition, BEf<String, BET<BTA>> tables, BEf<String, String> aliases, BET<SC> joins) {
      Boolean result = false;
      String operatorName = condition.M.ToUpper();
      String right;
      Int32 firstDot;
      Int32 lastDot;
      String left;
      Int32 leftDot;
      Int32 rightDot;
      String leftTable;
      String rightTable;
      String leftName;
      String rightName;
      BET<BTA> leftColumns;
      BET<BTA> rightColumns;
      SC join;
      if (operatorName.Equals("=")) {
        if ((condition.b.v() == false)) {
          right = condition.b.c;
          firstDot = right.IndexOf(".");
          lastDot = right.LastIndexOf(".");
          if ((firstDot != -1 && lastDot != -1))
          {
            // Repeats BEM.f past the first dot until the first and last dots of right coincide,
            // leaving at most one dot for the table split below.
            while ((firstDot != lastDot)) {
              right = BEM.f(right, (firstDot + 1));
              firstDot = right.IndexOf(".");
              lastDot = right.LastIndexOf(".");
            }
          }
          left = condition.J.c;
          leftDot = left.IndexOf(".");
          rightDot = right.IndexOf(".");
          // Both sides need a dot after the first character. Their table parts are mapped through
          // FindAlias, and both mapped names must have metadata in tables.
          if (((leftDot > 0) && (rightDot > 0)))
          {
            leftTable = BEM.M(left, 0, leftDot);
            rightTable = BEM.M(right, 0, rightDot);
            leftName = FindAlias(leftTable, aliases);
            rightName = FindAlias(rightTable, aliases);
            leftColumns = tables.c(leftName.ToLower());
            rightColumns = tables.c(rightName.ToLower());
            if ((leftColumns != null) && (rightColumns != null))
            {
              BEV<SC> joinEnum = joins.x();
              try {
                while (joinEnum.MoveNext()) {
                  join = joinEnum.get_Current();
                  // Every join named by either table gets this comparison on R, so a later
                  // matching comparison replaces an earlier one. The result is true only if some
                  // join matched, even when both tables are known.
                  if (leftName.Equals(join.w) || rightName.Equals(join.w))
                  {
                    join.R = condition;
                    result = true;
                  }
                }
              }
              finally {
                if ((joinEnum != null)) {
                   joinEnum.Dispose();
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Reverse lookup. It walks the keys from aliases.g using tQ and tN, and returns the first key
    /// whose aliases.c entry matches tableName through BEM.e. With no match the name is returned as
    /// given, and which key wins among several depends on the order the keys are walked.
    /// </summary>
    private static String FindAlias(String tableName, BEf<String, String> aliases) {
      String result = tableName;
      BVn keys = aliases.g();
      while ((keys.tQ()))
      {
        String alias = ((String)(keys.tN()));
        String name = aliases.c(alias);
        if ((BEM.e(name, tableName)))
        {
          return alias;
        }
      }
      return result;
    }
  }
}
