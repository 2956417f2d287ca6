/*
 * Its single member P returns an object for two ints.
 */
using System.Collections;using System.Runtime.InteropServices;using IL4374;namespace ljo230d{
internal interface uNr{object P(int p0,int p1);}}
