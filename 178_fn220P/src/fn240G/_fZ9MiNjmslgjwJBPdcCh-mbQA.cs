/*
 * Turns a parsed filter expression over one table into name/value filters for a query string,
 * checks and normalizes values written to that table, and maps error responses to typed errors.
 * gyH keeps per-table state: x(iDA) walks the expression, fills the filter list, usedColumns and
 * skippedComparisons, and records anything it cannot translate in L by category. x(string[],
 * string) then renders that list, so the walk must run first; q does both in that order, while J
 * collects comparisons on its own. gyu loads table definitions for Select and builds default WHERE
 * or subquery entries for user and default-valued columns. gyJ checks a response's status and
 * error text against fixed phrase tables and throws a not-found, auth or generic error.
 */
using System;
using System.Collections.Generic;

namespace fn240G
{
  /// <summary>
  /// One instance accumulates filters and side tables for a single table; the table must be set
  /// through Y(DF) before calling any method that reads this.table.
  /// </summary>
  internal class gyH
  {
    /// <summary>
    /// Read only by CheckLoginIdFilter, to look up the LoginId value.
    /// </summary>
    private iDg settings;

    /// <summary>
    /// Reports whether BuildCustomQuery has succeeded at least once; nothing in this class clears
    /// the flag.
    /// </summary>
    public bool R()
    {
      bool c = this.queryBuilt;
      return c;
    }

    /// <summary>
    /// Turns on the LoginId check in CheckLoginIdFilter.
    /// </summary>
    public void e(bool c)
    {
      this.checkLoginId = c;
    }

    public void t(iDg c)
    {
      this.settings = c;
    }

    public void Y(DF c)
    {
      this.table = c;
    }

    /// <summary>
    /// Same as i with d false, so path-parameter columns go to this.filters instead of the returned
    /// values.
    /// </summary>
    public iTH<zg> F(iDK<iDb> c, MiN d)
    {
      iTH<zg> f;
      f = this.i(c, false, d);
      return f;
    }

    /// <summary>
    /// Converts each input row into a zg value bound to its column definition, normalizing the
    /// literal through Z first. Path-parameter columns are diverted into this.filters as TX entries
    /// unless d is true. Every row's column, diverted or kept, counts toward the required set, and
    /// a required column still missing after the rows are disposed raises an error.
    /// </summary>
    public iTH<zg> i(iDK<iDb> c, bool d, MiN f)
    {
      gEE required;
      iTH<zg> values = new iTH<zg>();
      iDw<iDb> rows = null;
      bool skip;
      required = this.GetRequiredColumns(f);
      try
      {
        rows = c.U();
        while (rows.MoveNext())
        {
          iDb row;
          zg value;
          row = rows.Current;
          value = new zg();
          value.S = this.table.D(row.g());
          // Z rewrites the row's literal in place before it is copied into value, so date formats
          // and allowed-value checks apply to inserted values too.
          Z(row.PX(), value.S);
          value = (zg)cP.V((MNS)row.PX(), (zM)value);
          bool isPathParameter;
          isPathParameter = Pi.lP(value.S.yS("other:isPathParameter"), false);
          // The condition reduces to isPathParameter && !d: a path column with d false is
          // diverted, and with d true it is kept as a value.
          skip = isPathParameter && !d && (isPathParameter || value.S.xx() == null);
          if (!skip)
          {
            values.Add(value);
          }
          else
          {
            this.filters.Add(new TX(row.g(), value.c));
          }
          // Lower-cased so it matches the keys added by GetRequiredColumns.
          required.Remove(value.S.U().ToLower());
        }
      }
      finally
      {
        // rows stays null if c.U() throws, so Dispose is attempted only on an enumerator that was
        // obtained.
        skip = rows == null;
        if (!skip)
        {
          ((IDisposable)rows).Dispose();
        }
      }
      skip = required.Count <= 0;
      if (!skip)
      {
        // Example: an Insert that lacks id and name reports '[id, name]' together with the
        // operation text from cP.ME.
        throw gLK.fG("", "The columns '{0}' are required to perform the '{1}' operation!", new string[2] { K(required), cP.ME(f) });
      }
      return values;
    }

    /// <summary>
    /// Joins the names in brackets with ', ' between them: {a, b} gives '[a, b]' and an empty set
    /// gives '[]'. Because index advances before the length test, no separator follows the last
    /// name.
    /// </summary>
    public static string K(gEE c)
    {
      gEc builder;
      string[] names;
      string text;
      builder = new gEc();
      builder.dd("[");
      names = Pi.BT(c);
      int index = 0;
      while (index < names.Length)
      {
        builder.dd(names[index]);
        bool last;
        last = (index = index + 1) >= names.Length;
        if (!last)
        {
          builder.dd(", ");
        }
      }
      text = builder.dd("]").ToString();
      return text;
    }

    /// <summary>
    /// Only Insert and Update have required columns; any other operation returns an empty set, so
    /// the check in i passes. Names are stored lower-cased with an empty value.
    /// </summary>
    private gEE GetRequiredColumns(MiN c)
    {
      gEE required;
      string property;
      required = new gEE();
      property = "";
      bool other;
      other = !(c == MiN.Insert);
      if (!other)
      {
        property = "other:insertrequired";
      }
      else
      {
        other = !(c == MiN.Update);
        if (!other)
        {
          property = "other:updaterequired";
        }
        else
        {
          return required;
        }
      }
      MMq[] columns;
      columns = this.table.Y();
      for (int n = 0; n < columns.Length; n++)
      {
        MMq column;
        column = columns[n];
        bool notRequired;
        notRequired = !Pi.lU(column.yS(property), false);
        if (!notRequired)
        {
          required.F(column.U().ToLower(), "");
        }
      }
      return required;
    }

    /// <summary>
    /// Runs the expression walk only for its effect on this.filters, discards its result, and then
    /// renders the query.
    /// </summary>
    public string q(iDA c, string[] d, string f)
    {
      string h;
      x(c);
      h = x(d, f);
      return h;
    }

    /// <summary>
    /// A successful custom template replaces the default rendering of this.filters with the c
    /// statements. Either way the filters are appended after it, and the '?' test tells gLM.q
    /// whether the text so far already opens a query string.
    /// </summary>
    public string x(string[] c, string d)
    {
      string f, h;
      f = this.BuildCustomQuery(d);
      bool j;
      // Reads the field rather than a local result, so a template built in any earlier call also
      // suppresses the default rendering here.
      j = this.queryBuilt;
      if (!j)
      {
        f = cP.A(this.filters, c, true, true, true);
      }
      h = f + gLM.q(this.filters, true, f.IndexOf('?') == -1, true);
      return h;
    }

    /// <summary>
    /// Renders the template against a clone of the filters, so a throw inside cP.A leaves
    /// this.filters untouched. The clone and the queryBuilt flag are committed only on success. An
    /// empty template or a failure yields ''.
    /// </summary>
    private string BuildCustomQuery(string c)
    {
      iTH<TX> copy;
      string query;
      bool empty;
      empty = Pi.hF(c);
      if (empty)
      {
        query = "";
      }
      else
      {
        try
        {
          copy = (iTH<TX>)this.filters.Clone();
          string[] statements;
          statements = new string[1] { c };
          query = cP.A(copy, statements, true, true, false);
          this.queryBuilt = true;
          this.filters = copy;
        }
        catch (System.Exception)
        {
          query = "";
        }
      }
      return query;
    }

    /// <summary>
    /// Drops each filter whose gLi.A() is false and records its Y() under Unsupported. The index
    /// advances only on a kept entry, because removal shifts the next entry into position d. Every
    /// entry is cast to gLi, so at this point the list may hold only gLi filters.
    /// </summary>
    public bool Y()
    {
      bool removed;
      removed = false;
      int d = 0;
      while (d < this.filters.SC())
      {
        bool keep;
        keep = ((gLi)this.filters.IX(d)).A();
        if (keep)
        {
          d++;
        }
        else
        {
          this.LF(Mgv.Unsupported, ((gLi)this.filters.IX(d)).Y());
          this.filters.l(d);
          removed = true;
        }
      }
      return removed;
    }

    /// <summary>
    /// Renders path-parameter comparisons as filters, because h is false, and discards the value
    /// list.
    /// </summary>
    public string N(iDA c, string d)
    {
      string f;
      f = this.J(c, new iTH<zg>(), d, false);
      return f;
    }

    /// <summary>
    /// Matches the comparisons in c to table columns by lower-cased name. Path-parameter columns
    /// become zg values in d when h is true, and filters in this.filters otherwise. Other columns
    /// contribute only when marked iscudfilter, and they go to a separate cudFilters list. Both
    /// lists are rendered with f as the statement, cudFilters after the main filters.
    /// </summary>
    public string J(iDA c, iTH<zg> d, string f, bool h)
    {
      MFw<string, iXM> comparisons;
      iTH<TX> cudFilters;
      MMq[] columns;
      MMq column;
      zg value;
      iXM comparison;
      MNS literal;
      iXJ list;
      string query;
      comparisons = new MFw<string, iXM>();
      this.CollectComparisons(comparisons, c);
      cudFilters = new iTH<TX>();
      columns = this.table.Y();
      bool ad;
      for (int index = 0; index < columns.Length; index++)
      {
        column = columns[index];
        // ad is true for ordinary columns, so the first branch below handles path and CUD path
        // parameters.
        ad = !Pi.lP(column.yS("other:isPathParameter"), false) && !Pi.lP(column.yS("other:isCUDPathParameter"), false);
        if (!ad)
        {
          ad = !h || !comparisons.ContainsKey((object)column.U().ToLower());
          if (!ad)
          {
            value = new zg();
            comparison = comparisons.p(column.U().ToLower());
            // A literal becomes a single value and a list becomes a multi-value; any other operand
            // yields null, and nothing is added.
            ad = !(comparison.A() is MNS);
            if (!ad)
            {
              literal = (MNS)comparison.A();
              cP.V(literal, (zM)value);
              value.S = column;
            }
            else
            {
              ad = !(comparison.A() is iXJ);
              if (!ad)
              {
                list = (iXJ)comparison.A();
                cP.N(list, (zM)value);
                value.S = column;
              }
              else
              {
                value = null;
              }
            }
            ad = value == null;
            if (!ad)
            {
              d.Add(value);
            }
          }
          else
          {
            ad = !comparisons.ContainsKey((object)column.U().ToLower());
            if (!ad)
            {
              this.AddFilter(comparisons.p(column.U().ToLower()), column, this.filters);
            }
          }
        }
        else
        {
          // An ordinary column reaches the CUD list only when it is flagged iscudfilter and also
          // compared in c.
          ad = !Pi.lP(column.yS("other:iscudfilter"), false) || !comparisons.ContainsKey((object)column.U().ToLower());
          if (!ad)
          {
            this.AddFilter(comparisons.p(column.U().ToLower()), column, cudFilters);
          }
        }
      }
      string[] statements;
      statements = new string[1] { f };
      query = cP.A(this.filters, statements, true, true, true);
      ad = cudFilters.SC() <= 0;
      if (!ad)
      {
        // When the main query already holds parameters, the CUD filters are appended without
        // opening a new query string.
        query = query + gLM.q(cudFilters, true, query.IndexOf('?') == -1, true);
      }
      return query;
    }

    /// <summary>
    /// Walks binary nodes depth first, left before right, and indexes each comparison by its
    /// lower-cased column name. Other node kinds are ignored.
    /// </summary>
    private void CollectComparisons(MFw<string, iXM> c, iDA d)
    {
      iXN node;
      iXM comparison;
      bool j;
      j = !(d is iXN);
      if (!j)
      {
        node = (iXN)d;
        this.CollectComparisons(c, node.R());
        this.CollectComparisons(c, node.i());
      }
      else
      {
        j = !(d is iXM);
        if (!j)
        {
          comparison = (iXM)d;
          c.K(comparison.o().ToLower(), comparison);
        }
      }
    }

    /// <summary>
    /// Returns true only when every part of the expression became a filter. AND nodes evaluate both
    /// sides before combining, so unsupported parts on the right are still recorded when the left
    /// side fails. Any other binary node is rejected as a whole: its subtree is drained through a
    /// work list, and each leaf is logged as Unsupported.
    /// </summary>
    public bool x(iDA c)
    {
      bool u;
      bool z;
      z = !(c is iXN);
      if (!z)
      {
        iXN node;
        izg op;
        node = (iXN)c;
        op = node.o();
        z = op == izg.And;
        if (!z)
        {
          gEH<iDA> pending;
          iDA item;
          pending = new gEH<iDA>();
          pending.N(node.R());
          pending.N(node.i());
          // Nested binary nodes and iXR wrappers are expanded in the work list, so only leaves get
          // logged.
          while (pending.w() > 0)
          {
            item = pending.q();
            z = !(item is iXN);
            if (!z)
            {
              pending.N(((iXN)item).R());
              pending.N(((iXN)item).i());
            }
            else
            {
              z = !(item is iXR);
              if (!z)
              {
                pending.N(((iXR)item).q());
              }
              else
              {
                this.LF(Mgv.Unsupported, item);
              }
            }
          }
          u = false;
        }
        else
        {
          bool left;
          bool right;
          left = this.x(node.R());
          right = this.x(node.i());
          u = !left ? false : right;
        }
      }
      else
      {
        z = !(c is iXR);
        if (!z)
        {
          u = this.x(((iXR)c).q());
        }
        else
        {
          z = !(c is iXg);
          if (!z)
          {
            // For an iXg whose i() is a column, the node itself is logged; otherwise its value
            // operand is logged.
            z = !(((iXg)c).i() is iXF);
            if (!z)
            {
              this.LF(Mgv.Unsupported, c);
            }
            else
            {
              this.LF(Mgv.Unsupported, ((iXM)c).A());
            }
            u = false;
          }
          else if (c is iXM && ((iXM)c).i() is iXF)
          {
            iXM comparison;
            iXF column;
            comparison = (iXM)c;
            column = (iXF)comparison.i();
            z = this.CheckLoginIdFilter(comparison);
            if (!z)
            {
              u = false;
            }
            else
            {
              MMq definition;
              definition = this.table.D(column.g());
              // Example: a '>' comparison on a column without supportedoperators falls back to '='
              // only, so it is logged and rejected.
              z = !this.IsOperatorSupported(comparison.U(), definition) || !this.IsFilterable(definition);
              if (!z)
              {
                // Short-circuit: when the column is already used, no second filter is added.
                u = this.MarkColumnUsed(comparison, definition) && this.AddValueFilter(comparison, definition);
              }
              else
              {
                this.LF(Mgv.Unsupported, comparison);
                u = false;
              }
            }
          }
          else
          {
            this.LF(Mgv.Unsupported, c);
            u = false;
          }
        }
      }
      return u;
    }

    /// <summary>
    /// Allows at most one comparison per column. With 'a &gt; 1 AND a &lt; 5', the second
    /// comparison on a is logged as Unsupported and the walk returns false.
    /// </summary>
    private bool MarkColumnUsed(iXM c, MMq d)
    {
      bool f;
      bool h;
      h = !this.usedColumns.Contains(d.U().ToLower());
      if (!h)
      {
        this.LF(Mgv.Unsupported, c);
        f = false;
      }
      else
      {
        this.usedColumns.Add(d.U().ToLower());
        f = true;
      }
      return f;
    }

    /// <summary>
    /// Keeps the first literal value seen for each key column, keyed by lower-cased column name.
    /// Later comparisons on the same key and non-literal values are ignored.
    /// </summary>
    private void StoreKeyValue(iXM c, MMq d)
    {
      iXF column;
      column = (iXF)c.i();
      bool h;
      h = !this.IsKey(d) || this.keyFilterValues.ContainsKey((object)column.g().ToLower()) || !(c.A() is MNS);
      if (!h)
      {
        this.keyFilterValues.K(column.g().ToLower(), c.A().PG().V(""));
      }
    }

    /// <summary>
    /// Only literal operands become filters. An empty value on a key or path-parameter column
    /// throws a 500 error; on any other column it is logged as Unsupported and skipped. For
    /// non-literal operands, MNE values log the operand itself and other operands log the
    /// comparison.
    /// </summary>
    private bool AddValueFilter(iXM c, MMq d)
    {
      bool added;
      bool k;
      string value;
      bool mandatory;
      k = !(c.A() is MNS);
      if (!k)
      {
        value = c.A().PG().V(null);
        mandatory = d.s() || Pi.lU(d.yS("other:isPathParameter"), false);
        k = !mandatory || !Pi.hF(value);
        if (!k)
        {
          object[] args;
          args = new object[1] { d.U() };
          throw gLK.fG("500", "The column: '{0}' cannot be set to null or empty", args);
        }
        k = !Pi.hF(value);
        if (!k)
        {
          this.LF(Mgv.Unsupported, c);
        }
        else
        {
          this.AddFilter(c, d, this.filters);
          return true;
        }
      }
      else
      {
        k = !(c.A() is MNE);
        if (!k)
        {
          this.LF(Mgv.Unsupported, c.A());
        }
        else
        {
          this.LF(Mgv.Unsupported, c);
        }
      }
      added = false;
      return added;
    }

    /// <summary>
    /// Z runs first, so the stored key value, the captured output and the filter value all use the
    /// normalized literal. The filter gets the internalName property, or the column name when that
    /// is empty, and is added to f, which is this.filters or J's CUD list.
    /// </summary>
    private void AddFilter(iXM c, MMq d, iTH<TX> f)
    {
      bool h;
      h = !(d == null);
      if (!h)
      {
        return;
      }
      Z(c.A(), d);
      this.StoreKeyValue(c, d);
      this.CaptureValue(c, d);
      f.Add(new gLi(this.GetFilterName(c, d), c.A().PG().V(""), Pi.lG(d.yS("other:internalName"), d.U()), this.GetOperator(c, d)).m(c));
    }

    /// <summary>
    /// Without a complexfilter property, every comparison renders as '='. With one, the operator
    /// becomes a suffix token, for example GreaterThan gives '=gt:', and unlisted operators fall
    /// back to the comparison's own m() text.
    /// </summary>
    private string GetOperator(iXM c, MMq d)
    {
      string f, h;
      iSA op;
      op = c.U();
      h = "";
      bool k;
      k = Pi.hF(d.yS("other:complexfilter"));
      if (!k)
      {
        f = "=";
      }
      else
      {
        k = !(op == iSA.NotEqual);
        if (!k)
        {
          h = "=not:";
        }
        else
        {
          k = !(op == iSA.GreaterThan);
          if (!k)
          {
            h = "=gt:";
          }
          else
          {
            k = !(op == iSA.GreaterThanOrEqual);
            if (!k)
            {
              h = "=gte:";
            }
            else
            {
              k = !(op == iSA.LessThan);
              if (!k)
              {
                h = "=lt:";
              }
              else
              {
                k = !(op == iSA.LessThanOrEqual);
                if (!k)
                {
                  h = "=lte:";
                }
                else
                {
                  h = c.m();
                }
              }
            }
          }
        }
        f = h;
      }
      return f;
    }

    /// <summary>
    /// filterName overrides everything. Otherwise a complexfilter base gets a direction suffix:
    /// base 'Date' with '&gt;' gives 'DateAfter' and with '&lt;' gives 'DateBefore'. With neither
    /// property, the comparison's column name o() is used.
    /// </summary>
    private string GetFilterName(iXM c, MMq d)
    {
      string f, h;
      bool j;
      j = Pi.hF(d.yS("other:filterName"));
      if (!j)
      {
        h = d.yS("other:filterName");
      }
      else
      {
        j = Pi.hF(d.yS("other:complexfilter"));
        if (!j)
        {
          f = d.yS("other:complexfilter");
          j = !Pi.ln(">", c.m());
          if (!j)
          {
            h = f + "After";
          }
          else
          {
            j = !Pi.ln("<", c.m());
            if (!j)
            {
              h = f + "Before";
            }
            else
            {
              h = f;
            }
          }
        }
        else
        {
          h = c.o();
        }
      }
      return h;
    }

    /// <summary>
    /// The two captures exclude each other: a column mirrored to output is not also captured as a
    /// key. Mirrored entries are keyed by the comparison's name as written, key entries by the
    /// lower-cased column name. Exceptions are swallowed, so a capture failure never stops
    /// AddFilter from adding the filter.
    /// </summary>
    private void CaptureValue(iXM c, MMq d)
    {
      try
      {
        string f;
        string h;
        bool k;
        k = !this.mirrorOutputs || !Pi.lP(d.yS("other:mirrortooutput"), false);
        if (!k)
        {
          f = c.A().PG().V("");
          h = c.o();
          this.mirroredOutputs.K(h, f);
        }
        else
        {
          k = !this.captureKeys || !d.s();
          if (!k)
          {
            this.keyValues.K(d.U().ToLower(), c.A().PG().V(""));
          }
        }
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Rewrites the literal in place according to the column definition; a null column or
    /// non-literal input is left alone. When K() is 6 or 5, the value is reparsed and reformatted
    /// with the column's format property or the default pattern shown, and a value that fails to
    /// parse is kept as given. Otherwise a comma-separated values list restricts the value.
    /// </summary>
    public static void Z(iDA c, MMq d)
    {
      bool aa;
      aa = d != null && c is MNS;
      if (!aa)
      {
        return;
      }
      MNS literal;
      literal = (MNS)c;
      aa = !(d.K() == 6);
      if (!aa)
      {
        string format;
        format = Pi.lG(d.yS("other:dateTimeFormat"), "yyyy-MM-dd'T'HH:mm:ss");
        try
        {
          string text;
          text = bu.LI(literal.PG().V(""), false, true).hB(format, false);
          literal.Y(new MNc(MND.String, text));
        }
        catch (System.Exception)
        {
        }
      }
      else
      {
        aa = !(d.K() == 5);
        if (!aa)
        {
          string format;
          format = Pi.lG(d.yS("other:dateFormat"), "yyyy-MM-dd");
          try
          {
            string text;
            text = Ti.A(literal.PG().V("")).N(format);
            literal.Y(new MNc(MND.String, text));
          }
          catch (System.Exception)
          {
          }
        }
        else
        {
          aa = Pi.hF(d.yS("other:values"));
          if (!aa)
          {
            string allowed;
            allowed = d.yS("other:values");
            string[] options;
            options = Pi.tU(allowed, ",");
            string value;
            value = literal.PG().V("");
            bool found;
            found = false;
            for (int index = 0; index < options.Length; index++)
            {
              string option;
              option = options[index];
              aa = !Pi.ln(option, value);
              if (!aa)
              {
                // The list entry's own spelling replaces the input, so the stored value is the
                // entry as written in the values property.
                value = option;
                found = true;
                break;
              }
            }
            if (!found)
            {
              // The message shows the rejected value and the full allowed list.
              throw gLK.fG("500", "The value '{0}' is not allowed for the column '{1}', the allowed values are '{2}'", new object[3] { value, d.U(), allowed });
            }
            // The literal keeps its original kind through cP.MM; only the text changes.
            literal.Y(new MNc(cP.MM(literal.D()), value));
          }
        }
      }
    }

    /// <summary>
    /// A column is filterable when it is a path parameter, is flagged filterable, or has a
    /// filterName or complexfilter that names it in the query.
    /// </summary>
    private bool IsFilterable(MMq c)
    {
      bool d;
      d = Pi.lP(c.yS("other:isPathParameter"), false) || Pi.lP(c.yS("other:filterable"), false) || !Pi.hF(c.yS("other:filterName")) || !Pi.hF(c.yS("other:complexfilter"));
      return d;
    }

    /// <summary>
    /// Returns false only when the check is enabled, the comparison is on a column that is both key
    /// and path parameter, and the LoginId setting matches 'ALL'. The comparison is then logged and
    /// remembered in skippedComparisons for p. Every other case returns true.
    /// </summary>
    private bool CheckLoginIdFilter(iXM c)
    {
      bool j;
      j = !this.checkLoginId;
      if (!j)
      {
        j = !(c.i() is iXF);
        if (!j)
        {
          MMq column;
          string loginId;
          column = this.table.D(c.o());
          j = column.s() && Pi.lU(column.yS("other:isPathParameter"), false);
          if (!j)
          {
            return true;
          }
          loginId = cP.Bo(this.settings.PI(), "LoginId");
          j = loginId == null || !Pi.ln(loginId, "ALL");
          if (!j)
          {
            this.LF(Mgv.Unsupported, c);
            this.skippedComparisons.K(c, "");
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Creates the list for a category on first use, so callers of J() see only categories that
    /// received entries.
    /// </summary>
    protected internal void LF(Mgv c, object d)
    {
      iTH<object> f;
      f = this.L.p(c);
      bool h;
      h = !(f == null);
      if (!h)
      {
        f = new iTH<object>();
        this.L.K(c, f);
      }
      f.Add(d);
    }

    /// <summary>
    /// True only for comparisons skipped by CheckLoginIdFilter; input that is not a comparison
    /// gives false.
    /// </summary>
    public bool p(object c)
    {
      iXM comparison;
      bool f;
      bool h;
      h = !(c is iXM);
      if (!h)
      {
        comparison = (iXM)c;
        f = this.skippedComparisons.ContainsKey((object)comparison);
      }
      else
      {
        f = false;
      }
      return f;
    }

    public MFw<Mgv, iTH<object>> J()
    {
      MFw<Mgv, iTH<object>> c = this.L;
      return c;
    }

    private bool IsKey(MMq c)
    {
      bool d;
      bool f;
      f = !c.s();
      if (!f)
      {
        d = true;
      }
      else
      {
        d = false;
      }
      return d;
    }

    /// <summary>
    /// With no column definition, only Equal passes. Otherwise cP.BD tests the operator against the
    /// supportedoperators property, which defaults to '='.
    /// </summary>
    private bool IsOperatorSupported(iSA c, MMq d)
    {
      bool h;
      bool j;
      j = !(d == null);
      if (!j)
      {
        h = c == iSA.Equal;
      }
      else
      {
        string f;
        f = Pi.lG(d.yS("other:supportedoperators"), "=");
        h = cP.BD(f, c);
      }
      return h;
    }

    public void l(bool c)
    {
      this.mirrorOutputs = c;
    }

    public void w(bool c)
    {
      this.captureKeys = c;
    }

    public MFw<string, string> H()
    {
      MFw<string, string> c = this.mirroredOutputs;
      return c;
    }

    public MFw<string, string> t()
    {
      MFw<string, string> c = this.keyValues;
      return c;
    }

    /// <summary>
    /// Parts of the expression that could not be translated, grouped by category; filled by LF and
    /// exposed through J().
    /// </summary>
    protected internal MFw<Mgv, iTH<object>> L = new MFw<Mgv, iTH<object>>();
    private MFw<string, string> mirroredOutputs = new MFw<string, string>();
    private MFw<string, string> keyValues = new MFw<string, string>();
    private bool mirrorOutputs = false;
    private bool captureKeys = false;
    /// <summary>
    /// Shared by the walk, J and i; BuildCustomQuery may replace it with a modified clone.
    /// </summary>
    private iTH<TX> filters = new iTH<TX>();
    private DF table = null;
    private bool checkLoginId = false;
    private bool queryBuilt = false;
    private MFw<string, string> keyFilterValues = new MFw<string, string>();
    /// <summary>
    /// Keyed by the comparison object itself, so p only matches the same instance.
    /// </summary>
    private MFw<iXM, string> skippedComparisons = new MFw<iXM, string>();
    /// <summary>
    /// Lower-cased names of the columns already filtered, used by MarkColumnUsed.
    /// </summary>
    private System.Collections.Generic.HashSet<string> usedColumns = new System.Collections.Generic.HashSet<string>();
  }

  /// <summary>
  /// Adds default filters per table for a request, using table definitions that are loaded only
  /// when the operation is a Select.
  /// </summary>
  internal class gyu : gwD
  {
    /// <summary>
    /// Sy looks names up after lower-casing them.
    /// </summary>
    private MFw<string, DF> tables = new MFw<string, DF>();

    public gyu(KR a, PS d) : base(a, d)
    {
    }

    /// <summary>
    /// Only Select loads tables and sets base.X; a load failure is rethrown as a 500 bv carrying
    /// the message from Pi.JR. base.vQ runs for every operation, after the load.
    /// </summary>
    public override void vQ(MgX a)
    {
      bool e;
      e = !(a.e().w() == MiN.Select);
      if (!e)
      {
        base.X = true;
        try
        {
          this.tables = this.dfk.fa(a.e().A());
        }
        catch (System.Exception d)
        {
          throw new bv("500", Pi.JR(d), d);
        }
      }
      base.vQ(a);
    }

    /// <summary>
    /// Returns null for unknown tables. For known ones it builds the defaults and reports their
    /// count through q before returning them.
    /// </summary>
    public override iTH<gwD.Ln> Sy(string a, string d)
    {
      iTH<gwD.Ln> e, f;
      a = a.ToLower();
      bool h;
      h = !this.tables.ContainsKey((object)a);
      if (!h)
      {
        e = this.BuildDefaultFilters(this.tables.p(a), a);
        this.q(a, e.SC());
        f = e;
      }
      else
      {
        f = null;
      }
      return f;
    }

    /// <summary>
    /// UserId and LoginId columns go through AddUserFilter. Other columns with an info:default
    /// value get a literal WHERE filter unless R reports the column for this table. Quotes in the
    /// default are doubled, so a Note default of it's becomes WHERE Note='it''s'.
    /// </summary>
    private iTH<gwD.Ln> BuildDefaultFilters(DF a, string d)
    {
      iTH<gwD.Ln> e = new iTH<gwD.Ln>();
      bool useSubQuery;
      bool isUsersTable;
      MMq[] columns;
      bool p;
      string[] r;
      p = !gLM.l((KR)this.dfk, d);
      if (!p)
      {
        gLM.l((KR)this.dfk);
      }
      useSubQuery = gLM.H(this.dfk);
      r = new string[2]
      {
        "usersv4",
        "users"
      };
      // Marks the two user table names, which AddUserFilter excludes from subqueries.
      isUsersTable = Pi.AQ(r, d, true);
      columns = a.Y();
      for (int z = 0; z < columns.Length; z++)
      {
        MMq column;
        column = columns[z];
        p = !Pi.ln(column.U(), "UserId");
        if (!p)
        {
          this.AddUserFilter(column, "userid", d, isUsersTable, e, useSubQuery);
        }
        else
        {
          p = !Pi.ln(column.U(), "LoginId");
          if (!p)
          {
            this.AddUserFilter(column, "loginid", d, isUsersTable, e, useSubQuery);
          }
          else
          {
            p = Pi.hF(column.yS("info:default")) || this.R(d, column.U().ToLower(), new iSA[0]);
            if (!p)
            {
              string k;
              k = column.yS("info:default");
              string aa = column.U();
              string ab = "";
              string ac = "";
              r = new string[5]
              {
                "WHERE ",
                column.U(),
                "='",
                k.Replace("'", "''"),
                "'"
              };
              gwD.Ln l;
              l = new gwD.Ln(aa, ab, ac, string.Concat(r));
              l.dfn = gwD.Lp.Filter;
              e.Add(l);
            }
          }
        }
      }
      return e;
    }

    /// <summary>
    /// Does nothing when R reports the column or ownerloginid for the table. A value from gLM.U for
    /// the column gives a direct WHERE filter. Otherwise, and only when subqueries are enabled, the
    /// table is not a user table and ignoresubquery is unset, UserId is resolved through a UsersV4
    /// subquery on Id, narrowed by UserName when a LoginId value exists. LoginId is resolved from a
    /// UserId value, or gets a LoginId = 'ALL' filter.
    /// </summary>
    private void AddUserFilter(MMq a, string d, string e, bool f, iTH<gwD.Ln> h, bool j)
    {
      gwD.Ln k;
      string l;
      gwD.Ln m;
      string p;
      bool r;
      r = !this.R(e, a.U().ToLower(), new iSA[0]) && !this.R(e, "ownerloginid", new iSA[0]);
      if (!r)
      {
        return;
      }
      r = Pi.hF(gLM.U(this.dfk, d));
      if (!r)
      {
        string aa = d;
        string ab = "";
        string ac = "";
        string[] u = new string[5]
        {
          "WHERE ",
          d,
          "='",
          gLM.U(this.dfk, d).Replace("'", "''"),
          "'"
        };
        k = new gwD.Ln(aa, ab, ac, string.Concat(u));
        k.dfn = gwD.Lp.Filter;
        h.Add(k);
      }
      else
      {
        r = !j || f || Pi.lU(a.yS("other:ignoresubquery"), false);
        if (!r)
        {
          r = !Pi.ln(d, "userid");
          if (!r)
          {
            l = gLM.U(this.dfk, "LoginId");
            m = new gwD.Ln("UserId", "UsersV4", "Id");
            m.dfn = gwD.Lp.SubQuery;
            r = Pi.hF(l);
            if (!r)
            {
              m.w = "WHERE [UsersV4].[UserName] = '" + l.Replace("'", "''") + "'";
            }
            h.Add(m);
          }
          else
          {
            r = !Pi.ln(d, "loginid");
            if (!r)
            {
              p = gLM.U(this.dfk, "UserId");
              r = Pi.hF(p);
              if (!r)
              {
                m = new gwD.Ln("LoginId", "UsersV4", "UserName", "WHERE Id ='" + p.Replace("'", "''") + "'");
                m.dfn = gwD.Lp.SubQuery;
              }
              else
              {
                // supportgetall defaults to true; only an explicit false gives the plain subquery
                // without a WHERE.
                r = Pi.lU(a.yS("other:supportgetall"), true);
                if (!r)
                {
                  m = new gwD.Ln("LoginId", "UsersV4", "UserName");
                }
                else
                {
                  m = new gwD.Ln("LoginId", "", "", "WHERE LoginId = 'ALL'");
                  m.dfn = gwD.Lp.Filter;
                }
              }
              h.Add(m);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Turns a response status and error into a typed error and throws it. fS is the entry point, and
  /// vE must run beforehand for permission-error suppression to apply.
  /// </summary>
  internal class gyJ : gyg
  {
    private static string[] g;
    private static string[] r;
    private static string[] v;
    private RS response;
    private bool suppressPermissionErrors = false;

    public gyJ(RS a)
    {
      this.response = a;
    }

    /// <summary>
    /// Sets the suppression flag only for MLR input and leaves it unchanged otherwise; returns this
    /// so the call can be chained.
    /// </summary>
    public gyJ vE(object a)
    {
      bool d;
      gyJ c;
      d = a == null || !(a is MLR);
      if (!d)
      {
        this.suppressPermissionErrors = this.IsSameContext((MLR)a);
      }
      c = this;
      return c;
    }

    /// <summary>
    /// True when the parent from nk() and this object resolve, through CC().e().A().Pj(), to
    /// entries whose e() values match by Pi.ln. No parent gives false.
    /// </summary>
    private bool IsSameContext(MLR a)
    {
      bool e;
      bool f;
      f = !(a.nk() == null);
      if (!f)
      {
        e = false;
      }
      else
      {
        f = !(a.nk() == null);
        if (!f)
        {
          e = false;
        }
        else
        {
          MNT c, d;
          c = a.nk().CC().e().A().Pj();
          d = a.CC().e().A().Pj();
          f = !Pi.ln(c.e(), d.e());
          if (!f)
          {
            e = true;
          }
          else
          {
            e = false;
          }
        }
      }
      return e;
    }

    public RS U()
    {
      RS a;
      a = this.response;
      return a;
    }

    /// <summary>
    /// An explicit error is always mapped. Without one, a 2xx status still fails if the response
    /// carries an error from U(). Example: status 200 with a stored error throws the mapped error,
    /// while status 500 without an error returns quietly.
    /// </summary>
    public void fS(int a, byte[] c, bv d)
    {
      bool e;
      e = d == null;
      if (!e)
      {
        d = this.MapError(a, d);
      }
      else
      {
        e = a / 100 != 2 || this.response == null || this.response.U() == null;
        if (!e)
        {
          d = this.MapError(a, this.response.U());
        }
      }
      e = d == null;
      if (!e)
      {
        throw d;
      }
    }

    /// <summary>
    /// Not-found mapping takes precedence over auth mapping, and either one replaces the input
    /// error. The permission check then uses the original message text, and a match turns the
    /// result into an iRN with an empty message.
    /// </summary>
    private bv MapError(int a, bv c)
    {
      string d;
      d = Pi.JR(c);
      bv e, f;
      e = this.MapNotFoundError(a, c, d);
      bool h;
      h = !(e == null);
      if (!h)
      {
        e = this.MapAuthError(c, d, a);
      }
      h = e == null;
      if (!h)
      {
        c = e;
      }
      h = !this.IsPermissionError(c, d);
      if (!h)
      {
        f = new iRN("");
      }
      else
      {
        f = c;
      }
      return f;
    }

    /// <summary>
    /// Active only after vE found the same context; otherwise no message counts as a permission
    /// error.
    /// </summary>
    private bool IsPermissionError(bv a, string c)
    {
      bool f;
      bool e;
      f = this.suppressPermissionErrors;
      if (!f)
      {
        e = false;
      }
      else
      {
        string[] h;
        h = v;
        for (int j = 0; j < h.Length; j++)
        {
          string d;
          d = h[j];
          f = !Pi.AA(c, d, true);
          if (!f)
          {
            return true;
          }
        }
        e = false;
      }
      return e;
    }

    /// <summary>
    /// 401 always maps to Ey. 403 maps only when the message matches a phrase in r. Anything else
    /// yields null.
    /// </summary>
    private bv MapAuthError(bv a, string c, int d)
    {
      bool h;
      bv f;
      h = !(d == 401);
      if (!h)
      {
        f = new Ey("401", c);
      }
      else
      {
        h = !(d == 403);
        if (!h)
        {
          string[] j;
          j = r;
          for (int k = 0; k < j.Length; k++)
          {
            string e;
            e = j[k];
            h = !Pi.AA(c, e, true);
            if (!h)
            {
              return new Ey("403", c);
            }
          }
        }
        f = null;
      }
      return f;
    }

    /// <summary>
    /// 404 always maps to iRN with the message; any other status maps only when the message matches
    /// a phrase in g.
    /// </summary>
    private bv MapNotFoundError(int a, bv c, string d)
    {
      bool h;
      bv f;
      h = !(a == 404);
      if (!h)
      {
        f = new iRN(d);
      }
      else
      {
        string[] j;
        j = g;
        for (int k = 0; k < j.Length; k++)
        {
          string e;
          e = j[k];
          h = !Pi.AA(d, e, true);
          if (!h)
          {
            return new iRN(d);
          }
        }
        f = null;
      }
      return f;
    }

    public void vM(string a)
    {
    }

    /// <summary>
    /// g feeds MapNotFoundError, r feeds MapAuthError and v feeds IsPermissionError. A phrase can
    /// appear in more than one table, so one message can be both a not-found and a permission
    /// error.
    /// </summary>
    static gyJ()
    {
      g = new string[9]
      {
        "Invalid UUID value provided",
        "Invalid TripId!",
        "reportId not found",
        "List not found.",
        "Itinerary not found",
        "expenseId not found",
        "Invalid request parameter value for : itemId",
        "Could not find the employee using ConcurUId",
        "A resource with the specified ID could not be found"
      };
      r = new string[1]
      {
        "The token is expired"
      };
      v = new string[10]
      {
        "Permission denied",
        "Invalid TripId!",
        "User is not found",
        "Invalid expenseId",
        "Invalid LoginId",
        "Invalid User",
        "InActive User:",
        "Employee does not exist or an Invalid Employee.",
        "User is not allowed",
        "User does not have proper role."
      };
    }
  }
}
