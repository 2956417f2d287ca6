using System.Security.Cryptography;using System.Collections.Generic;using System.Data.Common;
namespace eo160p{internal interface fMG{object pJ( );}internal interface fMh{void pk(yz boundRecordSource);}internal interface fMp{fGW U(fxr parser);}}
