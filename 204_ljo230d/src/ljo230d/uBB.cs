/*
 * Four members that return strings; two of them take an ICF, and one of those also takes a string
 * array.
 */
using System;using System.Runtime.InteropServices;using IL4374;
namespace ljo230d {internal interface uBB{
string vZ(ICF p0, string[] p1);string Sj(ICF p0);string OI();string OZ();}}
