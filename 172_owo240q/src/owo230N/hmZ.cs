/*
 * Adds connection settings to the base vX parameters. scope is copied from the connection unless
 * either OK.ip check skips it. AzureTenant is mandatory: it is copied when present, and otherwise
 * an IT with source AzureOAuth names the missing parameter.
 */
namespace owo230N {
using EvdeFen.ADO.oauth;
using hjA.fhv;
using hjA.xr02;
using hjA.xr02.rc06;
using hjA.xr02.yp03;
using elD.yx.cp.frm.ahkf;
using elD.yx.cp.frm.twpt;

internal class hmZ : hYU {
    public override heX vX(rlK context)
    {
        heX parameters = base.vX(context);
        Sw connection = (Sw)context.sw("connection");
        heX result;
        bool skipScope = !OK.ip(parameters.kL(connection.Ln("scope"))) || OK.ip(connection.Ln("scope"));
        if (!skipScope) {
            parameters.qr("scope", connection.Ln("scope"));
        }

        bool noTenant = OK.ip(connection.Ln("AzureTenant"));
        if (!noTenant) {
            parameters.qr("AzureTenant", connection.Ln("AzureTenant"));
        } else {
            string source = "AzureOAuth";
            string format = "The parameter \'{0}\' is missing from connection string.";
            string[] args = new string[1];
            args[0] = "AzureTenant";
            throw new IT(source, OK.pW(format, args));
        }
        result = parameters;
        return result;
    }

}
}
