/*
 * Collects converted statements for a batch and runs them together. tF and tA turn each entity row
 * into a CQL string through EIb and queue it, Ws executes the whole queue through the environment
 * and fills per-statement results, Wz and Nu read those results, and Wi clears everything for the
 * next batch.
 */
using System;

namespace fensato
{
    internal sealed class EIS : KL
    {
        private readonly EUW environment;
        private readonly IO connection;
        private readonly EIb converter;
        /// <summary>
        /// Number of operations executed successfully in last batch operation.
        /// </summary>
        private int[] recordsAffected;
        /// <summary>
        /// Exception of each operation in last batch operation.
        /// </summary>
        private rr[] exceptions;
        /// <summary>
        /// Operations of batch operation.
        /// </summary>
        private VJI<string> statements = new VJI<string>();
        private VJI<EdK> outputs = new VJI<EdK>();
        public EIS(EUW environment, IO connection)
        {
            this.environment = environment;
            this.connection = connection;
            // Auto column binding comes from the connection when it is an My, otherwise from the
            // zy.i default, and is handed to the converter.
            var enableAutoColumnBinding = zy.i;
            if (connection is My)
            {
                enableAutoColumnBinding =
                    ((My)connection).ku();
            }
            converter = new EIb(
                connection,
                environment.c(),
                enableAutoColumnBinding);
        }
        public void tF(IT entityPersistingContext, VCN e)
        {
            tA(entityPersistingContext, e, new OWK());
        }
        public void tA(IT entityPersistingContext, VCN e, OWK row)
        {
            try
            {
                EdK output;
                // When environment.c().dgd is set, each statement gets its own EdK collector
                // stored at the same index in outputs, keeping statements and outputs parallel;
                // otherwise no collector is kept.
                if (environment.c().dgd)
                {
                    output = new EdK();
                    statements.Add(
                        converter.n(e, row, output));
                    outputs.Add(output);
                }
                else
                {
                    statements.Add(
                        converter.n(e, row, null));
                }
            }
            catch (Exception ex)
            {
                // A row that fails to convert is reported and not queued, so it counts toward
                // neither WG nor the result arrays.
                environment.Av(0, PP.BV(ex));
            }
        }
        /// <summary>
        /// Resets the last batch operation result.
        /// </summary>
        public void Wi()
        {
            statements.Clear();
            outputs.Clear();
            recordsAffected = null;
            exceptions = null;
        }
        /// <summary>
        /// Executes the batch and returns the result of each operation.
        /// </summary>
        public int[] Ws()
        {
            recordsAffected = null;
            recordsAffected = new int[statements.dH()];
            exceptions = null;
            exceptions = new rr[statements.dH()];
            EJd results = environment.X(statements, outputs);
            int defaultValue = 0;
            rr defaultException = null;
            // The batch runs as one call, so the outcome is the same for every statement: an ETS
            // result is reported through environment.Av and marks all of them with 0 and one
            // shared exception built from its two values, while anything else marks all with 1.
            if (results is ETS)
            {
                ETS statusResult = (ETS)results;
                defaultException = new rr(
                    Convert.ToString(statusResult.V()),
                    statusResult.a());
                environment.Av(0,
                    EUU.K("Batch Query Error, {0}, {1}.", new object[] { statusResult.V(), statusResult.a() }));
            }
            else
            {
                defaultValue = 1;
            }
            for (int i = 0; i < statements.dH(); i++)
            {
                recordsAffected[i] = defaultValue;
                exceptions[i] = defaultException;
            }
            return recordsAffected;
        }
        public int Wz(int index)
        {
            // Before Ws or after Wi the array is null and this returns 0; an index at or past the
            // end also returns 0.
            if (recordsAffected != null && index < recordsAffected.Length)
            {
                return recordsAffected[index];
            }
            else
            {
                return 0;
            }
        }
        public Exception Nu(int index)
        {
            if (exceptions != null && index < exceptions.Length)
            {
                return exceptions[index];
            }
            else
            {
                return null;
            }
        }
        public int WG()
        {
            int nCount = statements.dH();
            return nCount;
        }
        public void tp(string value, string path)
        {
        }
    }
}
