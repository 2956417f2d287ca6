/*
 * Shared connection setup for the chat operations. ConfigureConnection copies the fixed server
 * host and port onto a TalkRequest. It also copies the caller's timeout, domain, firewall and
 * record-to-file inputs. Both the contacts and send operations call it before passing credentials
 * to the request with b.
 */
namespace App.Messaging {

internal class TalkConnectionBase : ConnectorBase {

    /// <summary>
    /// These fixed values are applied to every request; 5222 is the standard XMPP client port.
    /// </summary>
    public static string TalkHost = "talk.google.com";
    public static int TalkPort = 5222;

    // Class to handle the connection for GTalk services
    internal static void ConfigureConnection(OperationContext context, TalkRequest request) {

        request.kX(TalkConnectionBase.TalkHost);
        request.kw(TalkConnectionBase.TalkPort);

        int timeout = 0;
        request.kL(timeout);
        // kL is given 0 first, then kQ gets the timeout input run through FormatHelpers.H with 60,
        // the default GetDescription advertises.
        request.kQ(FormatHelpers.H(context.we("timeout"), 60));

        // Get the domain name
        if (!FormatHelpers.jY(context.we("domain"))) {
            request.k(context.we("domain"));
        }

        // Firewall Settings
        if (!FormatHelpers.jY(context.we("firewall_server"))) {
            request.b();
            request.O(context.we("firewall_server"));

            // firewall_type maps case-insensitively to 0 for none, 1 for tunnel, 2 for socks4 and
            // 3 for socks5. For example, SOCKS5 lowercases to socks5 and sends 3, and any other
            // text leaves request.i uncalled.
            if (context.we("firewall_type").ToLower().Equals("none")) {
                request.i(0);
            } else if (context.we("firewall_type").ToLower().Equals("tunnel")) {
                request.i(1);
            } else if (context.we("firewall_type").ToLower().Equals("socks4")) {
                request.i(2);
            } else if (context.we("firewall_type").ToLower().Equals("socks5")) {
                request.i(3);
            }

            if (!FormatHelpers.jY(context.we("firewall_port"))) {
                request.kk( (int) ValueConverter.V(context.we("firewall_port")));
            }
            if (!FormatHelpers.jY(context.we("firewall_user"))) {
                request.kf(context.we("firewall_user"));
            }
            if (!FormatHelpers.jY(context.we("firewall_password"))) {
                request.kg(context.we("firewall_password"));
            }
        }

        // Determine if records should be stored
        string recordtofile = context.we("recordtofile");
        // The value is wrapped as a quoted setting string, so out.txt becomes
        // RecordToFile="out.txt".
        if (!FormatHelpers.jY(recordtofile)) {
            request.kr("RecordToFile=\"" + recordtofile + "\"");
        }
    }


}

}
