/*
 * Eq and El return a Stream for two strings and a bool; the other members take strings, with SD
 * returning a string and Sb a long.
 */
using System;using System.Runtime.InteropServices;using System.Collections.Generic;
using System.IO;using IL4374;namespace ljo230d {internal interface uBE{
Stream Eq(string p0,string p1,bool p2);Stream El(string p0,string p1,bool p2);
void vb(string p0,string p1);void SO(string p0);void Sn(string p0);string SD(string p0);long Sb(string p0);}}
