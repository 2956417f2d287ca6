/*
 * qy returns a string for an ICF and a string array; ny takes nothing.
 */
using System;using System.Runtime.InteropServices;using System.Collections.Generic;
using IL4374;namespace ljo230d {
internal interface uBz{
string qy(ICF p0,string[] p1);string ny();}}
