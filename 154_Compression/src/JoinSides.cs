/*
 * Holds the left and right column references of a join; both are set once, in the constructor.
 */
namespace Compression {
 internal sealed class JoinSides {

     private ColumnRef left;

     private ColumnRef right;

     public JoinSides (ColumnRef a, ColumnRef d) {
         left = a; right = d;
     }

     public ColumnRef GetLeft () {
         ColumnRef a = left;
         return a;
     }

     public ColumnRef GetRight () { ColumnRef a = right;
     return a;
     }
 }
}
