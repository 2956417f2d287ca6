/*
 * Implements JSON_EXTRACT. The first argument is either an Iq object or a string parsed by rY.q,
 * and it is wrapped in an rY. That rY is then queried through C with the second argument as a
 * string. Any exception is logged at level 3 when the context provides a logger, and the call then
 * returns null instead of failing.
 */
using System;

namespace ue240u
{
    internal class NrA : Clr
    {
        public NrA()
            : base("JSON_EXTRACT", 16, 2, 2)
        {
        }

        public override Object Sh(CNH context, Object[] args)
        {
            rY bd;
            n(args);
            try
            {
                if (args[0] is Iq)
                {
                    Iq jsonObject = (Iq)args[0];
                    bd = rY.X(jsonObject);
                }
                else
                {
                    if (args[0] == null)
                    {
                        // A null first argument returns null before any parsing is tried.
                        return null;
                    }
                    // A first argument that is neither Iq nor string makes this cast throw, which
                    // the catch below turns into null.
                    bd = rY.q((String)args[0]);
                }
                return bd.C((String)args[1]);
            }
            catch (Exception e)
            {
                if (context.hV() != null)
                {
                    if (context.hV().Su() != null)
                    {
                        context.hV().Su().w(3, eD.Vp, "{0}: {1}", "JSON_EXTRACT", IvY.X(e));
                    }
                }
                return null;
            }

        }
    }
}
