/*
 * Fetches consolidated exchange rate rows for accounting periods and writes every returned field
 * through q. After checking that the request is a Select, Yq either sends the built filter
 * straight into one exchange-rate query, or runs an accounting-period search to pick period ids
 * and then runs one exchange-rate query per id. Rows arrive through gc into dhu, which is cleared
 * before every X call and drained by WriteRows after each query.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Common;
using EvdeFen.ODBCm.NetSuite;
using NetSuite;
using NetSuite.Services;

namespace dno220A {
  class BlE : BMq, Wl, Gi {

    public string gS() // TestConnection
    {
      string result = "";
      return result;
    }

    public void Yq(UJv context) // GetActgPeriodsList
    {
      A(context);
      Uvf sb = new Uvf();
      BRK queryBuilder = new BRK();
      queryBuilder.K(dhv);
      // Any statement kind other than Select is rejected with code "500" before any filter is
      // built.
      if (dhw.G() != yNW.Select) {
        throw BiU.A("500", "Unsupported request: {0}.", new object[] { dhw.i() });
      }
      queryBuilder.G(dhw.M().pz().M(), CR.q((lM)context.JH("connection"), null, null, dhw.M().V(), true, true));
      queryBuilder.j(dhw.M().pz().M(), CR.M(context, dhw.M().V()));
      queryBuilder.nr(dhw.M());
      queryBuilder.y();
      string periodFilter = queryBuilder.y();
      sb.cw("        <platformCore:consolidatedExchangeRateFilter>\r\n");
      int startYear = 0;
      if (!ap.uW(context.Jt("startyear"))) {
        startYear = ap.Iu(context.Jt("startyear"), startYear);
      }
      yXR<string> periodIds = new yXR<string>();
      // The ten characters compared here are the length of "periodname". Any other non-empty
      // filter goes into the filter element as it is, and the method returns after that single
      // query.
      if (!ap.uW(periodFilter) && !UvU.C(periodFilter, 0, 10).Equals("periodname")) {
        sb.cw(periodFilter);
        sb.cw("\r\n       </platformCore:consolidatedExchangeRateFilter>");
        this.l.tg("consolidatedexchangeratefilter", sb.ToString());
        dhu.Clear();
        X(new Bol(), context, this.l, this);
        WriteRows();
        return;
      } else {
        string version = BMq.ji(dhv);
        string searchXml = @"<search xmlns=""urn:messages_";
        searchXml += version + @".platform.webservices.netsuite.com"">
  <searchRecord xmlns:platformSearch=""urn:accounting_{0}.lists.webservices.netsuite.com"" xsi:type=""platformSearch:{1}"">
  </searchRecord>
</search>";
        searchXml = string.Format(searchXml, version, "AccountingPeriodSearchAdvanced");

        this.l.tg("query", searchXml);
        dhu.Clear();
        X(new Bia(), q, this.l, this);
        if (!ap.uW(periodFilter)) // Use the ActgPeriod
        {
          for(int i = 0; i < dhu.E(); i++) {
            UHE row = dhu.s(i);
            // Both sides are upper-cased, so the match ignores case. The 11 is one more than the
            // length of "periodname", and only the first matching row is kept.
            if (row.JD("periodname").ToUpper().Equals(UvU.K(periodFilter, 11).ToUpper())) {
              periodIds.Add(row.JD("searchrow_internalid"));
              break;
            }
          }
        }
        else // use all periods starting with ActgYear
        {
          for(int i = 0; i < dhu.E(); ++i) {
            UHE row = dhu.s(i);
            if (UvU.C(row.JD("periodname"), 0, "FY".Length).Equals("FY")) {
              // A period is skipped only when startYear is non-zero and exceeds the value ap.Iu
              // returns for the text after the first space. With no space, IndexOf gives -1, so
              // the offset is 0 and the whole name is passed.
              if (startYear != 0 && startYear > ap.Iu(UvU.K(row.JD("periodname"), row.JD("periodname").IndexOf(' ') + 1), 0)) {
                continue;
              }
              periodIds.Add(row.JD("searchrow_internalid"));
            }
          }
        }
      }
      // The {0} placeholder is filled with each period id in the loop below. If no period matched,
      // the loop never runs and nothing is queried or written.
      sb.cw(@"        <platformCore:period internalId=""{0}"" />
       </platformCore:consolidatedExchangeRateFilter>");

      string filterTemplate = sb.ToString();
      String periodId;
      using (UGH<string> enumerator = periodIds.M()) {
        while (enumerator.MoveNext()) {
          periodId = enumerator.Current;
          this.l.tg("consolidatedexchangeratefilter", string.Format(filterTemplate, periodId));
          dhu.Clear();
          X(new Bol(), context, this.l, this);
          WriteRows();
        }
      }
    } // GetActgPeriodsList

    /// <summary>
    /// Every field of every row in dhu is passed by name to q.ne, and q.Fx is called once after
    /// each row's fields.
    /// </summary>
    private void WriteRows() {
      for (int i = 0; i < dhu.E(); ++i) {
        UHE row = dhu.K(i);
        string[] fieldNames = row.Fn(); // Get Field names
        foreach (string fieldName in fieldNames) {
          // Write Value of each Field
          this.q.ne(fieldName, row.JD(fieldName));
        }
        this.q.Fx();
      }
    }

    /// <summary>
    /// Appends a delivered row to dhu; callers clear dhu before each X call, so it holds one
    /// query's rows.
    /// </summary>
    public void gc(UHE row) {
      dhu.Add(row);
    }

  } // BlE
} // NS
