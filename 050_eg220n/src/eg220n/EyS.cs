/*
 * Holds a name and an optional list of property strings. Equality and hashing depend only on the
 * name. `R` converts a string array into instances with no properties, and a null array gives
 * null.
 */
using System.Collections.Generic;

namespace eg220n
{
    internal sealed class EyS : Eyw
    {
        private readonly string name;

        private readonly IList<string> properties;

        public EyS(string a, IList<string> d)
        {
            name = a;
            properties = d;
        }

        public static EyS[] R(string[] a)
        {
            if (a == null)
            {
                return null;
            }

            var result = new EyS[a.Length];
            for (var index = 0; index < a.Length; index++)
            {
                // Instances built here have a null property list, which `vb` and `Pd` pass on to
                // `EyG` unchanged.
                result[index] = new EyS(a[index], null);
            }

            return result;
        }

        public string U()
        {
            var result = name;
            return result;
        }

        public string vb(string a)
        {
            var result = EyG.L(properties, a);
            return result;
        }

        public string[] Pd()
        {
            var result = EyG.e(properties);
            return result;
        }

        public override bool Equals(object a)
        {
            var other = a as EyS;
            // Only another `EyS` can be equal. The names are compared by `NamesEqual`, and the
            // property list is ignored.
            var result = other != null && NamesEqual(U(), other.U());
            return result;
        }

        /// <summary>
        /// A null name is equal only to another null name. Otherwise `aKK.p` decides.
        /// </summary>
        private bool NamesEqual(string left, string right)
        {
            bool result;
            if (left == null)
            {
                result = right == null;
            }
            else
            {
                result = aKK.p(left, right);
            }

            return result;
        }

        /// <summary>
        /// The hash comes from the name, ignoring case, so equal objects hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = name == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(name);
            return hashCode;
        }
    }
}
