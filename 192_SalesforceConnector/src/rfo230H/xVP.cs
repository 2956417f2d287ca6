/*
 * Supplies a handler that marks the MFA token as expired and stores the refreshed session values
 * on the connection. HJ accepts every request and ly offers no handler; lw returns an
 * ExpiredTokenHandler.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Data.SqlClient;

namespace rfo230H {
internal class xVP : Iyf {
   public bool HJ(Po request) {
      bool result = true;
      return result;
   }

   public VI ly() {
      VI handler = null;
      return handler;
   }
   public VI lw() {
      VI handler = new xVP.ExpiredTokenHandler();
      return handler;
   }
   private sealed class ExpiredTokenHandler : VI {
      public void Pc(AVM context) {
         ft connection;
         xRV row;
         // Copies the context inputs into a row, flags MFA_TOKEN_EXPIRED and passes the row to
         // xfZ.Y. The sessionid, rawserverurl and metadataserverurl read back from that row are
         // then saved as one formatted credentials token, along with the session id and an expiry
         // of 7200.
         connection = (ft)context.wA("connection");
         row = context.ir();
         Ec.QY(context.iX(), row, false);
         row.lK("MFA_TOKEN_EXPIRED", "true");
         xfZ.Y(context, row);
         ft target;
         string key, format;
         string[] values;
         target = connection;
         key = "_persist_credentialstoken";
         format = "_sessionid={0};_serverurl={1};_metadataserverurl={2}";
         values = new string[3];
         values[0] = row.wK("sessionid");
         values[1] = row.wK("rawserverurl");
         values[2] = row.wK("metadataserverurl");
         target.sT(key, Ec.eZ(format, values));
         connection.sT("_sessionid", row.wK("sessionid"));
         connection.sT("_persist_expiresin", "7200");
      }

      public string gy() {
         string result = null;
         return result;
      }
   }
   public xVP() {
   }
}
}
