/*
 * Tests a connection by sending the request with a ResponseParser and this object as record
 * handler. Each record passes through OnRecord into cachedData. If nothing arrives, an error is
 * thrown. Otherwise each item is checked for a prefixed href attribute. TestConnectionCommand
 * repeats the same Execute and metadata behavior under its own type.
 */
using System;
using System.Linq;
using System.IO;
using System.Web;

using System.Runtime.CompilerServices;


namespace cos160A {
  class TestConnectionProcessor : CmdProcessor, ICommand, IMetaInfo {

    #region Implementations
    public void Execute(RequestState state) {
      base.Init(state);
      ProcessData(state);
    }
    #endregion

    public void ProcessData(RequestState state) {
      // Passing this as the handler is how records reach OnRecord and fill cachedData during the
      // call.
      state.SendRequest(new ResponseParser(), this.Input, this);
      // Zero items means the response yielded no records; this fails before validation runs.
      if (cachedData.Size() == 0)
        throw Errors.Create("Test Connection", "Unrecognized response from the server.", new object[0]);

      ValidateResponseData(state);
    }

    public void ValidateResponseData(RequestState state) {
      for (int i = 0; i < cachedData.Size(); i++) {
        DataItem arrayItem = (DataItem) cachedData.Get(i);
        // The pattern matches every attribute whose name starts with the prefix extension and a
        // colon.
        AttributeList urls = arrayItem.FindAttributes(state.GetExtension("prefix") + ":*");
        // The inner loop throws only when at least one prefixed attribute exists but none is
        // prefix:href. An item with no prefixed attributes passes. With prefix d, attributes
        // d:name and d:href pass, while d:name alone throws.
        for (int j = 0; j < urls.Size(); j++) {
          if (!urls.Contains(state.GetExtension("prefix") + ":href")) {
            throw Errors.Create("Test Connection", "The server did not return any tables.", new object[0]);
          }
        }
      }
    }
    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
      writer.WriteLine("<input name='*'               desc='All inputs are available.' />");
      writer.WriteLine("<output name='success'        desc='Whether the test was successful or not.' />");
      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
    public void OnRecord(Record record) {
      // Casting through object defers the check to run time; a record that is not an ItemRecord
      // throws InvalidCastException.
      DataItem cacheObject = ((ItemRecord) ((object) record)).GetItem();
      cachedData.Add(cacheObject);
    }
  }

  class TestConnectionCommand : TestConnectionProcessor, ICommand {

    /// <summary>
    /// new hides the base methods rather than overriding them. Because this class lists ICommand
    /// again, calls through ICommand reach these versions, which repeat the base steps.
    /// </summary>
    public new void Execute(RequestState state) {
      this.Init(state);
      this.ProcessData(state);
    }

    public new string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
      writer.WriteLine("<input name='*'               desc='All inputs are available.' />");
      writer.WriteLine("<output name='success'        desc='Whether the test was successful or not.' />");
      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
  }
}
