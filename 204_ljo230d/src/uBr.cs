/*
 * Its single member vD returns a bool for an IIl and a string.
 */
using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uBr{
bool vD(IIl p0,string p1);}}
