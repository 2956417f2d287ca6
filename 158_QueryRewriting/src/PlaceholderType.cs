/*
 * Empty class with only a public parameterless constructor.
 */
using System.Data.Common;

namespace QueryRewriting {
    internal class PlaceholderType {
        public PlaceholderType() {
        }
    }
}
