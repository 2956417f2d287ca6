/*
 * Its single member q takes an int and a string, with the same signature as q on mxG.
 */
using IL4374;using System.Runtime.InteropServices;namespace ljo230d{ internal interface mzE {
void q(int p0, string p1);
}}
