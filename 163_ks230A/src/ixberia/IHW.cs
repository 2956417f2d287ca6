/*
 * Posts the call for the procedure named in procedureName to a url extended with the required id
 * values, while RD only emits an empty row.
 */
namespace ixberia {
  internal class IHW : IKK, Rs {
    public void wC(jU connection, GZU query, IKF request) {
      IIG context = request.G();

      string procedureName = context.AT("procedureName");
      string url = context.AT("url");
      string requiredIds = context.AT("requiredId");

      // The values of the ids named in requiredId are joined with commas and split again for
      // OG.XK, so a value that contains a comma yields several entries.
      if ((!OG.BU(requiredIds))) {
        IVq values = new IVq();
        string[] names = OG.hJ(requiredIds, ",");
        for (int index = 0; index < names.Length; index++) {
          string name = names[index];
          values.PD(context.AT(name) + ",");
        }
        url = OG.XK(url, OG.hJ(values.ToString(), ","));
      }

      WIc[] parameters = As.E(context, procedureName);
      IF httpRequest = IHN.j(connection, url, true);

      httpRequest.F("application/vnd.oracle.adf.action+json");

      if ((!OG.i(url, "globalOrderPromises", true))) {
        httpRequest.mn(OG.QS(httpRequest.dB(), "/resources/", "/msp/"));
        httpRequest.F("application/json");
      }

      RN reader = IHN.t(context, this, "/json/", false);
      IKM client = new IKM(httpRequest, reader);
      // With a listener set, IKM reports the status, the captured body and any converted error to
      // IHU instead of throwing.
      client.c(new IHU());
      client.o(IHK.G(parameters, context, requiredIds));
      client.d();
    }

    public void RD(IIG context) {
      context.Uk();
    }
  }

}
