using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uDY{Car<url>SS();}}
