/*
 * Runs a script as an operation, given either a path or an already loaded wb script. A path is
 * parsed by Stg.F into the script location and query-style parameters, and the script is loaded
 * through the context on first use. qf builds and caches the operation description Sig from the
 * script's hJ text. JO rebuilds the parameters from the stored target plus the suffix set by qV,
 * then calls i. i builds the input, output and meta wrappers and a call object. It then either
 * replays rows held by SiA for the script or runs the script directly, and converts failures into
 * Srj errors that carry the script path.
 */
using System;

namespace dyo150f
{
    internal sealed class SHK : Sri
    {
        private string operationName;

        private string scriptPath;

        private wb script;

        private string target = "";

        private string suffix = "";

        private SPr parameters = new SPr();

        private Sig operation = null;

        /// <summary>
        /// parts[0] receives the script location, which also serves as the operation name; the
        /// parameters parsed here are replaced on the first JO.
        /// </summary>
        public SHK(string path)
        {
            target = path;
            string[] parts = new string[1];
            Stg.F(path, parameters, parts);
            scriptPath = parts[0];
            operationName = scriptPath;
        }

        /// <summary>
        /// With a ready script, the operation takes the fixed name "RSBOperation".
        /// </summary>
        public SHK(wb script)
        {
            this.script = script;
            scriptPath = Stg.v(script);
            operationName = "RSBOperation";
        }

        /// <summary>
        /// Creates the Sig only once, so later calls return the same object even if the script
        /// changes.
        /// </summary>
        public Sig qf(SiM context)
        {
            string info;
            Sig result;

            if (this.script == null)
            {
                this.script = context.z(scriptPath);
            }

            if (operation == null)
            {
                operation = new Sig(operationName);
                info = this.script.hJ();
                if (info != null)
                {
                    operation.o(info);
                }
            }

            result = operation;
            return result;
        }

        /// <summary>
        /// The suffix is appended to target on the next JO, so it must be set before that call.
        /// </summary>
        public void qV(string value)
        {
            suffix = value;
        }

        public void JO(SiM context, bool copyState)
        {
            // Parameters are rebuilt on every run, and parsed again from target plus suffix each
            // time.
            parameters = new SPr();

            if (this.script == null)
            {
                this.script = context.z(scriptPath);
            }
            // Parsing is skipped when target is empty, as it is for the wb constructor.
            if (target.Length > 0)
            {
                Stg.F(target + suffix, parameters, null);
            }

            this.i(this.script, context);
        }

        /// <summary>
        /// If SiA.E finds a slot for the script, the rows stored for that slot are copied one at a
        /// time into new output rows, and the script itself is not run. Otherwise script.ae
        /// performs the call.
        /// </summary>
        private void Execute(wb script, SrA call)
        {
            int slot = SiA.E(script);
            SiY items;
            Sij[] rows;
            int i;
            Sij row;

            if (slot != -1)
            {
                items = new SiY(((SiY) (object) call.qa()).o()
                            .Js("*", true));
                SiA.E((Sij) items, slot);

                rows = SiA.w(slot);
                for (i = 0; i < rows.Length; i++)
                {
                    row = call.qq();
                    row.CopyFrom(rows[i]);
                    call.qL();
                }
            }
            else
            {
                script.ae(call);
            }
        }

        public void i(wb script, SiM context)
        {
            string info;
            SPr inputItem;
            SiY input, output, meta;
            SPr metaItem;
            string outputName;
            SrA call;

            if (operation == null)
            {
                operation = new Sig(operationName);
                info = script.hJ();
                if (info != null)
                {
                    operation.o(info);
                }
            }

            // When the request's p field is "info", the operation description is written out and
            // the script does not run.
            if (context.B.p != null && context.B.p.Equals("info"))
            {
                operation.C(context);
                return;
            }

            parameters.Na(context.v());

            // Unless operation.bns is set, the raw parameters are merged into the item that
            // operation.i returns as well.
            inputItem = operation.i(parameters, context);
            if (!operation.bns)
            {
                inputItem.Na(parameters);
            }

            input = new SiY(inputItem);
            output = new SiY(context.n());
            meta = new SiY(context.G());

            metaItem = context.G();
            outputName = operation.w();
            if (!Stg.l(outputName))
            {
                output.C(outputName);
            }

            try
            {
                // "_path" is set on the meta item only for the duration of the call; the finally
                // block clears it even on failure.
                metaItem.hb("_path", (string) context.S.v());

                call = new SrA(context, input, output, meta, context.l());
                this.Execute(script, call);
            }
            catch (Exception ex)
            {
                // SrY and SPS pass through unchanged. An Srj with an empty P() is rebuilt with the
                // script path but keeps its S() and K(). Any other exception becomes an Srj with
                // its message and stack trace.
                if (ex is SrY)
                {
                    throw (SrY) ex;
                }

                if (ex is SPS)
                {
                    throw (SPS) ex;
                }

                if (ex is Srj)
                {
                    if (((Srj) ex).P() == null ||
                        ((Srj) ex).P()
                        .Length == 0)
                    {
                        throw new Srj(Stg.u(scriptPath), ((Srj) ex).S(), ((Srj) ex).K());
                    }

                    throw (Srj) ex;
                }

                throw new Srj(Stg.u(scriptPath), ex.Message, ex.StackTrace);
            }
            finally
            {
                metaItem.hb("_path", (SbO) null);
            }
        }
    }
}
