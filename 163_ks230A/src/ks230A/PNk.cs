/*
 * PNH subclass with no state beyond its fixed PNj.Sw tag.
 */
namespace ks230A {
using System.Data.Common;


    internal class PNk : PNH
    {
        public PNk() : base(PNj.Sw)
        {
        }
    }

}
