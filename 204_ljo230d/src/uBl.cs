using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uBl
    {void P(ICu p0,uKx p1);void K(ICu p0,uKx p1);void P(ICu p0,uKx p1,Fa p2);}}
