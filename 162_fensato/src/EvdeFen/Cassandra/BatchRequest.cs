/*
 * Queues statements for one batch as packed command text, sends them all to the table in a single
 * C call, and records one shared outcome for every queued statement. rv and rF turn each statement
 * into text through the RequestPacker and append it to request. When table.O().czc is set, they
 * also append a matching HnD to parameters. rs sizes the result and exception arrays to the queue,
 * sends request and parameters together, and fills every slot. rz and GH then read those slots by
 * index, and rd empties the queue and forgets the results.
 */
using System;

namespace EvdeFen.Cassandra
{
    using CassandraException = System.Exception;
    /// <summary>
    /// Batch that uses the backend connection to process.
    /// </summary>
    internal sealed class BatchRequest : wc
    {
        /// <summary>
        /// The corresponding table.
        /// </summary>
        private readonly HHL table;

        /// <summary>
        /// The backend connection.
        /// </summary>
        private readonly Ic conn;

        /// <summary>
        /// Helps pack outgoing requests to the backend connection.
        /// </summary>
        private readonly RequestPacker packer;

        /// <summary>
        /// The resulting codes of the batch.
        /// </summary>
        private int[] result;

        /// <summary>
        /// The resulting exceptions of the batch.
        /// </summary>
        private FL[] exceptions;

        /// <summary>
        /// The request to send to the requesting backend connection.
        /// </summary>
        private eLF<string> request = new eLF<string>();

        /// <summary>
        /// Incoming parameters to process.
        /// </summary>
        private eLF<HnD> parameters = new eLF<HnD>();

        /// <summary>
        /// The packer receives table.O() as its settings, so the czc flag tested in rF is the one
        /// the packer tests too. The schema is BA.y unless the connection is a tz, which supplies
        /// its own through Is().
        /// </summary>
        public BatchRequest(HHL table, Ic conn)
        {
            this.table = table;
            this.conn = conn;

            BA schema = BA.y;
            if ((object)conn is tz)
            {
                schema = ((tz)(object)conn).Is();
            }

            this.packer = new RequestPacker(conn, table.O(), schema);
        }

        public void rv(eIn statement)
        {
            // Packs the statement with an empty ejv of values.
            this.rF(statement, new ejv());
        }

        public void rF(eIn statement, ejv batch)
        {
            try
            {
                // With czc set, each statement gets its own HnD for the packer to fill, keeping
                // parameters in step with request; otherwise null is passed, and the packer only
                // adds entries to a non-null HnD.
                if (table.O().czc)
                {
                    HnD cell = new HnD();

                    request.Add(packer.Pack(statement, batch, cell));
                    parameters.Add(cell);
                }
                else
                {
                    request.Add(packer.Pack(statement, batch, null));
                }
            }
            catch (CassandraException e)
            {
                // A statement that fails to pack is reported through table.Tz and never queued, so
                // rY and the result arrays do not count it.
                table.Tz(0, nR.CX(e));
            }
        }

        public void rd()
        {
            // rs leaves the queue in place, so rd must run before statements for a new batch are
            // queued.
            request.Clear();
            parameters.Clear();
            result = null;
            exceptions = null;
        }

        public int[] rs()
        {
            result = null;
            result = new int[request.jN()];
            exceptions = null;
            exceptions = new FL[request.jN()];

            // The batch succeeds or fails as one: an HFj response gives every statement code 0 and
            // the same FL built from e.y() and e.q(), and any other response gives code 1 and no
            // exception. For example, three queued statements and a non-HFj response return {1, 1,
            // 1}.
            Hkq response = table.C(request, parameters);
            int code = 0;
            FL exception = null;

            if ((object)response is HFj)
            {
                HFj e = (HFj)(object)response;

                exception = new FL(string.Concat((object)e.y()), e.q());
                table.Tz(0, HHP.L("Batch Query Error, {0}, {1}.", new object[] { e.y(), e.q() }));
            }
            else
            {
                code = 1;
            }

            for (int i = 0; i < request.jN(); i++)
            {
                result[i] = code;
                exceptions[i] = exception;
            }

            return result;
        }

        public int rz(int index)
        {
            int code;
            // Before rs has run, or for an index past the batch, 0 is returned; GH gives null in
            // the same cases.
            if (result != null && index < result.Length)
            {
                code = this.result[index];
            }
            else
            {
                code = 0;
            }
            return code;
        }

        public System.Exception GH(int index)
        {
            System.Exception exception;
            if (exceptions != null && index < exceptions.Length)
            {
                exception = this.exceptions[index];
            }
            else
            {
                exception = null;
            }
            return exception;
        }

        public int rY()
        {
            int count = this.request.jN();
            return count;
        }
    }
}
