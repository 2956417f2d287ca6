/*
 * Holds one operator-list string, m, for each entry in AHB's operators table.
 */
namespace belmelia {
    using System.Data.Common;

    internal class AHr {

        public string m = ("");
        public AHr(string add) { 
            m = add; 
        }
    }
}
