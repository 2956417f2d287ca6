/*
 * Most members take no arguments and return other types; hR, hv, hq, hl, hk and vf take arguments.
 */
using System.Collections.Generic;using IL4374;namespace ljo230d{internal interface uQQ{
uEt AD();DJ Ab();uCN AG();int Aj();uxm Au();uam AI();uNz hR(string p0);Col AZ();utm Oy();uEo Of();
HashSet<Col>Op();void hv(HashSet<Col>p0);CNu hq(bool p0);uNQ hl(bool p0);bool OC();utr OE();utD Ot();
bool OR();bool Ov();void hk(bool p0);void vf(CoF p0,uoC p1);bool Oq();bool Ol();}}
