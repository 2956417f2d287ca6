/*
 * Downloads one bulk batch result and emits its rows. The URL is xJP.j(y) followed by the job,
 * batch and result ids, the X-SFDC-Session header carries dla, and the connection is released in
 * finally.
 */
using System.Linq;
using EvdeFen.ODBCm;

namespace rfo230H
{
    class xVx : xJP, VI
    {
        public void Pc(AVM context)
        {
            agw = context;
            h(context);
            string jobId = agw.yE("jobid");
            string batchId = agw.yE("batchid");
            string resultId = agw.yE("resultid");
            xZ request = new xZ(context.iX(), gI.dn(context));
            request.vl(xJP.j(y) + jobId + "/batch/" + batchId + "/result/" + resultId);
            request.Yv("application/xml; charset=UTF-8");
            request.S("X-SFDC-Session", dla);
            request.Ft((ot) context.wA("logger"));
            xE connection = new xE(request);
            try
            {
                ReadResults(new xL().Y(connection));
            }
            finally
            {
                connection.G();
            }
        }


        /// <summary>
        /// Row 0 is skipped; each later row sends every column value through agw.HU under the name
        /// at the same position in columns, followed by one agw.iU. For example, if rows.C() is 3,
        /// rows 1 and 2 are read and iU is called twice.
        /// </summary>
        void ReadResults(string content)
        {
            if (Ec.Mn(content, "", true))
            {
                throw xVn.Y("500", "Only batches created with content type CSV can be queried from this stored procedure.");
            }

            var reader = new Hk(content, ",", "\n", true);
            var rows = reader.k(0, -1);
            var columns = reader.k();
            agw.iK().wy(true);
            // Nothing is emitted unless rows.C() is at least reader.O().
            if (rows != null && rows.C() >= reader.O())
            {
                for (var row = 1; row < rows.C(); row++)
                {
                    for (var column = 0; column < columns.C(); column++)
                    {
                        var values = (xxR) rows.B(row);
                        agw.HU((string) columns.B(column), (string) values.B(column));
                    }

                    agw.iU();
                }
            }
        }

        public string gy()
        {
            var result = (string) null;
            return result;
        }
    }
}
