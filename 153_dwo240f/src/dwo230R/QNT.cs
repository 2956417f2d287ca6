using System;
using MelmeTro;

namespace dwo230R
{
  /// <summary>
  /// Operation that updates list items, either as a single item addressed by itemid or as a bulk
  /// batch of itemcount rows.
  /// </summary>
  class QNT : RSBOperation, Qv
  {
    /// <summary>
    /// Stays -1 unless bulk input is given; jt reads it to choose between the bulk and the
    /// single-item output.
    /// </summary>
    private int itemCount = -1;

    ///<summary>
    /// Update the list items from the input parameters.
    ///</summary>
    /// <remarks>
    ///Exec method accepts: the list to update.
    ///Supports batches of items. 
    /// </remarks>
    public void Exec(RSBContext context) {

      //Declare an instance of the update processor.
      Qjy objUpdateListItems= new Qjy((Object)this);
      //Retrieve the operation name.
      string operation = context.GetOutputItem().GetAttr("operationname");
      //Determine an item ID is needed when indicating the parameter information.
      bool isNotIdNeeded = KK.Rd(operation, "spsMoveAttachmentOrDocument") || KK.Rd(operation, "spsRenameAttachmentOrDocument");
      //Process the web services configuration options.
      Qjl.Y(context,objUpdateListItems);
      //
      //Verify the platform.
      //
      bool isWSPP = KK.F();
      if(isWSPP){
        KK.CU(context,(string[])null);
        objUpdateListItems.T("UsePlatformHTTPClient=true");
      }

      //
      //  Confirm that the list name and the item ID are specified.  
      //
      Qjl.k("list", context);
      if(!isNotIdNeeded)
      {
        Qjl.k("itemid", context);
      }
      //
      //  Specify the list name parameter.
      //
      try {
        objUpdateListItems.E(context.GetInput("list"));
        //Updating the processing mode.
        bool flag = KK.aG(context.GetInput("continueonerror"));
        if (flag) {
          // -- No-op.
        }
        else {
          objUpdateListItems.T("ContinueOnError=" + context.GetInput("continueonerror"));
        }
      }
      catch (QNs e) {
        Qjl.X(context, objUpdateListItems, e);
        Qjl.T(context, e);
      }
      catch (RSBException e) {
        Qjl.X(context, objUpdateListItems, e);
        throw;
      }

      //Retrieve input and outputs from context item.
      //
      //Verify the name and value counts are valid. 
      //
      int iDespColCount = context.GetInputCount("name");
      int rowValueCount = context.GetInputCount("value");
      // Each name needs its own value, because names and values are paired by index.
      if (iDespColCount != rowValueCount) {
        throw QNQ.E("SharePoint Exception", "Your parameter names and values must contain the same number of entries.", new object[] {});
      }
      try {
        //Bulk data.
        String value = context.GetInput("itemcount");
        bool flag = !KK.aG(value);
        if (flag) {
          //Update each row of the bulk data.
          itemCount = KK.Rs(value, -1);
          for (int itmRow = 0; itmRow < itemCount; ++itmRow) {
            //Add the method to the batch.
            objUpdateListItems.A();
            //Add the row to the batch.
            objUpdateListItems.I(itmRow, context.GetInputCount("fieldname"));
            //
            //Add the columns to the row.
            //
            for (int itmCol = 0; itmCol < objUpdateListItems.p(itmRow); ++itmCol) {
              objUpdateListItems.W(itmRow, itmCol);
              //Indicate the field name.
              //  Supplement attribute names without 'attr_' in the hierarchical data.
              String fieldName = context.GetInput("fieldname", itmCol);
              objUpdateListItems.F(itmRow, fieldName);
              // Hierarchical input keeps field values under "attr_" names; the prefixed name is
              // used whenever such an attribute exists.
              flag = context.GetInputItem().ListAttrs("attr_" + fieldName).Length > 0;
              if (flag) {
                fieldName = "attr_" + fieldName;
              }

              //Format the field value to comply with SharePoint known formats. 
              String fieldValue = context.GetInput(fieldName, itmRow);
              fieldValue = KK.aG(fieldValue) ? "" : KK.aJ(fieldValue);
              // A missing format defaults to "String"; only datetime and boolean values are
              // converted.
              String format = KK.Rx(context.GetInput("format", itmCol), "String");
              flag = KK.aG(format);
              if (flag) {
                // -- No-op.
              }
              else {
                format = format.ToLower();
                flag = !(format.Equals("datetime")) || KK.aG(fieldValue);

                if (!flag) {
                  fieldValue = Qjl.o(fieldValue);
                }
                else {
                  flag = !format.Equals("boolean");
                  if (!flag) {
                    // Boolean values are sent as "1" or "0", and unparsable text counts as false.
                    fieldValue = KK.Rk(fieldValue, false) ? "1" : "0";
                  }
                }
              }
              //Indicate the value.
              objUpdateListItems.b(itmRow, fieldValue);
            }
          }
        }
        else {
          //Update the columns.
          //Add the method to the batch.
          objUpdateListItems.A();
          //Add the row to the batch.
          int rowInd = objUpdateListItems.N() - 1;
          // The row holds one column more than the values, because column 0 carries the item ID.
          objUpdateListItems.I(rowInd, rowValueCount + 1);
          objUpdateListItems.W(rowInd, 0);
          //
          //Add the columns to the row.
          //
          // -- Indicate the item identifier in the rules processor.
          objUpdateListItems.F(rowInd, "ID");
          objUpdateListItems.b(rowInd, context.GetInput("itemid"));

          for (int itmCol = 0; itmCol < rowValueCount; ++itmCol) {
            //Format the field value to comply with SharePoint known formats. 
            String fieldValue = Qjl.M(context.GetInput("value", itmCol), KK.Rx(context.GetInput("format", itmCol), "String"));
            //Indicate the item.
            objUpdateListItems.W(rowInd, itmCol + 1);
            //Indicate the field name.
            objUpdateListItems.F(rowInd, context.GetInput("name", itmCol));
            //Indicate the value.
            objUpdateListItems.b(rowInd, fieldValue);
          }
        }
        //Make the remote invocation and process the outputs.
        objUpdateListItems.Xt(this);
        //
        //Post-processing.
        //
        //-- Prepare the main IO processing batch.
        if(isNotIdNeeded){
          // Move and rename take a separate submission path, and a failure in it is treated as
          // success with errors.
          objUpdateListItems.R();
          objUpdateListItems.Xu(new RSBException("500", "SuccessWithError"));
        }
        //-- Submit the main I/O request (bulk data or all columns of the target item).
        else{
          objUpdateListItems.p();
        }
      }
      catch (QNs e){
        Qjl.X(context, objUpdateListItems, e);
        // In bulk mode error code 909 is not rethrown, so per-row errors reach the output rows
        // instead of aborting the batch.
        if (!(!KK.aG(context.GetInput("itemcount")) && e.g() == 909)) {
          Qjl.T(context, e);
        }
      }
      catch (RSBException e)
      {
        // An RSBException whose text contains "[0x00000000]" is swallowed and the operation goes
        // on to finish.
        if (!KK.mY(KK.BG(e), "[0x00000000]", true)) {
          Qjl.X(context, objUpdateListItems, e);
          throw;
        }
      }
      Qjl.L(context, objUpdateListItems);
    }
    ///<summary>
    /// Provide any useful information about Exec or the class to present with exceptions.
    ///</summary>
    public String Info() {
      string retStr = "";
      return retStr;
    }

    ///<summary>
    /// Update the Item based on processing output
    ///</summary>
    public void jt(RSBContext context) {
      // All columns are batched, only the itemID is captured in the output item.
      RSBItem itmOut = context.GetOutputItem();
      context.SetOutput("id", context.GetOutputItem().GetAttr("ows_id"));
      // In bulk mode each row reports Success and the error text; in single-item mode the row
      // reports the title and one affected row.
      if (itemCount > -1) {
        // --compose the output message for the bulk lines. 
        if (KK.aG(itmOut.GetAttr("errortext"))) {
          context.SetOutput("Success", "true");
        }
        else {
          context.SetOutput("Success", "false");
          context.SetOutput("ErrorMessage", itmOut.GetAttr("errortext"));
        }
      }
      else {
        String title;
        title = itmOut.GetAttr("ows_title");
        context.SetOutput("title", title);
        context.SetOutput("@affectedrows", "1");
        context.SetOutput("Success", "true");
      }
      //Data is ready to send to output. Pushes to the client as a result row.
      context.PushItem();
     
 }
  }
}
