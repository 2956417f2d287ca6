/*
 * Exception that carries a GFj detail object, which callers retrieve through L.
 */
using System;

namespace reo150R
{
    internal sealed class GWh : Exception
    {
        private GFj detail;

        public GWh(GFj detail) 
        {
             this.detail = detail; 
        }

        public GFj L() 
        { 
            return  this.detail; 
        }
    }
}
