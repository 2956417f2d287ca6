/*
 * Runs one operation through a gMn context and gathers rows. yT first stores the operation
 * settings in the context under "opSettings", then calls context.dW with the handler, the settings
 * and this instance. Every row passed to rz is added to results, and yK returns that same
 * collection object rather than a copy.
 */
namespace ehp200V
{
    internal class SlC : xB, aM
    {
        private readonly gMn context;
        private readonly Bx handler;
        private readonly gfd settings;
        private readonly nKT<gfd> results = new nKT<gfd>();
        private SKx operationSettings;

        public SlC(gMn context, Bx handler, gfd settings, SKx operationSettings)
        {
            this.context = context;
            this.handler = handler;
            this.settings = settings;
            this.operationSettings = operationSettings;
        }

        public void yT()
        {
            // This is set before dW is called, so the value is already in the context when dW
            // runs.
            this.context.yS("opSettings", this.operationSettings);
            this.context.dW(this.handler, this.settings, this);
        }

        public nKT<gfd> yK()
        {
            nKT<gfd> result = results;
            return result;
        }

        public void rz(gfd row)
        {
            results.Add(row);
        }
    }
}
