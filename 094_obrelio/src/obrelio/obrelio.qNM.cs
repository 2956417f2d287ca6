using System;
using System.Xml.XPath;
using System.Linq;
using cts.rscore;
using cts.pclcore;
using rsj120;
using rsb120;
namespace obrelio
{
  ////////////////////////////////////////////////////////////////////////
  // Class: FacebookTest
  // This class tests the connection to Facebook.
  ////////////////////////////////////////////////////////////////////////
  internal class qNM : qHN , oH
  {
    /// <summary>
    /// This method performs the given operation on the given table.
    /// </summary>
    public void dC(qWW inputDoc)
    {
      k(inputDoc);

      bool isNull = qrM.lx( X.GetAttr("AccessToken"));
      if (isNull == false)
      {
        // Run Query
        try
        {
          X.SetAttr("Target", "me");
          X.SetAttr("RelationType", "");
          X.SetAttr("Limit", "1");
          ((qWB)(object)inputDoc).Hf(new qNN(), X);
        }
        catch (System.Exception ex)
        {
          bool bError = ex.Message.Contains("Error validating access token");

          if (bError == true)
          {
            qHH.fz(cfh);
          }

          throw qNs.k("TestConnectionException","Could not authenticate to Facebook: {0}.",qrM.DR(ex));
        }
      }
      else
      throw qNs.k("TestConnectionException","Could not authenticate to Facebook. Refer to the help documentation for instructions on authenticating to Facebook.");
    }


    /// <summary>
    /// This method returns the input/output requirements for the method.
    /// These requirements are written in the RSB format.
    /// </summary>
    public string RV()
    {
      qcA sb = new qcA();
      sb.fl("<rsb:info                     desc='Tests the connection to Facebook.'>");
      sb.fl("<input name='*'               desc='No input should be necessary.' />");
      sb.fl("<output name='*'              desc='No output should be necessary.' />");
      sb.fl("</rsb:info>");
      string outputString = sb.ToString();
      return outputString;
    }
  }
}
