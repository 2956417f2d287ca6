/*
 * Adds three new overloads of p: one returns an int for a uQo and a uQQ, one takes nothing and
 * returns a uQo, and one takes a uQo and returns nothing.
 */
using System.Collections.Generic;using System.Runtime.InteropServices;using IL4374;namespace ljo230d{
internal interface uQo:url{new int p(uQo p0,uQQ p1);new uQo p();new void p(uQo p0);}}
