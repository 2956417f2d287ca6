/*
 * kb returns a string for a string, and Xh returns a string array.
 */
using IL4374;using System.Runtime.InteropServices;namespace ljo230d {internal interface uNN{
string kb(string p0);string[] Xh();}}
