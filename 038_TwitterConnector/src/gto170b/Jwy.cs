/*
 * Records a first, second and node triple in the next slot of the state's array.
 */
namespace gto170b {
    internal partial class Jwy
    {
        /// <summary>
        /// Y advances before the check, so once it reaches 100 the node goes to PO and nothing is
        /// stored.
        /// </summary>
        private static void qI(wS state, int first, int second, Iz node)
        {    var entry = new wo();  state.Y++;      if(state.Y>=100) {PO(state, node); } 
            else {  state.l[state.Y] = entry;    entry.X = first;      entry.M = second;    entry.O = node;
            }    
        }
    }
}
