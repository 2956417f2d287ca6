/*
 * Persist sends a CookieQuery through the context's OV call with itself as the provider, then
 * reads the first row that CollectRow has added to sessionRows. It copies that row's cookie and
 * expires values into the _connection properties as _persist_cookie and _persist_expires. When the
 * row has no expires value, it computes one from the current UTC time instead. sessionRows is
 * cleared at the end, so the next Persist starts with an empty list.
 */
using System;

namespace SharePointProvider {
  internal class CookieState : IMetadataProvider {
    public string cookieValue;
    public string expiresValue;
    /// <summary>
    /// Filled only by CollectRow and emptied at the end of every Persist call.
    /// </summary>
    private ObjectList sessionRows = new ObjectList();

    public void Persist(ActivityContext trans, IRequestParams a) {
      ILanguageService lService = (ILanguageService) trans.sq("language.service");
      IRequestParams connectionProps = lService.qu("_connection");
      ((ICommandHost) trans).OV(new CookieQuery(), a, this);

      // With no collected rows nothing is written, and any _persist_ values already in the
      // connection properties are left as they were.
      if (sessionRows.w() > 0) {
        IRow businessTxSession = (IRow) sessionRows.t(0);
        if (businessTxSession.l("cookie") > 0) {
          this.cookieValue = businessTxSession.K("cookie");
          connectionProps.ik("_persist_cookie", this.cookieValue);
          }
        if (businessTxSession.l("expires") > 0) {
          expiresValue = businessTxSession.K("expires");
          connectionProps.ik("_persist_expires", expiresValue);
        }
        else {
          DateTime utcTime = DateTime.UtcNow;  // We don't know the user's local timezone setting, so default to UTC.
          utcTime = utcTime.AddDays(1);
          long ticks = utcTime.Ticks ;
          utcTime = new DateTime(1970, 1, 1);
          // The fallback counts whole minutes from the Unix epoch to one day after now; casting
          // the double TotalMinutes to long drops the fraction.
          long timestamp = (long) TimeSpan.FromTicks( ticks - utcTime.Ticks ).TotalMinutes;
          expiresValue = string.Concat(timestamp);
          connectionProps.ik("_persist_expires", expiresValue ?? "");
        }
      }
      sessionRows.Clear();
    }

    public void CollectRow(IRequestParams r ) {
      IRow row = ((IRowFactory) r).m();
      sessionRows.Add(row);
      return;
    }
  }
}
