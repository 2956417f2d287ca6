/*
 * Sy returns a CxH array and Sf returns a bool.
 */
using System.Runtime.InteropServices;using IL4374;namespace ljo230d{internal interface uaN{
CxH[]Sy();bool Sf();}}
