/*
 * Adds Col, CQt, int and uaS members to urm, uru, urC and uGK; RS returns a uaS for an int and a
 * uoG.
 */
using IL4374;using System.Runtime.InteropServices;using System.Collections.Generic;namespace ljo230d{internal interface uaS:urm,
    uru,urC,uGK{Col SE();void XM(Col p0);string St();CQt SR();CQt Sv();bool Sq();void Xh(int p0);
int Sl();void Rh(int p0,uNu p1);void XS(uru p0);void XA(uaS p0);void XO(bool p0);uaS Sk();uaS RS(int p0,uoG
p1);int SW();uoG SX();Imm Xn(Imm p0);}}
