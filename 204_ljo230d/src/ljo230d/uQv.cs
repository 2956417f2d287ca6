/*
 * Fixes uQI to urH keys and uQJ values and adds vy, hC, AM and hE.
 */
using IL4374;using System.Collections.Generic;using System.Runtime.InteropServices;
namespace ljo230d{internal interface uQv:uQI<urH,uQJ>{void vy(urH p0,uQJ p1);uQJ hC(urH p0);
bool AM();void hE(Car<urH>p0);}}
