/*
 * Turns a parsed query into LDAP filter and sort text, and collects column values for INSERT and
 * UPDATE. c(enhancedSql) does the conversion for queries of kind (gOY)1: BuildSortString reads the
 * sort entries, BuildFilter walks the criteria tree recursively through GetOperator, ToValue and
 * AppendComparison, and callers read the results through I(), o(), r() and U(). With enhancedSql
 * false, unsupported criteria throw; with it true, they are reported as skipped, left out of the
 * filter and recorded in hasSkippedCriteria. p() and M(...) walk the query's column items instead
 * and throw for columns whose other:Encoding fails the UTF8 test.
 */
using System;

namespace garroDex
{
  internal partial class EYb
  {
    private gqS query;
    private gOY queryKind;
    private ub table;
    /// <summary>
    /// Separator used to split a value into parts when enhancedSql is on and the column's
    /// dataFormat is delimitedData.
    /// </summary>
    private string valueDelimiter;
    /// <summary>
    /// c sets this true before the filter is built, and BuildFilter clears it when Id or Dn is
    /// compared with any operator other than "=", so U() stays true only if no such comparison
    /// occurred.
    /// </summary>
    private bool simpleIdFilter;
    private string sortString = "";
    private string filterString = "";
    /// <summary>
    /// Once true, this stays true for the life of the object, because c and BuildFilter only ever
    /// OR new results into it.
    /// </summary>
    private bool hasSkippedCriteria = false;
    /// <summary>
    /// Connection properties; BuildFilter reads DNAttributeFilter from them.
    /// </summary>
    private Epu settings = null;

    public EYb(gqS source, ub tableInfo, gOY kind, string delimiter, Epu properties)
    {
      query = source;
      queryKind = kind;
      table = tableInfo;
      simpleIdFilter = false;
      valueDelimiter = delimiter;
      settings = properties;
    }

    /// <summary>
    /// Sort text from the last c call; it stays empty before c runs or when the query is of another
    /// kind.
    /// </summary>
    public string I()
    {
      string result = sortString;

      return result;
    }

    /// <summary>
    /// Filter text built by c; it stays empty unless c ran on a query of kind (gOY)1.
    /// </summary>
    public string o()
    {
      string result = filterString;

      return result;
    }

    public bool r()
    {
      bool result = hasSkippedCriteria;

      return result;
    }

    public bool U()
    {
      bool result = simpleIdFilter;

      return result;
    }

    /// <summary>
    /// Rebuilds sortString and filterString on each call and resets simpleIdFilter, but
    /// hasSkippedCriteria keeps any true value from earlier calls.
    /// </summary>
    public void c(bool enhancedSql)
    {
      EEH filter = new EEH();
      bool skipped;
      string objectClass;

      if (queryKind.Equals((gOY) 1))
      {
        sortString = BuildSortString((gSY) query);
        // Set before BuildFilter runs so that an Id or Dn comparison found there can clear it.
        simpleIdFilter = true;

        if (query != null && query.Ab() != null)
        {
          skipped = BuildFilter((gXv) query.Ab(), enhancedSql, filter);
          hasSkippedCriteria = hasSkippedCriteria ? true : skipped;
        }

        // The object class comes from the table's "other:objectClass" property, or from table.j(0)
        // when lA.jw holds for that property.
        objectClass = lA.jw(table.qb(0, "other:objectClass")) ? table.j(0) : table.qb(0, "other:objectClass");
        // When lA.jw does not hold for the built criteria, "(&(objectClass=...)" goes to filter.iC
        // at index 0 and ")" to JR, so the criteria sit inside that group; otherwise the filter
        // consists only of the objectClass clause.
        if (!lA.jw(filter.ToString()))
        {
          filter.iC(0, "(&(objectClass=" + objectClass + ")");
          filter.JR(")");
        }
        else
        {
          filter.JR("(objectClass=");
          filter.JR(objectClass);
          filter.JR(")");
        }

        filterString = filter.ToString();
      }
    }

    ///	<summary>
    ///builds the list of columns to be inserted or updated
    ///</summary>
    public gYD<EYb.Bp> p()
    {
      // Every column item is kept, including ones with null or empty values, unlike M, which drops
      // them; each Bp takes its kind and text from FromLiteral and its column from table.B.
      gYD<EYb.Bp> columns = new gYD<EYb.Bp>();
      gXi item;
      EYb.Bp value;

      using (gXn<gXi> items = query.AY().B())
      {
        while (items.MoveNext())
        {
          item = items.Current;
          value = FromLiteral((gOm) item.OW());
          value.c = table.B(item.f());

          // Throws when lA.jw is false for the column's other:Encoding and that value,
          // upper-cased, is not UTF8; for example "utf8" passes and "BASE64" throws.
          if (!lA.jw(value.c.xC("other:Encoding")) && !lA.Sh(value.c.xC("other:Encoding"), "").ToUpper().Equals("UTF8"))
          {
            throw EYg.L("ProviderADQueryValidation", "Only UTF8 encoded columns can be inserted or updated.");
          }

          columns.Add(value);
        }
      }

      return columns;
    }

    ///	<summary>
    ///builds the list of columns for an INSERT and sets the dn of the new entry.
    ///</summary>
    public gYD<EYb.Bp> M(Epu properties)
    {
      string dn = "";
      string rdn = "";
      string baseDn = "";
      string objectClass = "";
      gYD<EYb.Bp> columns = new gYD<EYb.Bp>();
      gXi item;
      EYb.Bp value;

      using (gXn<gXi> items = query.AY().B())
      {
        while (items.MoveNext())
        {
          item = items.Current;
          value = FromLiteral((gOm) item.OW());
          value.c = table.B(item.f());

          //skip empty and null values, and keep going.
          if (lA.jw(value.v) || value.I == (EYb.BH) 6)
          {
            continue;
          }

          if (!lA.jw(value.c.xC("other:Encoding")) && !lA.Sh(value.c.xC("other:Encoding"), "").ToUpper().Equals("UTF8"))
          {
            throw EYg.L("ProviderADQueryValidation", "Only UTF8 encoded columns can be inserted or updated.");
          }

          columns.Add(value);

          // Roles are matched by column name in the order RDN, BASEDN, DN, ObjectClass, so a name
          // that matches an earlier role never fills a later one, and a repeated role keeps the
          // last value.
          if (lA.SA(value.c.w(), "RDN"))
          {
            rdn = value.v;
          }
          else if (lA.SA(value.c.w(), "BASEDN"))
          {
            baseDn = value.v;
          }
          else if (lA.SA(value.c.w(), "DN"))
          {
            dn = value.v;
          }
          else if (lA.SA(value.c.w(), "ObjectClass") || lA.YL(value.c.w(), "ObjectClass", true))
          {
            objectClass = value.v;
          }
        }
      }

      // Values dropped by the lA.jw test inside the loop never set rdn or objectClass, so those
      // values also fail these checks.
      if (lA.jw(rdn))
      {
        throw EYg.L("Query Validation Error", "When performing an INSERT, a relative distinguished name (RDN) must be specified.");
      }

      if (lA.jw(objectClass))
      {
        throw EYg.L("Query Validation Error", "When performing an INSERT, an ObjectClass must be specified.");
      }

      // Without an explicit BaseDN the entry is placed under the connection's DN property;
      // otherwise it goes under the BaseDN column value.
      if (lA.jw(baseDn))
      {
        properties.@is("dn", rdn + "," + properties.kH("DN"));
      }
      else
      {
        // For RDN cn=Bob and BaseDN ou=People,dc=ex, the stored dn is cn=Bob,ou=People,dc=ex.
        properties.@is("dn", rdn + "," + baseDn);
      }

      return columns;
    }

    /// <summary>
    /// Only entries whose key is a column reference count. When table.B throws il, the exception is
    /// caught and that entry is dropped, so the query does not fail.
    /// </summary>
    private string BuildSortString(gSY source)
    {
      EEH sort = new EEH();
      gSv entry;
      gTv columnRef;
      gzq column;
      string name, result;

      using (gXn<gSv> entries = source.OD().B())
      {
        while (entries.MoveNext())
        {
          entry = entries.Current;

          if (entry.f() is gTv)
          {
            columnRef = (gTv) entry.f();
            column = null;

            try
            {
              column = table.B(columnRef.f());
            }
            catch (il)
            {
            }

            if (column != null)
            {
              name = column.w();

              // A sort on Id or RDN is written as dn.
              if (EEX.e(name, "id") || EEX.e(name, "rdn"))
              {
                name = "dn";
              }

              // A space goes to JR before a name when sort.U() is above zero, and "-" goes before
              // the name when entry.w() is (gqX)1.
              if (sort.U() > 0)
              {
                sort.JR(" ");
              }

              if (entry.w() == (gqX) 1)
              {
                sort.JR("-");
              }
              sort.JR(name);
            }
          }
        }
      }

      result = sort.ToString();
      return result;
    }

    /// <summary>
    /// Returns true when this node's criterion was left out, and passes the clause text for kept
    /// criteria to output.JR; the parent branch uses the result to decide whether to keep or drop
    /// its group.
    /// </summary>
    private bool BuildFilter(gXv node, bool enhancedSql, EEH output)
    {
      bool skipped = false;
      gXY branch;
      gTT op;
      EEH part;
      bool leftSkipped, rightSkipped, innerSkipped, reversed;
      gXq comparison;
      EYb.Bp column, constant;
      string oper, ldapType, columnName;
      bool filterable;
      string attribute, value, dataFormat, dnAttribute;
      EEH clause;
      string[] values;

      if (node is gXY)
      {
        branch = (gXY) node;
        op = branch.Ox();
        part = new EEH();

        // (gTT)2 opens with "(|" and (gTT)1 with "(&"; any other operator gets no opener.
        if (op == (gTT) 2)
        {
          part.JR("(|");
        }
        else if (op == (gTT) 1)
        {
          part.JR("(&");
        }

        // Both children are written into part first, so dropping the branch also discards their
        // text.
        leftSkipped = BuildFilter(branch.OD(), enhancedSql, part);
        rightSkipped = BuildFilter(branch.Oi(), enhancedSql, part);
        // Once set, the flag stays set; it is ORed with the children's results.
        hasSkippedCriteria = hasSkippedCriteria || leftSkipped || rightSkipped;

        ///only append the string if neither child was skipped,
        ///or if we were performing an AND.
        if (!(leftSkipped || rightSkipped) || op == (gTT) 1)
        {
          ///if the right side was skipped, remove the opening operator.
          if (rightSkipped)
          {
            part.v(0, 2, "");
          }
          else

          part.JR(")");

          output.JR(part);
        }
      }
      else if (node is gXT)
      {
        // NOT works only with enhancedSql. A skipped inner criterion drops the whole "(!...)"
        // group, and its skip flag is returned.
        if (enhancedSql)
        {
          part = new EEH();
          part.JR("(!");
          innerSkipped = BuildFilter((gXC) ((gXT) node).K(), enhancedSql, part);
          part.JR(")");

          if (!innerSkipped)
          {
            output.JR(part);
          }

          return innerSkipped;
        }
        else

        throw EYg.L("ProviderADQueryValidation", "The NOT operator is not supported when SupportEnhancedSql=false.");
      }
      else if (node is gXq)
      {
        reversed = false;
        comparison = (gXq) node;
        column = new EYb.Bp();
        constant = new EYb.Bp();

        try
        {
          // A column compared with a literal is accepted on either side. When Q() holds the column
          // and r() the literal, reversed makes GetOperator mirror the operator, so a (gwH)2
          // comparison becomes "<=" instead of ">=".
          if (comparison.r() is gTv && comparison.Q() is gOm)
          {
            constant = ToValue(comparison.Q());
            column = ToValue(comparison.r());
          }
          else if (comparison.Q() is gTv && comparison.r() is gOm)
          {
            reversed = true;
            constant = ToValue(comparison.r());
            column = ToValue(comparison.Q());
          }
          else if (enhancedSql)
          {
            // With enhancedSql, any other pairing of operand kinds is skipped; without it, the
            // next statement throws.
            skipped = true;
          }
          else

          throw EYg.L("ProviderADQueryValidation", "You cannot use complex filters when SupportEnhancedSql=false");
        }
        catch (il)
        {
          throw;
        }

        // The operator is computed even for skipped pairs. Their column and constant stay default
        // Bp values with kind 7 and no column, so nothing is written for them.
        oper = GetOperator(comparison, reversed, enhancedSql);
        // Strict comparisons are mapped to inclusive ones, so they are reported as skipped.
        skipped = skipped || (enhancedSql && (comparison.j() == (gwH) 3 || comparison.j() == (gwH) 5));

        // GetOperator returns "skipcriteria" for every operator kind it does not map.
        if (oper.Equals("skipcriteria"))
        {
          if (enhancedSql)
          {
            skipped = true;
          }
          else

          throw EYg.L("ProviderADQueryValidation", "You can only use =, !=, >=, <= and LIKE when SupportEnhancedSql=false");
        }

        ldapType = "";

        // column.c is null when the column side was not resolved to a table column, so the type,
        // filterability and Id/Dn checks are bypassed.
        if (column.c != null)
        {
          columnName = column.c.w();
          ldapType = lA.Sh(column.c.xC("other:ldaptype"), "");
          // The column counts as filterable when lA.SP, given other:filterable with true as its
          // second argument, returns true, or when other:encoding equals exactly "BASE64".
          filterable = lA.SP(column.c.xC("other:filterable"), true) ||
            "BASE64".Equals(column.c.xC("other:encoding"));

          if (!filterable)
          {
            if (enhancedSql)
            {
              skipped = true;
            }
            else

            throw EYg.L("ProviderADQueryValidation", "You cannot filter by constructed or binary attributes when SupportEnhancedSql=false");
          }

          // Any operator other than "=" on Id or Dn clears simpleIdFilter. Only "<>" and "!=" may
          // go further; all others are skipped or throw.
          if ((EEX.e(columnName, "id") || EEX.e(columnName, "dn")) && !EEX.e(oper, "="))
          {
            simpleIdFilter = false;
            if (!(EEX.e(oper, "<>") || EEX.e(oper, "!=")))
            {
              if (enhancedSql)
              {
                skipped = true;
              }
              else

              throw EYg.L("ProviderADQueryValidation", "Only = and != are allowed against Id and Dn when SupportEnhancedSQL=false");
            }
          }
        }

        if (!skipped)
        {
          // A clause is written only when the column side came from FromColumn (kind 4) with a
          // non-empty name, and the literal's kind is neither 3 nor 7. Kind 7 is the Bp default,
          // which FromLiteral keeps for gOA kinds it does not map.
          if (column.I == (EYb.BH) 4 && !column.v.Equals("") &&
           constant.I != (EYb.BH) 7 && constant.I != (EYb.BH) 3)
          {
            attribute = column.c.w();
            value = EscapeValue(constant);
            // When lA.jw holds for the escaped value, the method returns false at once and writes
            // nothing.
            if (lA.jw(value))
            {
              return false;
            }

            // The DN attribute name comes from the DNAttributeFilter setting, passed to lA.Sh with
            // "distinguishedName" as its second argument; dataFormat is read from the column's
            // other:dataFormat property with "delimitedData" as its second argument.
            dataFormat = lA.Sh(table.qb(attribute, "other:dataFormat"), "delimitedData");
            dnAttribute = lA.Sh(settings.kH("DNAttributeFilter"), "distinguishedName");

            if (IsTableColumn(attribute))
            {
              attribute = StripIndexSuffix(attribute);
              if (EEX.e(attribute, "dn"))
              {
                attribute = dnAttribute;
              }
              else if (EEX.e(attribute, "id"))
              {
                ///remove the prefix before the '|' so we can properly filter.
                if (value.IndexOf('|') != -1)
                {
                  value = EEX.Q(value, value.IndexOf('|') + 1);
                }
                attribute = dnAttribute;
              }
              else if (EEX.e(attribute, "rdn") || EEX.e(attribute, "basedn"))
              {
                // RDN and BaseDN set skipped here, and the !skipped test before the single-value
                // AppendComparison keeps them out of that clause.
                if (enhancedSql)
                {
                  skipped = true;
                }
                else

                throw EYg.L("ProviderADQueryValidation", "You cannot filter against BaseDN or RDN when SupportEnhancedSQL=false");
              }

              clause = new EEH();

              // Splitting applies only with enhancedSql and a delimitedData format, and only when
              // the value contains valueDelimiter.
              if (enhancedSql && lA.SA(dataFormat, "delimitedData"))
              {
                if (value.Contains(valueDelimiter))
                {
                  // A multi-valued value in delimited format yields one clause per part. From the
                  // second part onward, the clauses built so far are wrapped as "(&" + prior + clause + ")",
                  // which requires every part to match.
                  values = lA.YV(value, true, valueDelimiter);
                  EEH joined = new EEH();

                  // A part that is exactly "%", or that AppendComparison rejects, adds nothing;
                  // the method returns false after the loop in every case.
                  for (int n = 0; n < values.Length; n++)
                  {
                    ///if the string is just a % sign, skip this one.
                    if (values[n].Equals("%"))
                    {
                      continue;
                    }

                    if (AppendComparison(clause, ldapType, attribute, oper, values[n], enhancedSql))
                    {
                      if (n > 0)
                      {
                        joined.iC(0, "(&");
                        joined.JR(clause.ToString() + ")");
                      }
                      else
                      {
                        joined.JR(clause.ToString());
                      }
                    }

                    clause.K(0);
                  }

                  output.JR(joined);
                  return false;
                }
                else if (oper.Equals("LIKE"))
                {
                  // With LIKE, a value of at least three characters whose EEX.c slice starting at
                  // index 1 contains "*" is reported as skipped, and nothing is written.
                  if (value.Length >= 3 && EEX.c(value, 1, value.Length - 2).Contains("*"))
                  {
                    return true;
                  }
                }
              }

              // A false from AppendComparison, which comes from an unsupported type or operator
              // under enhancedSql, marks the criterion as skipped.
              if (!skipped && AppendComparison(clause, ldapType, attribute, oper, value, enhancedSql))
              {
                output.JR(clause);
              }
              else
              {
                skipped = true;
              }
            }
          }
          else if (enhancedSql)
          {
            skipped = true;
          }
          else

          throw EYg.L("ProviderADQueryValidation", "You cannot use blank or non-constant filters when SupportEnhancedSQL=false");
        }
      }

      return skipped;
    }

    /// <summary>
    /// Returns false for unsupported types and operators when enhancedSql is on, and throws in the
    /// same cases when it is off. Otherwise it passes "(", the comparison pieces and ")" to
    /// output.JR and returns true.
    /// </summary>
    private static bool AppendComparison(EEH output, string ldapType, string attribute, string oper, string value,
      bool enhancedSql)
    {
      // Spaces are removed and letters are lowered, so "Directory String" and "directorystring"
      // take the same branch.
      string type = ldapType.Replace(" ", "").ToLower();

      // These binary-like types accept no operator at all.
      if (type.Equals("aciitem") || type.Equals("audio") || type.Equals("binary") ||
       type.Equals("certificate") || type.Equals("certificatelist") || type.Equals("certificatepair") ||
       type.Equals("fax") || type.Equals("jpeg") || type.Equals("supportedalgorithm"))
      {
        if (enhancedSql)
        {
          return false;
        }
        else

        throw EYg.L(
         "Query Validation",
         lA.ve(
          "The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.",
          oper, attribute, ldapType));
      }
      else
      {
        output.JR("(");

        if (EEX.e(oper, "="))
        {
          output.JR(attribute);
          output.JR("=");
          output.JR(value);
        }
        else if (EEX.e(oper, "<>") || EEX.e(oper, "!="))
        {
          // Inequality is written as a negated equality: the pieces passed are "!(", attribute,
          // "=", value and ")", inside the outer parentheses.
          output.JR("!(");
          output.JR(attribute);
          output.JR("=");
          output.JR(value);
          output.JR(")");
        }
        else if (EEX.e(oper, "<="))
        {
          // <= and >= allow the empty type, boolean, enumeration, integer, the three string types
          // and the two time types; LIKE allows only the empty type and the three string types.
          if (type.Equals("") || type.Equals("boolean") || type.Equals("enumeration") ||
           type.Equals("integer") || type.Equals("ia5string") || type.Equals("printablestring") ||
           type.Equals("directorystring") || type.Equals("utctime") || type.Equals("generalizedtime"))
          {
            output.JR(attribute);
            output.JR("<=");
            output.JR(value);
          }
          else if (enhancedSql)
          {
            return false;
          }
          else

          throw EYg.L(
           "Query Validation",
           lA.ve(
            "The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.",
            oper, attribute, ldapType));
        }
        else if (EEX.e(oper, ">="))
        {
          if (type.Equals("") || type.Equals("boolean") || type.Equals("enumeration") ||
           type.Equals("integer") || type.Equals("ia5string") || type.Equals("printablestring") ||
           type.Equals("directorystring") || type.Equals("utctime") || type.Equals("generalizedtime"))
          {
            output.JR(attribute);
            output.JR(">=");
            output.JR(value);
          }
          else if (enhancedSql)
          {
            return false;
          }

          else

          throw EYg.L(
           "Query Validation",
           lA.ve(
            "The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.",
            oper, attribute, ldapType));
        }
        else if (EEX.e(oper, "LIKE"))
        {
          // LIKE is written with "=" exactly as equality is, and the value text is passed through
          // unchanged.
          if (type.Equals("") || type.Equals("ia5string") || type.Equals("printablestring") ||
           type.Equals("directorystring"))
          {
            output.JR(attribute);
            output.JR("=");
            output.JR(value);
          }
          else if (enhancedSql)
          {
            return false;
          }
          else
          {
            throw EYg.L(
              "Query Validation",
              lA.ve(
              "The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.",
              oper, attribute, ldapType));
          }
        }
        else if (enhancedSql)
        {
          return false;
        }
        else
        {
          throw new il("ProviderADQueryValidation", "The operator \"" + oper + "\" is not supported when SupportEnhancedSQL=false");
        }
      }

      output.JR(")");
      return true;
    }

    /// <summary>
    /// The six lA.YE calls run in a fixed order, each on the previous result, so the "%" and "**"
    /// pairs see text that the "*", "(", ")" and "\\," pairs have already produced.
    /// </summary>
    private static string EscapeValue(EYb.Bp item)
    {
      string escaped = lA.YE(item.v, "*", "\\*");
      escaped = lA.YE(escaped, "(", "\\(");
      escaped = lA.YE(escaped, ")", "\\)");
      escaped = lA.YE(escaped, "\\,", "\\\\,");
      escaped = lA.YE(escaped, "%", "*");
      escaped = lA.YE(escaped, "**", "*");

      string result = escaped;

      return result;
    }

    /// <summary>
    /// Scans table.h(0) through table.h(table.I() - 1) with EEX.e and returns false when no index
    /// matches.
    /// </summary>
    private bool IsTableColumn(string name)
    {
      for (int index = 0; index < table.I(); index++)
      {
        string columnName = table.h(index);

        if (EEX.e(columnName, name))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Follows the same rule as EYY.g: the part before the last underscore is returned when lA.jK
    /// does not hold for the text after it; otherwise name is returned unchanged.
    /// </summary>
    private static string StripIndexSuffix(string name)
    {
      string suffix;

      if (name.Contains("_"))
      {
        suffix = EEX.Q(name, name.LastIndexOf("_") + 1);
        if (!lA.jK(suffix))
        {
          return EEX.c(name, 0, name.LastIndexOf("_"));
        }
      }

      return name;
    }

    /// <summary>
    /// Mirrors only "&gt;=" and "&lt;=", so "&gt;=" gives "&lt;="; "=", "!=" and "LIKE" read the
    /// same from either side.
    /// </summary>
    private string ReverseOperator(string oper)
    {
      string result;

      if (oper.Equals(">="))
      {
        result = "<=";
      }
      else if (oper.Equals("<="))
      {
        result = ">=";
      }
      else
      {
        result = oper;
      }

      return result;
    }

    /// <summary>
    /// (gwH)1 maps to "=", 6 to "!=", 2 to "&gt;=", 4 to "&lt;=" and 11 to "LIKE". Kinds 3 and 5
    /// join "&gt;=" and "&lt;=" only with enhancedSql, and every other kind becomes "skipcriteria".
    /// </summary>
    private string GetOperator(gXq comparison, bool reversed, bool enhancedSql)
    {
      string oper = "";
      string result;

      if (comparison.j() == (gwH) 1)
      {
        oper = "=";
      }
      else if (comparison.j() == (gwH) 6)
      {
        oper = "!=";
      }
      else if (comparison.j() == (gwH) 2 || (enhancedSql && comparison.j() == (gwH) 3))
      {
        oper = ">=";
      }
      else if (comparison.j() == (gwH) 4 || (enhancedSql && comparison.j() == (gwH) 5))
      {
        oper = "<=";
      }
      else if (comparison.j() == (gwH) 11)
      {
        oper = "LIKE";
      }
      else
      {
        oper = "skipcriteria";
      }

      if (reversed)
      {
        oper = ReverseOperator(oper);
      }

      result = oper;
      return result;
    }

    /// <summary>
    /// Converts column references and literals; any other node gives a default Bp with kind 7 and
    /// no column, which BuildFilter never writes.
    /// </summary>
    private EYb.Bp ToValue(gXv node)
    {
      EYb.Bp value = new EYb.Bp();
      EYb.Bp result;

      if (node is gTv)
      {
        value = FromColumn((gTv) node);
      }
      else if (node is gOm)
      {
        value = FromLiteral((gOm) node);
      }

      result = value;
      return result;
    }

    /// <summary>
    /// Kind 4 marks a column operand; v holds the resolved column's w(), or "" when FindColumn
    /// returns null.
    /// </summary>
    private EYb.Bp FromColumn(gTv columnRef)
    {
      EYb.Bp value = new EYb.Bp();
      value.I = (EYb.BH) 4;

      gzq column = FindColumn(columnRef.f());
      value.c = column;
      value.v = column != null ? column.w() : "";

      EYb.Bp result = value;
      return result;
    }

    /// <summary>
    /// gOA kinds 2, 4 and 3 map to kinds 0, 1 and 2, kind 1 maps to 6 with v set to null, and any
    /// other kind keeps the default 7.
    /// </summary>
    private EYb.Bp FromLiteral(gOm literal)
    {
      EYb.Bp value = new EYb.Bp();
      gOl data = literal.AZ();
      EYb.Bp result;

      if (data.K() == (gOA) 2)
      {
        value.I = (EYb.BH) 0;
      }
      else if (data.K() == (gOA) 4)
      {
        value.I = (EYb.BH) 1;
      }
      else if (data.K() == (gOA) 3)
      {
        value.I = (EYb.BH) 2;
      }

      // The text is read before the kind 1 check, which then overwrites it with null.
      value.v = data.v((string) null);

      if (data.K() == (gOA) 1)
      {
        value.I = (EYb.BH) 6;
        value.v = null;
      }

      result = value;
      return result;
    }

    ///	<summary>
    ///use this on column references
    ///in the criteria portion
    ///</summary>
    private gzq FindColumn(string name)
    {
      gzq column = null;
      gzq result;

      try
      {
        // A failed lookup is rethrown with the column and table names; when the table is null or
        // U() holds, null is returned and FromColumn then leaves the value blank.
        if (table != null && !table.U())
        {
          column = table.B(name);
        }
      }
      catch (System.Exception)
      {
        throw EYg.L("", "Unrecognized column [{0}] in query for table [{1}].", name,
                                               table.j(0));
      }

      result = column;
      return result;
    }

    public sealed class Bp
    {
      public string v = "";
      public EYb.BH I = (EYb.BH) 7;
      public gzq c = null;

      public Bp()
      {
      }
    }
  }
}
