/*
 * Looks a name up upper-cased in the type map and wraps any System.Type found in a new CvC. With
 * no map, or no match, the fallback's nH gets the original name and flags.
 */
using System;

namespace rpo150X {
    internal sealed class TypeResolver : Caf {
        private Can fallback;
        private Jz typeMap;
        public TypeResolver(Can resolver, Jz types) {
            fallback = resolver;
            typeMap = types;
        }

        /// <summary>
        /// Has no body, so every call is ignored whatever the arguments.
        /// </summary>
        public void wK(string a, string b, string c) { }
        public CvC np(string name, int flags) {
            if (typeMap != null) {
                System.Type type = typeMap.mY(name.ToUpper());
                if (type != null) {
                    CvC info = new CvC();
                    info.bub = type;
                    return info;
                }
            }
            return fallback.nH(name, flags);
        }
    }

}
