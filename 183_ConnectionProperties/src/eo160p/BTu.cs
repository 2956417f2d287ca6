using System.Collections.Generic;
namespace eo160p{internal sealed class BTu{internal static Dictionary<string,int>dhs;internal static Dictionary<string,int>dlj;internal static Dictionary<string,int>dlk;internal static Dictionary<string,int>dlv;}
}
