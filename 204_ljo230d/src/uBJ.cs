/*
 * Twelve void members taking strings; pq and pl both take three strings and a bool, vS takes an
 * int and a string, and vA takes a string array.
 */
using IL4374;using System.Runtime.InteropServices;namespace ljo230d{ internal interface uBJ {
void SW(string p0);void SX(string p0);void pq(string p0, string p1, string p2, bool p3);void SM(string p0);
void vS(int p0, string p1);void vA(string p0, string[] p1);void Sh(string p0);void SS(string p0);void SA(string p0);
void vO(string p0, string p1);void pl(string p0, string p1, string p2, bool p3);void vn(string p0, string p1);}}
