using IL4374;using System.Collections;using System.Runtime.InteropServices;
namespace ljo230d{internal interface uKl:CvQ{void Ay(ICu p0);void qC(ICu p0,Fa p1);void Af(ICu p0);}}
