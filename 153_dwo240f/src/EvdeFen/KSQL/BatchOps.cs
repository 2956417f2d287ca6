/*
 * Picks a JSON, XML or CSV provider operation from the configured format and forwards the filter
 * to it, and collects items fetched from a URL. GetSysTableColumnsOp, GetSysTables and
 * GetTestConnectionOp each call Init before reading Format and Filter, set format-specific
 * attributes on the filter, then call the chosen operation. Only GetSysTables takes the results
 * back, through its own FireItem. GETBatch shares one result list between FireItem, which fills
 * it, and getResults, which hands it out.
 */
using MelmeTro;
using System;
using EvdeFen.Common;
using EvdeFen.Common.Util;

namespace EvdeFen.KSQL
{
  /// <summary>
  /// Fetches items from a URL without downloading the result body
  /// </summary>
  internal sealed class GETBatch : RSBEnumerateOperation
  {
    private RESTRequest request;

    /// <summary>
    /// The request is built with body download turned off and a limit of ten pages, and it
    /// registers this object as its enumerate operation.
    /// </summary>
    internal GETBatch(RSBContext theContext)
    {
      request = new RESTRequest(theContext);
      request.setDownloadResult(false);
      request.setMaxPages(10);
      request.setEnumerateOperation(this);
    }

    internal void setCommand(string theURL)
    {
      request.setURL(theURL);
    }

    /// <summary>
    /// Returns the live list rather than a copy, so items added by later FireItem calls also appear
    /// in it.
    /// </summary>
    internal ItemList<RSBItem> getResults()
    {
      ItemList<RSBItem> res = results;
      return res;
    } // getResults

    public void Exec(RSBContext Context)
    {
    } // Exec

    public void FireItem(ItemList<RSBItem> theResults)
    {
      results.AddAll(theResults);
    } // FireItem

    private ItemList<RSBItem> results = new ItemList<RSBItem>();
  }

  /// <summary>
  /// ADO get system table columns op define for provider
  /// </summary>
  internal class GetSysTableColumnsOp : ProviderOpBase, RSBOperation
  {
    public string Info()
    {
      string info = "";
      return info;
    }

    /// <summary>
    /// Format is compared case-sensitively, so a Format of "json" does not match "JSON" and falls
    /// through to the CSV branch with op set to columns.
    /// </summary>
    public void Exec(RSBContext ctx)
    {
      Init(ctx);

      string providerOp = "";
      string xpath = Filter.GetAttr("xpath");

      if (Format.Equals("JSON"))
      {
        // The JSON provider reads its path from jsonpath, so the xpath value is copied there; the
        // XML branch leaves the filter as it is.
        Filter.SetAttr("jsonpath", xpath);
        providerOp = "jsonproviderSysTableColumns";
      }
      else if (Format.Equals("XML"))
      {
        providerOp = "xmlproviderSysTableColumns";
      }
      else
      {
        Filter.SetAttr("op", "columns");
        providerOp = "csvproviderSysSchema";
      }

      Context.Call(OpName(providerOp), Filter);
    }
  }

  /// <summary>
  /// ADO get system tables op define for provider
  /// </summary>
  internal class GetSysTables : ProviderOpBase, RSBOperation, RSBCallback
  {
    public string Info()
    {
      string info = "";
      return info;
    }

    public void Exec(RSBContext ctx)
    {
      Init(ctx);

      string providerOp = "";
      string xpath = Filter.GetAttr("xpath");

      if (Format.Equals("JSON"))
      {
        Filter.SetAttr("jsonpath", xpath);
        providerOp = "jsonproviderSysTables";
      }
      else if (Format.Equals("XML"))
      {
        providerOp = "xmlproviderSysTables";
      }
      else
      {
        Filter.SetAttr("op", "tables");
        providerOp = "csvproviderSysSchema";
      }

      // Passing this as the callback routes returned items back to FireItem instead of straight to
      // the output.
      Context.Call(OpName(providerOp), Filter, this);
    }

    /// <summary>
    /// Copies the format's path attribute into tablepath before pushing; for CSV or any other
    /// format the item is pushed without tablepath.
    /// </summary>
    public virtual void FireItem(RSBItem Config)
    {
      switch (Format)
      {
        case "JSON":
          Config.SetAttr("tablepath", Config.GetAttr("other:jsonpath"));
          break;
        case "XML":
          Config.SetAttr("tablepath", Config.GetAttr("other:xpath"));
          break;
      }
      Context.PushItem();
    }
  } // GetSysTables

  /// <summary>
  /// ADO get test connection
  /// </summary>
  internal class GetTestConnectionOp : ProviderOpBase, RSBOperation
  {
    public string Info()
    {
      string info = "";
      return info;
    }

    public void Exec(RSBContext ctx)
    {
      Init(ctx);

      string providerOp = "";
      string xpath = Filter.GetAttr("xpath");

      if (Format.Equals("JSON"))
      {
        Filter.SetAttr("jsonpath", xpath);
        providerOp = "jsonproviderTestConnection";
      }
      else if (Format.Equals("XML"))
      {
        providerOp = "xmlproviderTestConnection";
      }
      else
      {
        providerOp = "csvproviderTestConnection";
      }

      Context.Call(OpName(providerOp), Filter);
    }
  }
}
