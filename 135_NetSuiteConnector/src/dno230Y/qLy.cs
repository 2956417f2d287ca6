/*
 * Supplies the fixed result columns for a connection, choosing between two static lists by the
 * UseAsyncServices setting. No must store the settings before PD is called, because PD reads them
 * and connectionSettings starts out null. qLu.f registers this type under AZJ.k1.
 */
using evdefen.util;
using evdefen.util.ado.sql;
using evdefen.util.io;
using evdefen.util.json;

using evdefen.sql.query;
using evdefen.sql.query.clause;

using evdefen.brisaro;
using evdefen.brisaro.core;
using evdefen.brisaro.operation;
using evdefen.brisaro.services.explorer;

using kS = evdefen.brisaro.constants.cM;

namespace dno230Y
{
   internal sealed class qLy : Atn, Aqm
      {
         private static AZb[] AsyncColumns;
         private static AZb[] Columns;
         private cq connectionSettings;
         public AZb[] PD()
            {
               AZb[] result;
               // UseAsyncServices defaults to false, so without it the synchronous list of
               // InternalId, ExternalId and ListId is returned.
               if(this.connectionSettings.iA("UseAsyncServices", false))
                  {
                     result = AsyncColumns;
                  }
               else
                  {
                     result = Columns;
                  }
               return result;
            }
         public void No(cq settings)
            {
               this.connectionSettings = settings;
            }
         public cq PG()
            {
               cq result = this.connectionSettings;
               return result;
            }
         /// <summary>
         /// Both arrays are shared by every instance, and PD returns them directly rather than a
         /// copy.
         /// </summary>
         static qLy()
            {
               AZb[] columns = new AZb[4];
               columns[0]= new AZb("AffectedRows", 16, 255);
               columns[1]= new AZb("Status", 16, 30);
               columns[2]= new AZb("JobId", 16, 30);
               columns[3]= new AZb("TableName", 16, 255);
               AsyncColumns = columns;
               columns = new AZb[3];
               columns[0]= new AZb("InternalId", 16, 30);
               columns[1]= new AZb("ExternalId", 16, 30);
               columns[2]= new AZb("ListId", 16, 1);
               Columns = columns;
            }
      }
}
