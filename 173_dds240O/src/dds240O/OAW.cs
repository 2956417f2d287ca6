using System;
using System.Threading;

namespace dds240O
{
	class OAW : dg//call back interface wrapper
    {
        private readonly OsP jsonParser;
        private readonly LCU pool;
        private readonly Oky mapRowID2RowData = new Oky();
        /// <summary>
        /// volatile so the polling thread sees a failure set by a pool thread.
        /// </summary>
        private volatile Exception failure = null;

        public OAW(OsP jsonParser, int poolsize)
        {
            this.jsonParser = jsonParser;
            pool = new LCU(this, poolsize);
        }

        public void v(LCd<OAI> requests)
        {
            WA rows = new WA();
            rows.T(false);

            //id row splay
            int id = 0;
            using (Okz<OAI> pending = requests.a())//sequence identify this batch
            {
                while (pending.MoveNext())
                {
                    OAI request = pending.Current;
                    id++;
                    // Ids restart at 1 on every call, which is why the stored results are cleared
                    // on both exit paths.
                    request.ez("" + id);
                    pool.x(request);//immediate batch execution
                }
            }

            // Polls every 100 ms; the loop ends once the stored result count reaches the number of
            // submitted requests or a failure has been recorded.
            do
            {
                try
                {
                    Thread.Sleep(100);
                }
                catch (Exception) {}
            } while (mapRowID2RowData.T() < id && failure == null);//block if not done

            Exception error = failure;
            if (error != null)
            {
                mapRowID2RowData.Clear();
                throw new kR("", jd.wi(error));
            }

            FlushResults();

        }
        private void FlushResults()
        {
            // Each entry maps a request id to that request's own table of per-statement results,
            // and each of those results is forwarded to the parser.
            string[] responses = jd.Lt(mapRowID2RowData);
            foreach (string response in responses)
            {
                Oky records = (Oky)mapRowID2RowData.l(response);
                string[] recordids = jd.Lt(records);
                foreach (string recordid in recordids)
                {
                    Oky recordEntry = (Oky)records.l(recordid);
                    this.jsonParser.ee(recordEntry);
                }
            }
            mapRowID2RowData.Clear();
        }

        public void pj(LOH sender)
        {

        }
        public void pu(LOH sender)
        {
        }
        public void pS(LOH sender)
        {

        }
        public void pu(LOH sender, dO data)
        {
        }
        public void pS(LOH sender, dO data)
        {

            mapRowID2RowData.T(data.V(), ((OAI)data).yX());

        }

        public void I(LOH sender, dO data, Exception error)
        {
            failure = error;
        }

    }
}
