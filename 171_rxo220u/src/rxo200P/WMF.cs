/*
 * Sends a GET to the URL built from the options, using a client certificate when the options name
 * one or one is already held. Without a certificate, the reply bytes are converted and written to
 * Output. With one, the request is sent but nothing is written.
 */
namespace rxo200P {
internal class WMF : qL {
    private WMT clientCert;
    private WMO options = new WMO();
    public WMF() {
    }
    public void DD(iVj context) {
        options.g(context, (WMW.dh)0);
        options.I(new string[0], new string[0]);
        // clientCert persists across calls, so once loaded it is still used when the options no
        // longer name one.
        bool useCert = !LF.Sk(options.I()) || clientCert != null;
        WMk request;
        if (useCert) {
            if (!LF.Sk(options.I())) {
                try {
                    // A failure while loading the certificate is passed to WMi.B, and the
                    // exception that call returns is thrown.
                    clientCert = WMX.l(options.I(), true);
                } catch (System.Exception ex) {
                    throw WMi.B(ex);
                }
            }
            request = new WMk(context, clientCert);
        } else {
            request = new WMk(context);
        }
        request.F("", options.J());
        if (useCert) {
            request.X("get");
        } else {
            byte[] output = request.A("get");
            context.Rv("Output", LF.ju(output));
        }
        context.KP();
    }
    public string Dx() {
        return "";
    }
}
}
