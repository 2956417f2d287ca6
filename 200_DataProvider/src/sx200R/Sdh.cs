/*
 * Sdh forwards nearly every call unchanged to O; only IK also runs the base version first, and uC
 * clears the stored handle w before forwarding.
 */
using System.Data.Common;
using System.Security.Cryptography;
using System.Windows.Forms;
namespace  sx200R{internal sealed class Sdh:Sdv,Sdx{public void uA(bool value){O.uA(value);}public void uw(bool value){O.uw(value);}public override void IK(){base.IK();O.IK();}public void uC(SdI target){bool noHandle=w==0L;
// A nonzero w goes to ezf.g, R.t and O.ud, then O.B runs and w is zeroed so it is not handed on
// again; the target is forwarded to O.uC either way.
if(!noHandle){ezf.g(w);R.t(w);O.ud(w);O.B();w=0L;}O.uC(target);}public void bK(byte[] buffer,int offset,int count){O.bK(buffer,offset,count);}public void dA(int value){O.dA(value);}public void ux(int value){O.ux(value);}public void Rb(){O.Rb();}public void RT(){O.RT();}public void uy(string value){O.uy(value);}public void ud(long handle){O.ud(handle);}}}
