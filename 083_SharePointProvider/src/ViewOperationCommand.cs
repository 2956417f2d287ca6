/*
 * ExecuteView uses CreateOperation to pick a view command by the operationname input and runs it
 * through the context, with this as the provider. AddViewIds then copies each collected row to the
 * output and adds an sps:id of the form list|viewid. The id input accepts that same form and is
 * split into list and viewid before the command runs, so an output id can be passed back as input.
 */
using System;

namespace SharePointProvider {
  internal class ViewOperationCommand : SharePointOperation, ActivityBase, IMetadataProvider {
    private int limit = -1;
    /// <summary>
    /// Exactly four operation names are mapped, compared case-sensitively; any other name throws
    /// ErrorBase naming the operation.
    /// </summary>
    public static ActivityBase CreateOperation(string a) {
      ActivityBase r = null;
       if(a.Equals("spsListViews")) {
        r = new ListViewsCommand() ;
      } else if(a.Equals("spsAddView")) {
        r = new AddViewCommand() ;
      } else if(a.Equals("spsUpdateView")) {
        r = new UpdateViewCommand() ;
      } else if(a.Equals("spsDeleteView")) {
        r = new DeleteViewAction() ;
      } else {
        throw  new ErrorBase("operation", "The operation [" + a + "] has not been mapped.");
      }
      ActivityBase r2 = r;
      return r2;
    }
    public void ExecuteView(ActivityContext trans) {
      Initialize(trans);
      string oName = trans.sL("operationname");
      // get the start page value
      Request.ik("nextpage", Request.Vi("rows@next"));

      if (!PlatformHelper.xN(trans.sL("id"))) {
        // The result of MU on "|" must have exactly two entries, the list first and the view id
        // second; any other count throws Invalid Id.
        string[] listViews = PlatformHelper.MU(trans.sL("id"), "|");
        if (listViews.Length != 2) {
          throw ExceptionFactory.x("SharePoint Exception", "Invalid Id.");
        }
        Request.ik("list", listViews[0]);
        Request.ik("viewid", listViews[1]);
      }
      Rows.Clear();
      ((ICommandHost) trans).OV(CreateOperation(oName), Request, this);
      ILanguageService lService = (ILanguageService) trans.sq("language.service");
      IRequestParams sProps = lService.qu("_query");
      if (sProps != null && !PlatformHelper.xN(sProps.Vi("limit"))) {
        limit = PlatformHelper.xg(sProps.Vi("limit"));
      }
      AddViewIds();
    }
    public void AddViewIds() {
      for (int i = 0; i < Rows.w(); i++) {
        IRow oRow = (IRow) Rows.t(i);
        IRow nRow = ((IRowFactory) Context.qO()).m();
        nRow.E(oRow.v());

        // Example: list Tasks and viewid V1 give sps:id Tasks|V1, the same form ExecuteView splits
        // again.
        Context.LM("sps:id",
          oRow.K("list") + "|" + oRow.K("viewid")
        );

        Context.qi();
        }
    }

    public string GetDescription() {
      CamlBuilder sb = new CamlBuilder();
      sb.Vu("<rsb:info                     desc='Executes a stored procedure.'>");
      sb.Vu("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
      sb.Vu("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.Vu("<output name='id'             desc='Id of the returned entity.' />");
      sb.Vu("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.Vu("</rsb:info>");
      string description = sb.ToString();
      return description;
    }

    /// <summary>
    /// The only method in this class that adds to Rows; ExecuteView clears Rows before running the
    /// command.
    /// </summary>
    public void CollectRow(IRequestParams r ) {
      IRow row = ((IRowFactory) r).m();
      Rows.Add(row);
      return;
    }
  }
}
