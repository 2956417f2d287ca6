using System;
using rsbip150F;

namespace App.Items
{
  /// <summary>
  /// Update the data.
  /// </summary>
  internal class UpdateOperation : fKK, RY, Ke
  {
    ///////////////////////////////////////////////////////////////////////
    // RY Implementation
    ///////////////////////////////////////////////////////////////////////
    public string GetDescription() 
    { 
      string description = "";
      return description;
    }
 
    private fvx context; 
      
    public void Execute(fvx input)
    {
      context = input;

      fjd item = context.Pd();

      fHd.ff(context.Pg(), item, false);
      fKY.m(context, item);

      // parse our query results
      string tableName = item.GetAttr("Table");
      item.SetAttr("connectionobject", fKY.U(context));
      string uri = q(context, tableName, "UPDATE");
      item.SetAttr("uri", uri);

      item.SetAttr("repeatelement", "/response/result");
      item.SetAttr("subrepeatelement", "/response/result/recorddetail");
      item.SetAttr("errormsgxpath", "/response/error/message");
			
      p.Clear();
      context.gY(new fsI(), item, this);

      //
      // finally, we report the id of the updated record
      //
      _retrieve_id();
    }

    private void _retrieve_id()
    {
      // Only the first dataset is reported. When no datasets came back, no result row is produced
      // at all.
      if (p.l() > 0)
      {
        // there's just one dataset we need to worry about..
        fvT dataset =
          (fvT)p.J(0);

        // add in the ID column
        context.At("id", dataset.l("recorddetail_fl"));

        // update our total count
        context.At("success", (dataset.l("message").IndexOf("successfully") > -1) + "");

        // finish up
        context.Pt();
      }
    }

    public void HandleRow(fjd row)
    {
      fvT dataset = ((fjq)row).Pr();
      p.Add(dataset);
    }
  }
}
