/*
 * Wp takes an object; WC is overloaded for a single object or a Car<object> and returns bool.
 */
using System.Runtime.InteropServices;using IL4374;namespace ljo230d{internal interface urC{
void Wp(object p0);bool WC(object p0);bool WC(Car<object>p0);}}
