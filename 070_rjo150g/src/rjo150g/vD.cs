/*
 * Holds a static list of vm providers and hands one out. X skips a provider whose runtime type
 * matches one already stored and otherwise inserts it at the front, so the most recent new type
 * wins. j returns providers.d(0) while providers.C() is above zero, or the shared vr otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using rjo150g.lib.melmetro;
using melmetro;

namespace rjo150g
{
    internal sealed class vD
    {
        private static XmT<vm> providers = new XmT<vm>();
        private static Tp settings = XWi.l;
        private static vr defaultProvider = new vr();

        public static void X(vm provider)
        {
            foreach (var existing in providers)
            {
                // The check is exact type equality, so a subclass of a stored type still counts as
                // new.
                if (provider.GetType().Equals(existing.GetType()))
                {
                    return;
                }
            }

            providers.Insert(0, provider);
        }

        public static vm j()
        {
            if (providers.C() > 0) 
            {
                return providers.d(0);
            }

            // default return
            return defaultProvider;
        }
    }
    
}
