/*
 * Carries the tL source and mode of one request, its result and grouped zt lists once they are
 * set, and a string id. Ids come from a static counter that all instances share, guarded by a
 * lock.
 */
namespace draleRex {

    internal class RequestContext
    {
        private readonly tL source;
        private readonly int mode;
        private UU result;
        private RhF<string, RQE<zt>> groups;
        private RhF<string, object> properties;
        private static int counter = 0;
        private static object counterLock = new object();
        private string id = "";

        public RequestContext(tL source, int mode)
        {
            this.source = source;
            this.mode = mode;
            this.id = this.NextId();
        }

        public RequestContext(tL source, int mode, string id)
        {
            this.source = source;
            this.mode = mode;

            // When LE.yp(id) holds, a fresh id is drawn from the counter instead of using the one
            // passed in.
            if (LE.yp(id)) {
                this.id = this.NextId();
            }
            else {
                this.id = id;
            }
        }

        public tL GetSource()
        {
            return this.source;
        }

        public int GetMode()
        {
            return this.mode;
        }

        public UU GetResult()
        {
            return this.result;
        }

        public RhF<string, RQE<zt>> GetGroups()
        {
            return this.groups;
        }

        public void SetResult(UU result, RhF<string, RQE<zt>> groups)
        {
            this.result = result;
            this.groups = groups;
        }

        public void SetProperties(RhF<string, object> properties)
        {
            this.properties = properties;
        }

        public string GetId()
        {
            return this.id ?? "";
        }

        private string NextId()
        {
            // Returns the value from before the increment; at 32767 the counter resets, so that
            // call returns "32767" and the next returns "1", and "0" appears only on the very
            // first call.
            lock (RequestContext.counterLock) {
                int current = RequestContext.counter;

                if (RequestContext.counter >= 32767) {
                    RequestContext.counter = 0;
                }

                RequestContext.counter++;
                return current.ToString();
            }
        }

    }

}
