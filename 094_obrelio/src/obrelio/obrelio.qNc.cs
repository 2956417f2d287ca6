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
  // Class: FacebookExec
  ////////////////////////////////////////////////////////////////////////
  internal class qNc : qHN , oH , HL
  {
    /// <summary>
    /// This method performs the given operation on the given table.
    /// </summary>
    public void dC(qWW inputDoc)
    {
      k(inputDoc);

      y();
      s();

      bool bHasPseudoColumnInput = qHH.YC(cfh);

      if (bHasPseudoColumnInput == true)
		qHH.J(f, cfh, X);
	
      try
      {
        // Call the method to scan the results from the API, and build the XmlDocument and its XmlIterator.
		J(new qNZ(), X, this);
      }
      catch (qrW ex)
      {
        bool bError = ex.Message.Contains("Error validating access token");

        if (bError == true)
        {
          qHH.fz(cfh);
        }

        throw new qrW(ex);
      }
      M();
    }


    /// <summary>
    /// This method returns the input/output requirements for the method.
    /// These requirements are written in the RSB format.
    /// </summary>
    public string RV()
    {
      qcA sb = new qcA();
      sb.fl("<rsb:info                     desc='Performs a FacebookOps operation.'>");
      sb.fl("<input name='*'               desc='There may be many inputs specified for many different column names.' />");
      sb.fl("<output name='id'             desc='Id of the returned entity.' />");
      sb.fl("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.fl("</rsb:info>");
      string outputString = sb.ToString();
      return outputString;
    }

    public void dR(qAM inputRow)
    {
      qWj outputRow = ((qAc)(object)inputRow).k();
      C.Add((object)outputRow);
    }
  }
}
