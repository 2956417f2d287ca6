/*
 * Four members keyed by a string: three return int and Mk returns long.
 */
using System.Runtime.InteropServices;using IL4374;namespace ljo230d {internal interface uDJ{
int Ml(string p0);long Mk(string p0);int MW(string p0);int MX(string p0);}}
