/*
 * Configures a VqY helper: entry 0 comes from VqM.m(context, list, columnName), LZ(0, 1) is set,
 * the result path ends in DeleteFields, and np(true) is set. It then calls S(list). Success is
 * reported through the output item's Success attribute, and one item is pushed unless an
 * RSBException is rethrown.
 */
namespace dwo240f
{
using System;

using MelmeTro;

  class VWY : RSBOperation
  {
    public void Exec(RSBContext context)
    {
      // Get a new operation implementation
      VqY operationImpl = new VqY(this);

      VqM.y(context, operationImpl);

      string list = context.GetInput("list");
      string columnName = context.GetInput("ColumnName");

      operationImpl.G();
      operationImpl.LP(0, VqM.m(context, list, columnName));

      operationImpl.LZ(0, 1);
      
      operationImpl.nw("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields");

      operationImpl.np(true);

      // success stays false when S returns normally or after a VqD. Only an RSBException whose
      // LA.hx text passes the LA.ob check for 0x00000000 sets it true; any other RSBException is
      // reported and rethrown.
      bool success = false;
      try {
        operationImpl.S(list);
        // EH is called with a 500 SuccessWithError RSBException only after S(list) returns.
        operationImpl.EH(new RSBException("500", "SuccessWithError"));
      }
      catch (VqD e)
      {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
      }
      catch (RSBException e)
      {
        if (LA.ob(LA.hx(e), "0x00000000", true)) {
          success = true;
        }
        else {
          VqM.y(context, operationImpl, e);
          throw;
        }
      }

      RSBItem item = context.GetOutputItem();
      item.SetAttr("Success", LA.Gi(success));

      // Push the default item
      context.PushItem();

    }

    public string Info()
    {
      String info = null;
      return info;
    }
  }

}
