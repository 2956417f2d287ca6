using IL4374;using System.Collections;using System.Runtime.InteropServices;
namespace ljo230d{internal interface uKz{void Aq(string p0);void qq(ICu p0, bool p1);INz Al(ICu p0);}}
