/*
 * Collects shared pieces for the operation classes: RSB input fragments kept as static strings, a
 * converter that turns a date or timestamp into Unix seconds, a getter that rejects a missing
 * required input, and an extractor that turns a JSON error body into a thrown qrW. p builds its
 * qdH parser from field A, hands it this object and parses under /json/error. It then reads only
 * the first row in errorRows, which dx fills by appending inputDoc.jR(). p ends in a throw on
 * every path.
 */
using System;
using System.Xml.XPath;
using System.Linq;
using cts.rscore;
using cts.pclcore;
using rsj120;
using rsb120;
namespace obrelio
{
  //////////////////////////////////////////////////////////////////////
  // Class: qNt
  // Shared inputs and helpers for the Facebook operations.
  //////////////////////////////////////////////////////////////////////
  internal class qNt : dd
  {
    protected internal qWW A;

    /// <summary>
    /// H, O and W are each a ready run of RSB input elements that can be appended inside an
    /// rsb:info block; H declares a default Version of 2.2.
    /// </summary>
    protected internal static string H = "<input name='AccessToken' desc='The OAUTH access token. If empty will use default token.' />" +
        "<input name='Version' desc='The Graph API version to use.' default='2.2' />";
    protected internal static string O = "<input name='Fromdatetime'   desc='A datetime representing the earliest date to start the search from. This can alternatively be input as a Unix Timestamp.' />" +
      "<input name='ToDateTime'     desc='A datetime representing the latest date to search up until. This can alternatively be input as a Unix Timestamp.' />";
    protected internal static string W = "<input name='Location'       desc='Location of the place to search for. May be used instead of a latitude and longitude.' />" +
      "<input name='Latitude'       desc='Latitude of the place to search for.' />" +
      "<input name='Longitude'      desc='Longitude of the place to search for.' />" +
      "<input name='Distance'       desc='Distance to search from the location, units are in meters.' />";

    /// <summary>
    /// Convert a date field into a Unix Timestamp.
    /// </summary>
    public string Q(string rc)
    {
	  try
	  {
	    // Any text int.Parse accepts, such as "1000", is treated as a timestamp already and
	    // returned unchanged.
	    int.Parse(rc);
	    return rc;
	  }
	  catch (System.Exception)
	  {
	    try
	    {
        // Otherwise the text goes through qrF, is formatted with an empty pattern and is parsed
        // again by DateTime.Parse before the epoch difference is taken.
        qrF sd = qrF.O(rc);
        string sdc = sd.a("");
        // The epoch is taken in local time, so the result counts seconds from the local-time
        // epoch.
        System.TimeSpan rm = (System.DateTime.Parse(sdc) - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime());
        // The int cast drops fractional seconds, so 90.7 seconds becomes "90".
        int sj = (int)rm.TotalSeconds;
        return "" + sj;
	    }
	    catch (System.Exception ex2)
	    {
          // A failure in this second attempt is rewrapped as qrW; the first FormatException is
          // discarded.
          throw new qrW(ex2);
	    }

	  }
    }

    /// <summary>
    /// Apply a date modifier.
    /// </summary>
    public string X(qrF i, string I)
    {
      qrF iz = i.W(I);
      string sdp = iz.a("");
      return sdp;
    }

    /// <summary>
    /// Function: h.
    /// This method returns the given input of the given document, which is required.
    /// </summary>
    public string h(string z, qWW inputDoc)
    {
      // The input counts as missing when qrM.lx is true for it; the exception then names z.
      bool isNull = qrM.lx(inputDoc.jg(z));
      if (isNull == true)
        throw qNs.k("CoreException","The input {0} is required for this operation.",z);
      else
        return inputDoc.jg(z);
    }

    /// <summary>
    /// Find the Facebook Error in a given Json Error Document and throw it.
    /// </summary>
    public void p(string aH, string sI)
    {
      string sha = "";

      // The body is parsed only when qrM.lx is false for it and it starts with { and ends with };
      // anything else goes straight to the sI fallback.
      bool isNull = qrM.lx(aH) || (!aH.StartsWith("{")) || (!aH.EndsWith("}"));

      if (isNull == false)
      {
        // Clearing first keeps rows from an earlier call out of this message.
        errorRows.Clear();

        qdH sJ = new qdH(A);

        sJ.y(this);

        sJ.N(aH, new qMi(), "/json/error", true);

        isNull = errorRows.h() > 0;

        if (isNull == true)
        {
          // Only the first collected row builds the message.
          qAM svi = errorRows.D(0);

          // error_user_msg takes priority over message, and a field is used only when exactly one
          // value exists and qrM.lx is false for it.
          isNull = (svi.GetAttrCount("error_user_msg") != 1) || qrM.lx(svi.GetAttr("error_user_msg"));

          if (isNull == false)
          {
            sha = svi.GetAttr("error_user_msg");
          }
          else
          {
            isNull = (svi.GetAttrCount("message") != 1) || qrM.lx(svi.GetAttr("message"));

            if (isNull == false)
            {
              sha = svi.GetAttr("message");
            }
          }

          // Type, Code and Subcode are appended in that order, for example "Bad request Type: T
          // Code: 100".
          isNull = (svi.GetAttrCount("type") != 1) || qrM.lx(svi.GetAttr("type"));

          if (isNull == false)
          {
            sha = sha + " Type: " + svi.GetAttr("type");
          }

          isNull = (svi.GetAttrCount("code") != 1) || qrM.lx(svi.GetAttr("code"));

          if (isNull == false)
          {
            sha = sha + " Code: " + svi.GetAttr("code");
          }

          isNull = (svi.GetAttrCount("Subcode") != 1) || qrM.lx(svi.GetAttr("Subcode"));

          if (isNull == false)
          {
            sha = sha + " Subcode: " + svi.GetAttr("Subcode");
          }
        }
      }

      isNull = qrM.lx(sha);

      if (isNull == true)
      {
        // When no usable text was found, the caller's sI becomes the message.
        sha = sI;
      }

      throw new qrW(sha);
    }

    public void dx(qWW inputDoc)
    {
      errorRows.Add(inputDoc.jR());
    }

    private qMM<qAM> errorRows = new qMM<qAM>();
  }
}
