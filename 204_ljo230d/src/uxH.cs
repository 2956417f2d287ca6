/*
 * hj and hu take a url, On returns one, and Ob returns an int.
 */
using System.Runtime.InteropServices;using IL4374;namespace ljo230d{internal interface uxH{
void hj(url p0);void hu(url p0);url On();int Ob();void OD();}}
