using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uQt:
    uDl,uDF{void hW(uQx p0);}}
