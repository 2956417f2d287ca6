using System;using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uKS
{void SZ(Exception p0);void SZ(string p0);void qp(string p0, string p1);}}
