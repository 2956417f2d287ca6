using IL4374;using System.Collections.Generic;using System.Runtime.InteropServices;
namespace ljo230d{internal interface uQD:url{void AO();url An();void ht(url p0);int GetHashCode();int WM();}}
