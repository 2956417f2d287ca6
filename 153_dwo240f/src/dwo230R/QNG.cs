/*
 * Updates a group-like record from up to six optional inputs. Exec fills index 0 of a Qjj
 * container only with inputs that KK.aG does not flag, registers this object as the result
 * callback through Xt, and submits with W. Results come back through jt, which reads the same
 * objCreateContainer field, so Exec must create it before any callback runs.
 */
using System;
using MelmeTro;

namespace dwo230R {
  class QNG : RSBOperation, Qv {
    ///<summary>
    ///Exec method accepts the name, newname, description, ownerlogin, defaultlogin and ownertype inputs.
    /// </summary>
    public void Exec(RSBContext context) {
      String value;
      bool flag;
      objCreateContainer = new Qjj();
      Qjl.Y(context, objCreateContainer);
      flag = KK.F();
      if (flag) {
        KK.CU(context, (string[])null);
        objCreateContainer.qo("UsePlatformHTTPClient=true");
      }
      try {
        objCreateContainer.L();
        value = context.GetInput("name");

        flag = KK.aG(value);
        if (flag) {
          // -- No-op.
        } else {
          objCreateContainer.W(0, value);
        }

        value = context.GetInput("newname");

        flag = KK.aG(value);
        if (flag) {
          // -- No-op.
        } else {
          objCreateContainer.g(0, value);
        }

        value = context.GetInput("description");

        flag = KK.aG(value);
        if (flag) {
          // -- No-op.
        } else {
          objCreateContainer.C(0, value);
        }

        value = context.GetInput("ownerlogin");

        flag = KK.aG(value);
        if (flag) {
          // -- No-op.
        } else {
          objCreateContainer.o(0, value);
        }

        value = context.GetInput("defaultlogin");

        flag = KK.aG(value);
        if (flag) {
          // -- No-op.
        } else {
          objCreateContainer.p(0, value);
        }

        value = context.GetInput("ownertype");

        flag = KK.aG(value);
        if (flag) {
          // -- No-op.
        } else {
          // The raw input is lowercased before comparing, so "User" or "USER" selects 0, and any
          // other non-empty value, such as "group", selects 1.
          flag = context.GetInput("ownertype", 0).ToLower().Equals("user");
          if (flag) {
            objCreateContainer.I(0, 0);
          }
          else {
            objCreateContainer.I(0, 1);
          }
        }

        objCreateContainer.Xt(this);
        objCreateContainer.W();
      }
      catch (QNs e) {
        Qjl.X(context, objCreateContainer, e);
        Qjl.T(context, e);
      }
      catch (RSBException e) {
        // Other RSBException types are logged and then rethrown, which skips the Qjl.L call below.
        Qjl.X(context, objCreateContainer, e);
        throw;
      }
      Qjl.L(context, objCreateContainer);
    }
    /// <summary>
    /// Provide any useful information about the class and Exec method when returning errors.
    /// </summary>
    public String Info() {
      string retStr = "";
      return retStr;
    }
    /// <summary>
    /// Called when data is available for delivery in the pseudocolumn.
    /// </summary>
    public void jt(RSBContext context) {
        // X(0) may be null, and ?? turns that into an empty string for the output.
        context.SetOutput("name", objCreateContainer.X(0) ?? "");
        // @affectedrows is set only when KK.aG flags fault.faultstring, so a faulted row is still
        // pushed but reports no affected rows.
        if (KK.aG(context.GetOutputItem().GetAttr("fault.faultstring"))) {
          context.SetOutput("@affectedrows","1");
        }
        context.PushItem();
      }
    private Qjj objCreateContainer;
  }
}
