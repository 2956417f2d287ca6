/*
 * Records two integers and an item as an entry in state.S, or passes the item to qR once the
 * counter in state.d reaches 100.
 */
namespace weldano {
    using System.IO.Compression;
    using System.Security.Authentication;
    using System.Security.Cryptography;
    using System.Security.Policy;
    using System.Web;
    
    internal partial class vSS {
        
        private static void PM(vSS.DP state, int first, int second, vSS.Dv item) {
            vSS.Dl entry = new vSS.Dl();
            // The counter is advanced before the check, so an entry is stored at the new index and
            // this method never writes index 100 or above.
            state.d++;
            if ((state.d >= 100)) {
                qR(state, item);
            }
            else {
                state.S[state.d] = entry;
                entry.q = first;
                entry.d = second;
                entry.g = item;
            }
        }
    }
}
