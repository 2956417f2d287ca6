/*
 * Hides members of DK with new declarations and adds RI, which takes a Col and a CQt, and Mu,
 * which returns a CQt for a Col.
 */
using IL4374;using System.Runtime.InteropServices;using System.Collections.Generic;
namespace ljo230d{internal interface uEt:DK{new void Mb(uam p0);new uam AE();new bool At();
new void MG(Col p0);new Col AR();new void Ru(string p0,uQx p1);new uQx Mj(string p0);
new DK Av();new uav<object,uav<string,object>>Aq();void RI(Col p0,CQt p1);CQt Mu(Col p0);}}
