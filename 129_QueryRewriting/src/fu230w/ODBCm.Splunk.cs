/*
 * Passes bytes written through YPJ on to Enc.P as non-final data; ze sends a zero-count final
 * call, wraps any failure in ERo, and then calls Ef if ownsEncoder is set.
 */
using System;
namespace fu230w {
internal sealed class EcU : YPJ {
private Enc encoder;
private bool ownsEncoder = false;
public EcU(Enc encoder, bool ownsEncoder) {
this.encoder=encoder;this.ownsEncoder=ownsEncoder;
}
public override void pf(int value) {
EcU self=this;byte[] single=new byte[1];
// The cast keeps only the low 8 bits, so 300 is written as 44.
single[0]=(byte)value;self.Yp(single,0,1);
}
public override void Yp(byte[] buffer, int offset, int count) {
encoder.P(buffer,offset,count,false);
}
public override void ze() {
try {
try {
encoder.P(wXl.U,0,0,true);
}
catch (Exception ex) {
throw new ERo(ex);
}
}
finally {
// The finally block runs Ef even when the final call throws.
bool keepOpen=!ownsEncoder;if (!keepOpen) {
encoder.Ef();
}
}
}
}
}
