/*
 * Tests the connection: it prepares the gateway connection values and then runs the inherited
 * check N.
 */
using System.Xml.XPath;
using System.Web;
using System.Xml.Serialization;

namespace App.ConnectionMetadata
{
  class TestConnection : xdg,ISapCommand
  {

      public void Execute(RequestContext __cmd)
      {
          base.CD(__cmd);

          SapConnectionHelper.PrepareConnection(__cmd, djq, dji);
 
          // Runs only after PrepareConnection, so the check sees the adjusted connection values.
          N(__cmd);
      }

     /// <summary>
     /// Always returns an empty string.
     /// </summary>
     public string AU()
            {
                string msg = "";

                return msg;
            }



     }
}
