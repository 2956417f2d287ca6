/*
 * A uGK that is also a list of uGK items; lO returns a uGK for an int.
 */
using System.Collections;using System.Collections.Generic;using System.Runtime.InteropServices;using IL4374;namespace ljo230d{
internal interface urD:IList<uGK>,ICollection<uGK>,IEnumerable<uGK>,IEnumerable,uGK{
int hk();uGK lO(int p0);void WD(uGK p0);int Rv(urD p0,uQQ p1);void Wu(bool p0);}}
