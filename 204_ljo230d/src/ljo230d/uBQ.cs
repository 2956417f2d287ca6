/*
 * Extends uBE with members that take string arguments: four void calls, vu returning bool, vI and
 * SG returning strings, and EW returning an array of uBv.
 */
using System;using System.IO;using System.Collections.Generic;using IL4374;using System.Runtime.InteropServices;
namespace ljo230d{internal interface uBQ:uBE{
void Ek(string p0,string p1,string p2);void vG(string p0,string p1);void vj(string p0,string p1);
uBv[]EW(string p0,string p1,string p2);bool vu(string p0,string p1);string vI(string p0,string p1);
string SG(string p0);void EX(string p0,string p1,string p2);}}
