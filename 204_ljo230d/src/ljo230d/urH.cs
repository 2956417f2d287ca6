using System.Collections;using System.Collections.Generic;using System.Runtime.InteropServices;using IL4374;
namespace ljo230d{internal interface urH:urD,IList<uGK>,ICollection<uGK>,IEnumerable<uGK>,IEnumerable,uGK
    {urH Xf(bool p0);}}
