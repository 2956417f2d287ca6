/*
 * Produces this node's text by passing the node and its Level to an ElementRenderer each time
 * ToString is called.
 */
using Microsoft.Win32;
using System.Data.Common;
using System.Data.Odbc;
namespace ConnectionProperties
{
   internal class IndentedNode : Element
   {
      /// <summary>
      /// Read on every ToString call, so a change takes effect at the next rendering; defaults to
      /// 1.
      /// </summary>
      internal int Level = 1;
      internal IndentedNode()
      {
      }
      public override string ToString()
      {
         ElementRenderer renderer = new ElementRenderer((Element)this, Level);
         string text = renderer.ToString();
         return text;
      }
   }
}
