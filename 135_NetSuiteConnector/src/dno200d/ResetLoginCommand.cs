/*
 * Runs e on the request, calls eNh.x with the c.io(evh.g) value, then passes request and cmp to
 * o.T.
 */
namespace dno200d {

    internal class ResetLoginCommand : eAA, LF {

        public ResetLoginCommand()
        {
        }

        public void oo(wvy request)
        {
            this.e(request);
            eNh.x(c.io(evh.g));

            o.T(request, cmp);
        }

        public string oJ()
        {
            string metadata = null;
            return metadata;
        }
    }
}
