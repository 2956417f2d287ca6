using System.Collections.Generic;using System.Runtime.InteropServices;using IL4374;namespace ljo230d
    {internal interface uQK:uGK{uQK hn(int p0);int Oh();bool OS();}}
