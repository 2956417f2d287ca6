/*
 * Runs a pj script as an operation. The script is either looked up by name through the context or
 * supplied already compiled. The first call to fY or b builds a BDn from the script's dJ()
 * definition and keeps it for later calls. ss re-parses the path and query into a fresh input row
 * and then calls b. b answers an info request from the operation alone. Otherwise it merges the
 * inputs, runs the script through a BYY runner, and rethrows errors as BYm where needed. RunScript
 * either lets the script run itself, or, when BDY.R returns a handler, copies BDY's results into
 * the runner one by one.
 */
using System;

namespace rno150c
{
    internal sealed class BDS : Bit
    {
        private string operationName;
        private string scriptName;
        private pj script;
        private string scriptPath = "";
        private string query = "";
        private BYF input = new BYF();
        private BDn operation = null;

        public BDS(string path)
        {
            scriptPath = path;
            string[] parts = new string[1];
            Bgn.H(path, input, parts);
            scriptName = parts[0];
            // With a path, the operation takes the script's name. The compiled constructor uses
            // the fixed name RSBOperation instead.
            operationName = scriptName;
        }

        public BDS(pj compiled)
        {
            script = compiled;
            scriptName = Bgn.N(compiled);
            operationName = "RSBOperation";
        }

        public BDn fY(BDi context)
        {
            if (script == null)
            {
                // The script is looked up by name only for the path form, because the compiled
                // constructor has already set script.
                script = context.D(scriptName);
            }
            if (operation == null)
            {
                operation = new BDn(operationName);
                string definition = script.dJ();
                if (definition != null)
                {
                    operation.H(definition);
                }
            }
            return operation;
        }

        public void fn(string text)
        {
            query = text;
        }

        /// <summary>
        /// Input is rebuilt on every call, and the path plus query is parsed into it again each
        /// time.
        /// </summary>
        public void ss(BDi context, bool shared)
        {
            input = new BYF();
            if (script == null)
            {
                script = context.D(scriptName);
            }
            // Only the path form has a scriptPath to parse. The compiled form leaves it empty, so
            // for that form a query set through fn is never parsed.
            if (scriptPath.Length > 0)
            {
                Bgn.H(scriptPath + query, input, (string[])null);
            }
            b(script, context);
        }

        private void RunScript(pj compiled, BYY runner)
        {
            // A result of -1 selects the ordinary case, in which the script runs itself against
            // the runner.
            int handler = BDY.R(compiled);
            if (handler == -1)
            {
                compiled.oM(runner);
                return;
            }
            // In the handler case, a BDv is built from the runner's fs() row via U().sL("*", true)
            // and passed to BDY.N. Each BDm that BDY.p returns is then copied into a new
            // runner.fd() entry, followed by runner.fX(). An empty array writes nothing.
            BDv row = new BDv(((BDv)runner.fs()).U().sL("*", true));
            BDY.N(row, handler);
            BDm[] results = BDY.p(handler);
            for (int i = 0; i < results.Length; i++)
            {
                BDm result = runner.fd();
                result.XC(results[i]);
                runner.fX();
            }
        }

        public void b(pj compiled, BDi context)
        {
            if (operation == null)
            {
                operation = new BDn(operationName);
                string definition = compiled.dJ();
                if (definition != null)
                {
                    operation.H(definition);
                }
            }
            // An info request returns right after operation.l, without reading input or running
            // the script.
            if (context.box.X != null && context.box.X.Equals("info"))
            {
                operation.l(context);
                return;
            }
            input.fz(context.ny());
            BYF operationInput = operation.w(input, context);
            // Unless operation.r is set, the raw input is merged again into the row that
            // operation.w produced.
            if (!operation.r)
            {
                operationInput.fz(input);
            }
            BDv inputs = new BDv(operationInput);
            BDv items = new BDv(context.nL());
            BDv metas = new BDv(context.nn());
            BYF meta = context.nn();
            string extra = operation.K();
            if (!Bgn.I(extra))
            {
                items.l(extra);
            }
            try
            {
                try
                {
                    // _path is set on the shared meta row only while the script runs. The outer
                    // finally clears it, whether the script finishes normally or throws.
                    meta.sQ("_path", (string)context.bpd.w());
                    BYY runner = new BYY(context, inputs, items, metas, context.e());
                    RunScript(compiled, runner);
                }
                catch (Exception ex)
                {
                    // BYv and BYC are rethrown unchanged. A BYm with empty or null j() is replaced
                    // by a new BYm whose first argument is Bgn.G(scriptName). Any other exception
                    // becomes a BYm carrying its message and stack trace.
                    if (ex is BYv)
                    {
                        throw;
                    }
                    if (ex is BYC)
                    {
                        throw;
                    }
                    BYm scriptError = ex as BYm;
                    if (scriptError != null)
                    {
                        if (scriptError.j() == null || scriptError.j().Length == 0)
                        {
                            throw new BYm(Bgn.G(scriptName), scriptError.A(), scriptError.x());
                        }
                        throw;
                    }
                    throw new BYm(Bgn.G(scriptName), ex.Message, ex.StackTrace);
                }
            }
            finally
            {
                meta.sQ("_path", (BvD)null);
            }
        }
    }
}
