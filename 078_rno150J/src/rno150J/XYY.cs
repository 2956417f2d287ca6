/*
 * Holds a reuse flag that controls how a request object is rebuilt from settings and how its
 * pending items are counted. D and S copy a map with every key lowercased, so keys that differ
 * only in case end up under one key.
 */
using System.Runtime.CompilerServices;
using rno150F;



namespace rno150J
{
    internal class XYY
    {
        private bool reuseState = false;
        public XYY()
        {
        }

        protected internal void p(bool value)
        {
            reuseState = value;
        }

        protected internal bool r()
        {
            return reuseState;
        }

        protected internal static XFF<string, XOW> D(XFF<string, XOW> source)
        {
            XFF<string, XOW> result = new XFF<string, XOW>();
            XFG keys = source.T();
            while (keys.Ld())
            {
                string key = (string)keys.LY();
                result.c(key.ToLower(), source.c(key));
            }
            return result;
        }

        protected internal static XFF<string, XFW<string>> S(XFF<string, XFW<string>> source)
        {
            XFF<string, XFW<string>> result = new XFF<string, XFW<string>>();
            XFG keys = source.T();
            while (keys.Ld())
            {
                string key = (string)keys.LY();
                result.c(key.ToLower(), source.c(key));
            }
            return result;
        }

        protected internal XCW f(XqY settings, XCW request)
        {
            XFA state = null;
            // The old request's state must be read here, before the variable is replaced by
            // settings.BB(), or it would be lost.
            if (reuseState)
            {
                state = (XFA)request.LJ();
            }
            request = settings.BB();
            if (reuseState)
            {
                // Only in reuse mode is the fresh request flagged with CI(true) and given the
                // saved state.
                request.CI(true);
                request.Ca(state);
            }
            return request;
        }

        protected internal bool G(XCW request)
        {
            bool hasItems = false;
            // In reuse mode the count of the XAZ returned by LU decides; otherwise the length of
            // Ls() does.
            if (reuseState)
            {
                XAZ items = (XAZ)request.LU();
                if (items.c() > 0)
                {
                    hasItems = true;
                }
            }
            else
            {
                if (request.Ls().Length > 0)
                {
                    hasItems = true;
                }
            }
            return hasItems;
        }
    }
}
