/*
 * Eh has three overloads whose second argument is a string array, an ICF or a string.
 */
using System.Runtime.InteropServices;using IL4374;namespace ljo230d {internal interface uKI{
void Su(string p0);void EM(string p0,string p1,string p2);
string Eh(string p0,string[] p1,string[] p2);string Eh(string p0,ICF p1,string[] p2);string Eh(string p0,string p1,
string[]p2);ICF SI(string p0);void qf(string p0,ICF p1);}}
