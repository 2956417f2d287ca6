/*
 * Revokes the connection to one tenant. It lists connections through Sir with ResolveConnectionIds
 * set, finds the connection id whose tenantid matches RevokeTenantId, and then sends a request to
 * the connections path for that id.
 */
using System;
using NtIo;
using Fmh;

namespace dxo220r {
internal class Siu : Snf, Jr {
  public String Vq(){
    String result = "";
    return result;
  }

  public void lj(XWG data) {
    h(data);

    String tenantId = data.mA("RevokeTenantId");

    if (nG.FR(tenantId)) {
      throw new BL("RevokeTenant", 
        "Must provide a TenantId to revoke a connection to a tenant");
    }

    XAX props = data.kq();
    props.nt(data.kA());

    XAX connectionProps = data.kq();
    connectionProps.nt(props);

    connectionProps.GV("ResolveConnectionIds", "true");

    var connections = data.SO(new Sir(), connectionProps);
    String connectionId = null;

    // The first match wins; if there is no match, the call throws with the tenant id in the
    // message.
    foreach (var connection in connections) {
      if (nG.FI(connection.nS("tenantid"),tenantId)) {
        connectionId = connection.nS("connectionid");
        break;
      }
    }

    if (nG.FR(connectionId)) {
      throw new BL("RevokeTenant",
        "Could not find an active connection to tenant [" + tenantId + "]");
    }

    J(props);

    var request = new SX(props);

    // The path carries the connection id, not the tenant id.
    request.on("https://api.xero.com/connections/" + connectionId);
    request.dr(E());
    request.M("application/json");


    var client = new Xk(request);

    var output = new XE();
    client.U(output);
    try {
      client.U();
    } catch (BL e) {
      y = true;
      U(data, e, output, client.w());
    }
    finally {
      client.o();
    }

    data.SH("success", "true");
    data.kI();

  }

}

}
