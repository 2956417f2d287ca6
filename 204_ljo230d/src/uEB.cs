using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uEB:uaS,
    urm,uru,urC,uGK{void MI(Col p0);}}
