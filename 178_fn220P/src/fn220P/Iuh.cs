/*
 * Sends trip XML, read from FileLocation or from the stream content, to the travel/trip path under
 * s with TripId and an optional login id in the query. It then copies the raw reply text from ctd
 * into the Content output.
 */
using System.Drawing.Design;
using System.Data.Common;

namespace fn220P {
  internal class Iuh : Iye, Mj {
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      this.hM(input, true, "application/xml");
      string tripId = input.fl("TripId");
      string fileLocation = input.fl("FileLocation");
      EvdeFen.ODBCm.SAPConcur.kdz content = (EvdeFen.ODBCm.SAPConcur.kdz)input.TX("stream:content");
      string loginId = input.fl("LoginId");
      string url = s + "travel/trip/v1.1?tripId=" + tripId;
      if (!fc.UY(loginId)) {
        url = url + "&userid_type=login&user_id=" + loginId;
      }
      ctc.LS(url);
      // FileLocation takes priority over content; with neither set, a 500 hb is thrown before the
      // request runs.
      if (!fc.UY(fileLocation)) {
        k.r(qe.J(input, fileLocation, 2));
      } else if (content != null) {
        k.r(fc.Pi(fc.O(content)));
      } else {
        throw new hb("500", "FileLocation or Content must be set.");
      }
      try {
        k.m();
        x();
      } finally {
        k.c();
      }
      cte.Du("Content", ctd.Q());
      cte.Nc();
    }
    public string yS() {
      string result = null;
      return result;
    }
  }
}
