/*
 * Void members only: four take a string, q takes an int and a string, and two take nothing.
 */
using System;using System.Runtime.InteropServices;using IL4374;namespace ljo230d { internal interface mxG {
void uG(string p0);void uj(string p0);void q(int p0, string p1);
void uu(string p0);void uI(string p0);void fyE();void fyt();
}}
