using System.Collections.Generic;using System.Runtime.InteropServices;using IL4374;
namespace ljo230d{internal interface utD:IComparer<utE>{uQQ OA();}}
