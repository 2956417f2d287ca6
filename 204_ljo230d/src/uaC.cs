using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uaC:
    urm,uru,urC,uGK{CQz Sp();Ctz SC();}}
