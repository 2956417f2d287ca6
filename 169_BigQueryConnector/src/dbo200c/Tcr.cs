/*
 * Operation class whose only added member returns an empty PV string.
 */
namespace dbo200c
{
    using evdefen.ds2.core;

    class Tcr : THB, Jq {
        public string PV() {
            string c = "";

            return c;
        }
    }
}
