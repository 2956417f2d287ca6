using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface urS:
    urm,uru,urC,uGK{void CG(url p0,int p1,bool p2);bool hp();bool hC();url hE();}}
