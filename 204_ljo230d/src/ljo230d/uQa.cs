using IL4374;using System.Collections.Generic;using System.Runtime.InteropServices;
namespace ljo230d{internal interface uQa:uQJ{new Car<url>P();}}
