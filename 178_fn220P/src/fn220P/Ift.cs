/*
 * Extends eo so that, before a Select runs, queries against dependent tables get a parent-key
 * filter when the caller supplied none. Bg checks the table name and calls FiltersOn to look for
 * an And-joined In or Equal test on the parent key. If none is found, Bg parses a replacement
 * query text and hands the parsed result to the table through uB. In every case it then delegates
 * to base.Bg. FiltersOn also stores any LoginId value it meets, and GetLoginId returns that stored
 * value, so a LoginId test in the query scopes the parent subqueries.
 */
using System;

using EvdeFen.ODBCm;

namespace fn220P {
internal class Ift : eo {
  public Ift(jg settings, yu provider) : base(settings, provider) {
    this.settings = settings;
  }

  public override ut Bg(lN query, Ncf parameters, int mode) {
    Ncl statement = query.Ay();
    // ReportLimit is read with "25" given to fc.wQ. The result bounds the Reports subquery for the
    // reportdetails tables.
    string reportLimit = fc.wQ(this.settings.gN("ReportLimit"), "25");
    NSe table;
    string tableName;
    NSg subQuery;
    int limit;
    if (statement.Y().e() == Nee.Select) {
      table = statement.Y().n();
      tableName = table.J().ToLower();
      // Matches the expensegroupconfiguration child tables but not the parent table itself, whose
      // rows provide the parent keys.
      if (tableName.Contains("expensegroupconfiguration") && !fc.wO(tableName, "expensegroupconfigurations")) {
        if (table.pS() == null || !FiltersOn(table.pS(), "expensegroupconfigurationid")) {
          subQuery = NSg.Q("SELECT * FROM " + tableName +
                    " WHERE ExpenseGroupConfigurationId IN (SELECT ExpenseGroupConfigurations.Id FROM ExpenseGroupConfigurations " + GetLoginIdFilter() + ")");
          statement.Y().n().uB(subQuery.n().pS());
        }
      } else if (tableName.Contains("trip") && !tableName.Equals("trips")) {
        if (table.pS() == null || !FiltersOn(table.pS(), "tripid")) {
          // Example: for tripbookings with stored login id x, the text becomes Select * FROM
          // tripbookings WHERE TripId IN (SELECT Trips.Id FROM Trips WHERE LoginId='x').
          subQuery = NSg.Q("Select * FROM " + tableName + " WHERE TripId IN (SELECT Trips.Id FROM Trips " + GetLoginIdFilter() + ")");
          statement.Y().n().uB(subQuery.n().pS());
        }
      } else if (fc.wO(tableName, "formfields")) {
        if (table.pS() == null || !FiltersOn(table.pS(), "formid")) {
          subQuery = NSg.Q("Select * FROM " + tableName + " WHERE FormId IN (SELECT Forms.Id FROM Forms)");
          statement.Y().n().uB(subQuery.n().pS());
        }
      } else if (fc.wO(tableName, "usersdetails")) {
        if (table.pS() == null || !FiltersOn(table.pS(), "loginid")) {
          // With a login id the filter is LoginId equal to the escaped value. Otherwise the filter
          // spans every LoginID in Users.
          string loginFilter = fc.UY(GetLoginId()) ? "IN (SELECT Users.LoginID FROM Users)" : "='" + EscapeLiteral(GetLoginId()) + "'";
          subQuery = NSg.Q("Select * FROM " + tableName + " WHERE LoginId " + loginFilter);
          statement.Y().n().uB(subQuery.n().pS());
        }
      } else if (tableName.Contains("reportdetails")) {
        if (table.pS() == null || !FiltersOn(table.pS(), "reportid")) {
          // Only the plain reportdetails table puts its own F() value into the LIMIT, and only
          // when that value is not -1. The dependent tables use reportLimit.
          if (fc.wO(tableName, "reportdetails") && table.F() != -1) {
            subQuery = NSg.Q("Select * FROM " + tableName + " WHERE ReportId IN (SELECT Reports.Id FROM Reports LIMIT " + table.F() + ")");
          } else if (fc.UY(reportLimit) || fc.wO(reportLimit, "-1") || !int.TryParse(reportLimit, out limit)) {
            subQuery = NSg.Q("Select * FROM " + tableName + " WHERE ReportId IN (SELECT Reports.Id FROM Reports)");
          } else {
            subQuery = NSg.Q("Select * FROM " + tableName + " WHERE ReportId IN (SELECT Reports.Id FROM Reports LIMIT " + limit + ")");
          }

          statement.Y().n().uB(subQuery.n().pS());
        }
      }
    }

    ut result = base.Bg(query, parameters, mode);
    return result;
  }

  private string GetLoginId() {
    string result;
    if (fc.UY(loginId)) {
      // A LoginId setting of all is never copied into loginId.
      if (!fc.UY(this.settings.gN("LoginId")) && !fc.wO(this.settings.gN("LoginId"), "all")) {
        loginId = this.settings.gN("LoginId");
      }
    }

    result = loginId;
    return result;
  }

  private string GetLoginIdFilter() {
    string id = GetLoginId();
    string filter;
    if (!fc.UY(id)) {
      filter = "WHERE LoginId='" + EscapeLiteral(id) + "'";
    } else {
      filter = "";
    }

    return filter;
  }

  private static string EscapeLiteral(string value) {
    // Doubles each single quote so that a value such as ab'c stays inside one SQL literal as
    // ab''c.
    return value == null ? null : value.Replace("'", "''");
  }

  private bool FiltersOn(Nlg condition, string column) {
    Nlw binary;
    NlM comparison;
    Njx op;
    if (condition is Nlw) {
      binary = (Nlw)condition;
      // Only And joins are walked. Under any other join the method returns false, so Bg goes on to
      // build the parent filter.
      if (binary.P() == NAM.And) {
        if (FiltersOn(binary.x(), column)) {
          return true;
        }

        return FiltersOn(binary.I(), column);
      }
    } else if (condition is NlM) {
      comparison = (NlM)condition;
      op = comparison.O();
      // Side effect: any LoginId comparison overwrites loginId, whatever column is being searched
      // for, and GetLoginId later returns that value.
      if (fc.wO(comparison.m(), "LoginId")) {
        loginId = comparison.s().Vg().K("");
      }

      if ((op == Njx.In || op == Njx.Equal) && fc.wO(comparison.m(), column)) {
        return true;
      }
    }

    return false;
  }

  private jg settings;

  private string loginId = "";
}
}
