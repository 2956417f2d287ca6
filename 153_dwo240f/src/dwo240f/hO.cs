/*
 * Immutable bundle of one operation's inputs: statement, query, parameters, behavior code, tag,
 * method code, mode and HTTP headers. hV.Vs reads them back through the getters.
 */
namespace dwo240f
{
    internal class hO
    {
        private readonly kY statement;
        private readonly DJC query;
        private readonly DJu parameters;
        private readonly int behavior;
        private readonly object tag;
        private readonly int method;
        private readonly gsg mode;
        private readonly JAC httpHeaders;

        public hO(kY statement, DJC query, DJu parameters, int behavior, object tag, int method, gsg mode, JAC httpHeaders)
        {
            this.statement = statement;
            this.query = query;
            this.parameters = parameters;
            this.behavior = behavior;
            this.tag = tag;
            this.method = method;
            this.mode = mode;
            this.httpHeaders = httpHeaders;
        }

        public static hO i(string tag, JAC httpHeaders)
        {
            return new hO(null, null, null, 0, tag, -1, default(gsg), httpHeaders);
        }

        public DJC i()
        {
            return this.query;
        }

        public kY j()
        {
            return this.statement;
        }

        public DJu G()
        {
            return this.parameters;
        }

        public int x()
        {
            return this.behavior;
        }

        public object l()
        {
            return this.tag;
        }

        public int R()
        {
            return this.method;
        }

        public JAC p()
        {
            return this.httpHeaders;
        }
    }
}
