/*
 * Extends PG and hides eight of its members with new declarations, adding no other members.
 */
using IL4374;using System.Runtime.InteropServices;namespace ljo230d {internal interface uED:PG{
new uDl pR(CQS p0,uQQ p1,Col p2,CEE p3);new GI Et(uEt p0,int p1,bool p2);new DJ Af();new Cmx Mn(uCY p0);
new PG Ap();new void MD(DK p0);new uEo AC();new uEt pv(DK p0,CxH p1,uCN p2,uam p3);}}
