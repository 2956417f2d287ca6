/*
 * Fetches a SharePoint Online authentication cookie with a tD client. w first applies proxy,
 * firewall and certificate settings through ConfigureProxy, then gives the client user, password
 * and url, calls P and returns what B yields for "SPOnlineCookie". ConfigureProxy matches setting
 * strings without regard to case and passes the client numeric codes or "Name=value" strings.
 */
using System;
using Microsoft.VisualBasic;
using System.Net.Mail;
using System.Web;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.Odbc;

namespace meltevik {
internal class XBa
{
    /// <summary>
    /// All configuration is applied before P is called. XBM.G persists the returned value only if
    /// XDz.WB does not flag it.
    /// </summary>
    public static string w(string user, string password, string url, XUz settings)
    {
        string cookie = "";
        tD client = new tD();
        ConfigureProxy(client, settings);
        client.S(user);
        client.O(password);
        client.t(url);
        client.v(0);
        client.P();
        cookie = client.B("SPOnlineCookie");
        string result = cookie;
        return result;
    }

    /// <summary>
    /// Explicit proxy settings take precedence: proxy_auto is consulted only when XDz.WB flags
    /// proxy_server.
    /// </summary>
    private static void ConfigureProxy(tD client, XUz settings)
    {
        string authScheme, sslType, firewallType;
        bool flag = XDz.WB(settings.GetAttr("proxy_server"));
        if(!flag)
        {
            client.K(settings.GetAttr("proxy_server"));
            flag = XDz.WB(settings.GetAttr("proxy_port"));
            if(!flag)
            {
                // The port goes through XDz.D with 80 as its fallback before reaching m.
                client.m(XDz.D(settings.GetAttr("proxy_port"), 80));
            }
            flag = XDz.WB(settings.GetAttr("proxy_user"));
            if(!flag)
            {
                client.R(settings.GetAttr("proxy_user"));
            }
            flag = XDz.WB(settings.GetAttr("proxy_password"));
            if(!flag)
            {
                client.n(settings.GetAttr("proxy_password"));
            }
            flag = XDz.WB(settings.GetAttr("proxy_authscheme"));
            if(!flag)
            {
                // Scheme names map to codes passed to x: basic 0, digest 1, proprietary 2, none 3,
                // ntlm 4. Any other name leaves x uncalled.
                authScheme = settings.GetAttr("proxy_authscheme").ToLower();
                flag = !authScheme.Equals("basic");
                if(!flag)
                {
                    client.x(0);
                }
                else
                {
                    flag = !authScheme.Equals("digest");
                    if(!flag)
                    {
                        client.x(1);
                    }
                    else
                    {
                        flag = !authScheme.Equals("proprietary");
                        if(!flag)
                        {
                            client.x(2);
                        }
                        else
                        {
                            flag = !authScheme.Equals("none");
                            if(!flag)
                            {
                                client.x(3);
                            }
                            else
                            {
                                flag = !authScheme.Equals("ntlm");
                                if(!flag)
                                {
                                    client.x(4);
                                }
                            }
                        }
                    }
                }
            }
            flag = XDz.WB(settings.GetAttr("proxy_ssltype"));
            if(!flag)
            {
                // SSL type names map to codes passed to y: auto 0, always 1, never 2, tunnel 3.
                // Other names are ignored.
                sslType = settings.GetAttr("proxy_ssltype").ToLower();
                flag = !sslType.Equals("always");
                if(!flag)
                {
                    client.y(1);
                }
                else
                {
                    flag = !sslType.Equals("auto");
                    if(!flag)
                    {
                        client.y(0);
                    }
                    else
                    {
                        flag = !sslType.Equals("never");
                        if(!flag)
                        {
                            client.y(2);
                        }
                        else
                        {
                            flag = !sslType.Equals("tunnel");
                            if(!flag)
                            {
                                client.y(3);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // A proxy_auto value that XDz.WB does not flag and that XDz.C reads as true (fallback
            // true) sends "RaiseProxyReadErrors=false" through B and calls C(true).
            flag = XDz.WB(settings.GetAttr("proxy_auto")) || !XDz.C(settings.GetAttr("proxy_auto"), true);
            if(!flag)
            {
                client.B("RaiseProxyReadErrors=false");
                client.C(true);
            }
        }
        // Firewall values are sent through B as "Name=value" strings, regardless of which proxy
        // branch ran.
        flag = XDz.WB(settings.GetAttr("firewall_server"));
        if(!flag)
        {
            client.B("FirewallHost=" + settings.GetAttr("firewall_server"));
            flag = XDz.WB(settings.GetAttr("firewall_port"));
            if(!flag)
            {
                client.B("FirewallPort=" + settings.GetAttr("firewall_port"));
            }
            flag = XDz.WB(settings.GetAttr("firewall_user"));
            if(!flag)
            {
                client.B("FirewallUser=" + settings.GetAttr("firewall_user"));
            }
            flag = XDz.WB(settings.GetAttr("firewall_password"));
            if(!flag)
            {
                client.B("FirewallPassword=" + settings.GetAttr("firewall_password"));
            }
            flag = XDz.WB(settings.GetAttr("firewall_type"));
            if(!flag)
            {
                // Type names map to FirewallType codes: none 0, tunnel 1, socks4 2, socks5 3.
                // Other names send nothing.
                firewallType = settings.GetAttr("firewall_type").ToLower();
                flag = !firewallType.Equals("none");
                if(!flag)
                {
                    client.B("FirewallType=" + 0);
                }
                else
                {
                    flag = !firewallType.Equals("tunnel");
                    if(!flag)
                    {
                        client.B("FirewallType=" + 1);
                    }
                    else
                    {
                        flag = !firewallType.Equals("socks4");
                        if(!flag)
                        {
                            client.B("FirewallType=" + 2);
                        }
                        else
                        {
                            flag = !firewallType.Equals("socks5");
                            if(!flag)
                            {
                                client.B("FirewallType=" + 3);
                            }
                        }
                    }
                }
            }
        }
        // The sslcert value is passed to w unchanged.
        flag = XDz.WB(settings.GetAttr("sslcert"));
        if(!flag)
        {
            client.w(settings.GetAttr("sslcert"));
        }
    }
}
}
