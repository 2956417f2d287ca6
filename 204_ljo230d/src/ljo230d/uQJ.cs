using IL4374;using System.Collections.Generic;using System.Runtime.InteropServices;
namespace ljo230d{internal interface uQJ:url{bool Ah();void AS();urH AA();}}
