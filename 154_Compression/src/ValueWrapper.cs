/*
 * Remembers the value it was constructed with: clones are built from that value and then given
 * JE() through WS, and CopyFields passes it back to WS.
 */
namespace Compression {
 internal class ValueWrapper : ValueBase {

     private object original;

     public ValueWrapper (object d) : base (d) {
         original = d;
     }

     protected override ValueBase CloneNode () {
         ValueWrapper d = new ValueWrapper (original);
         d.WS (JE ());
         ValueBase h = d;
         return h;
     }

     protected override void CopyFields () {
         WS (original);
     }
 }
}
