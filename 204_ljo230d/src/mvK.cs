using System.Runtime.InteropServices;using IL4374;namespace ljo230d {internal interface mvK                     :
       mvB,mvQ,mvD, mvo{mvv Iv();mvv Iq();mvv Il();mvv Ik();mvv IW();mvv IX();}}
