/*
 * Wraps any object in a proxy whose handle is an InnerProxy created with false and this proxy.
 */
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Policy;

namespace App.Events
{
   internal sealed class ObjectProxy : ProxyBase
   {
      /// <summary>
      /// The base constructor receives null first and the wrapped object second.
      /// </summary>
      public ObjectProxy(object f) : base(null, f)
      {


      }

      protected internal override ProxyHandle CreateHandle()
      {
         ProxyHandle f = new InnerProxy(false, this);

         return f;
      }
   }
}
