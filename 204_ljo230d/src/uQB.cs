using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uQB:
    urC,uru{uGK ER(url p0,url p1,int p2);void vp(url p0,int p1);Car<url>hA(uQQ p0);void hO(Car<uru>p0);}}
