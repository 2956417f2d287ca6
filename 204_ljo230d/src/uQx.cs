using System.Runtime.InteropServices;using IL4374;namespace ljo230d{internal interface uQx:
    GI{void hX(uNu[]p0);void hM(Car<url>p0);bool Ok();void OW();}}
