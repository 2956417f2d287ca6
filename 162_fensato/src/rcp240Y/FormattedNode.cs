/*
 * Produces the node's text by passing the node and its kind to a new HX.
 */
using System;
namespace rcp240Y
{
    internal class FormattedNode : Hq
    {
        internal Int32 kind = 1;
        internal FormattedNode()
        {
        
        }    
        public override String ToString()
        {
          // A fresh HX is built on each call, so any change to kind shows up in the next string.
          HX formatter = new HX(this, kind);
          string text = formatter.ToString();
          return text;
        }
    }
}
