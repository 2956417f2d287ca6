/*
 * Posts an action request, its body built from the parameters of the procedure named by Title, to
 * the url input. RD then either passes the returned result to GsI.G with the download location or
 * writes it to the result column, and emits a Success row. Field c carries that location from wC
 * to RD, so wC must run first.
 */
namespace ixberia {
  internal class IHG : IKK, Rs {
    public void wC(jU connection, GZU query, IKF request) {
      IIG context = request.G();

      WIc[] parameters = As.E(context, context.AT("Title"));
      string url = context.AT("url");
      this.c = context.AT("downloadlocation");

      if ((!OG.BU(this.c))) connection.d(BB.K, "Download");

      IF httpRequest = IHN.j(connection, url, true);
      httpRequest.F("application/vnd.oracle.adf.action+json");

      RN reader = IHN.t(context, this, "/json/", false);
      IKM client = new IKM(httpRequest, reader);
      client.o(IHK.G(parameters, context, context.AT("requiredId")));
      client.d();
    }

    public void RD(IIG context) {
      string result = OG.wN(context.Uh().Pg("result"));

      if ((!OG.BU(this.c))) 
        GsI.G(context, result, this.c, 2, false);
      else 
        context.VY("result", result);
      

      context.VY("status", "Success");
      context.Uk();
    }

    internal string c;
  }

}
