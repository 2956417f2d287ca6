/*
 * Derives from WVX and adds only an empty public parameterless constructor.
 */
using EvdeFen;

using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    internal class WMe : WVX
    {
        /* @category constructors */
        public WMe()
        {
        }
    }
}
