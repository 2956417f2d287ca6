/*
 * Class with no members whose only constructor is private, so code outside the class cannot create
 * one.
 */
using System.Data.Common;

namespace QueryRewriting {
    internal class UtilityHolder {
        private UtilityHolder() {
        }
    }
}
