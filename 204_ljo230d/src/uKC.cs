/*
 * Five void members; P takes either a string or an int and a string.
 */
using IL4374;namespace ljo230d{internal interface uKC{
void P(string p0);void K(string p0);void P(int p0,string p1);void e(string p0);void b(string p0);}}
