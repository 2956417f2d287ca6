using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

using sx230X;

namespace sx230X {
  /// <summary>
  /// Tests the connection by resolving the service URL and region and issuing a test request.
  /// </summary>
  internal class Wcm : TFv {
 
    public override void KI()
    {   
      
    }

    public override void KT()
    {
      string region = N.MA("Region");
      string customUrl = N.MA("CustomURL");
      int service = Ba.nu(N.MA("ServiceProvider"), 0);
      bool useDefaultUrl = Ba.ik(customUrl) || !(service == 255);
      if (!useDefaultUrl)
      {
        N.BO("url", customUrl);
      }
      else
      {
        N.BO("url", Ba.un("https://s3.{0}", TvN.b(N.MA("Region"))));
      }
      N.BO("Region", TvN.Q(region));
      A.OJ(new TvK(), N);
    }
  }
}
