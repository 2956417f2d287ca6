/*
 * tI takes another uGK and a uQQ and returns an int; Mf returns an object, and Wy and Wf each take
 * one.
 */
using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uGK{
object Mf();void Wy(object p0);void Wf(object p0);bool Mp();
int tI(uGK p0,uQQ p1);int MC();int ME();}}
