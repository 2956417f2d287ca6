using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uKx
{void AR(ICu p0);void Av(uHz p0);string nC();}}
