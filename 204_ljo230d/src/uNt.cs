/*
 * P returns a List of uCF, and K takes and returns nothing.
 */
using System.Runtime.InteropServices;using System.Collections.Generic;using IL4374;namespace ljo230d {
internal interface uNt{List<uCF>P();void K();}}
