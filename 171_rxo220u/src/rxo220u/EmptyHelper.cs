/*
 * Declares an internal class with only an empty public constructor.
 */
using System.Runtime.Versioning;

namespace rxo220u
{
    internal class EmptyHelper
    {
        public EmptyHelper()
        {
        }
    }

}
