/*
 * Extends uDF; XZ has two overloads, one from bool to bool and one from Car<url> to Car<url>,
 * beside int, bool, string and uNu array members.
 */
using System.Runtime.InteropServices;using IL4374;namespace ljo230d{internal interface uDl:
    uDF{void pt(int p0,int p1,int p2,int p3);uDY SO();
int Sn();void EC(urW p0,int p1,uNu[]p2);void Xu(bool p0);
void XI(uDl p0);bool XZ(bool p0);Car<url>XZ(Car<url>p0);Car<url>SD();int Sb();uNu[]SG();
bool My(bool p0);bool Sj();bool Su();void Mf(CNS p0);url Mp(url p0);
bool MC(Car<CEE>p0);string SI();}}
