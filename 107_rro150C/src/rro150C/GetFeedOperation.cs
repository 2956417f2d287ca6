/*
 * Fetches a single feed whose settings come from the language service's _connection item. uF
 * copies the url, authentication, timeout, headers and user details into a ZN request and
 * registers it with the engine. It then fills engine.bll either from firewall settings or from
 * proxy settings, refusing a mix of the two, and finally calls g with the url and itself as
 * handler. uZ adjusts the channel title on the first item and calls mH on the saved context for
 * every item.
 */
namespace rro150C {
    using System;
    using Wid;


    internal class GetFeedOperation : EA, fx {

        private WdK feedContext;

        public string HF() {

            // The description markup for this operation is empty.
            string info = "";

            return info;
        }

        public void uF(WdK context) {

            Zj languageService = (Zj)context.mw("language.service");
            WMW connection = languageService.mK("_connection");
            WBK engine = ((WdV)context).p();
            ZN request = new ZN();

            string authScheme;
            // Each setting below is copied only when WIS.dl returns false for it. The same test on
            // url is fatal, since no request is made without one.
            bool skip = !WIS.dl(connection.GetAttr("url"));

            if (!skip) {
                throw new CodedException("GetFeed", "A Url must be specified");
            }

            request.bgr = connection.GetAttr("url");
            // Unlike the feed operations, an authscheme other than basic, digest or ntlm (in any
            // case) throws instead of leaving K unset.
            skip = WIS.dl(connection.GetAttr("authscheme"));

            if (!skip) {
                authScheme = connection.GetAttr("authscheme");
                skip = !(authScheme.ToLower() == "basic");

                if (!skip) {
                    request.K = 0;
                }
                else {
                    skip = !(authScheme.ToLower() == "digest");

                    if (!skip) {
                        request.K = 1;
                    }
                    else {
                        skip = !(authScheme.ToLower() == "ntlm");

                        if (!skip) {
                            request.K = 4;
                        }
                        else {
                            throw new CodedException("proxy:auth", "Only 'basic', 'ntlm', and 'digest' authentication schemes are supported in this version.");
                        }
                    }
                }
            }

            skip = WIS.dl(connection.GetAttr("timeout"));

            if (!skip) {
                request.bgs = WIS.dA(connection.GetAttr("timeout"));
            }

            skip = WIS.dl(connection.GetAttr("otherheaders"));

            if (!skip) {
                request.G = connection.GetAttr("otherheaders");
            }

            skip = WIS.dl(connection.GetAttr("user"));

            if (!skip) {
                request.U = connection.GetAttr("user");
            }

            skip = WIS.dl(connection.GetAttr("password"));

            if (!skip) {
                request.i = connection.GetAttr("password");
            }

            skip = WIS.dl(connection.GetAttr("authtoken"));

            if (!skip) {
                request.P = connection.GetAttr("authtoken");
            }

            // The request is registered once its fields are set. The firewall and proxy handling
            // after this works on engine.bll instead.
            engine.f(request);
            // Firewall mode applies only when firewalltype is given and is not none, in any case.
            skip = WIS.dl(connection.GetAttr("firewalltype")) || connection.GetAttr("firewalltype").ToLower().Equals("none");

            if (!skip) {
                // skip is true only when WIS.dl returns true for all six proxy settings, so any
                // single proxy value is enough to throw.
                skip = WIS.dl(connection.GetAttr("proxyauthscheme")) && WIS.dl(connection.GetAttr("proxypassword")) && WIS.dl(connection.GetAttr("proxyport")) && WIS.dl(connection.GetAttr("proxyserver")) && WIS.dl(connection.GetAttr("proxyssltype")) && WIS.dl(connection.GetAttr("proxyuser"));

                if (!skip) {
                    throw new CodedException("GetFeed", "Values found for proxy settings although firewall type is set.  Setting both firewall and proxy is not currently supported.");
                }

                // Firewall values go into the same bll fields the proxy branch uses: d for type, w
                // for server, bgk for user, V for password and bgj for port.
                engine.bll.d = connection.GetAttr("firewalltype");
                skip = WIS.dl(connection.GetAttr("firewallserver"));

                if (!skip) {
                    engine.bll.w = connection.GetAttr("firewallserver");
                }

                skip = WIS.dl(connection.GetAttr("firewalluser"));

                if (!skip) {
                    engine.bll.bgk = connection.GetAttr("firewalluser");
                }

                skip = WIS.dl(connection.GetAttr("firewallpassword"));

                if (!skip) {
                    engine.bll.V = connection.GetAttr("firewallpassword");
                }

                skip = WIS.dl(connection.GetAttr("firewallport"));

                if (!skip) {
                    engine.bll.bgj = connection.GetAttr("firewallport");
                }
            }
            else {
                // Any firewall credential, server or port given here throws, because only one of
                // firewall and proxy may be configured.
                skip = WIS.dl(connection.GetAttr("firewallpassword")) && WIS.dl(connection.GetAttr("firewalluser")) && WIS.dl(connection.GetAttr("firewallserver")) && WIS.dl(connection.GetAttr("firewallport"));

                if (!skip) {
                    throw new CodedException("GetFeed", "Values found for firewall found. Setting both firewall and proxy is not currently supported.");
                }

                // d defaults to http. A firewalltype such as NONE still reaches this branch and
                // overwrites d further down, so d ends up as NONE.
                engine.bll.d = "http";
                skip = WIS.dl(connection.GetAttr("proxyserver"));

                if (!skip) {
                    engine.bll.w = connection.GetAttr("proxyserver");
                }

                skip = WIS.dl(connection.GetAttr("proxyuser"));

                if (!skip) {
                    engine.bll.bgk = connection.GetAttr("proxyuser");
                }

                skip = WIS.dl(connection.GetAttr("proxypassword"));

                if (!skip) {
                    engine.bll.V = connection.GetAttr("proxypassword");
                }

                skip = WIS.dl(connection.GetAttr("proxyport"));

                if (!skip) {
                    engine.bll.bgj = connection.GetAttr("proxyport");
                }

                skip = WIS.dl(connection.GetAttr("firewalltype"));

                if (!skip) {
                    engine.bll.d = connection.GetAttr("firewalltype");
                }

                skip = WIS.dl(connection.GetAttr("proxyautodetect"));

                if (!skip) {
                    engine.bll.T = connection.GetAttr("proxyautodetect");
                }

                skip = WIS.dl(connection.GetAttr("proxyauthscheme"));

                if (!skip) {
                    engine.bll.L = connection.GetAttr("proxyauthscheme");
                }

                skip = WIS.dl(connection.GetAttr("proxyssltype"));

                if (!skip) {
                    engine.bll.G = connection.GetAttr("proxyssltype");
                }
            }

            // feedContext is saved before g runs, because uZ uses it for every item.
            feedContext = context;
            ((WdV)context).g(connection.GetAttr("url"), context.jZ(), this);
        }

        public void uZ(WMW item) {
            WMW channel;
            // Only the first item triggers the title fix: when the channel has more than one
            // rss:title, the title is set to the second value, at index 1.
            bool notFirst = !(itemCount == 0);
            if (!notFirst) {
                channel = this.feedContext.mK();

                bool multipleTitles = channel.GetAttrCount("rss:title") > 1;
                if (multipleTitles) {
                    channel.SetAttr("rss:title", channel.GetAttr("rss:title", 1));
                }
            }

            feedContext.mH();
            itemCount++;
        }
        /// <summary>
        /// itemCount is never reset, so the title fix happens only for the first item this instance
        /// ever receives.
        /// </summary>
        private int itemCount = 0;

        public GetFeedOperation() {
        }
    }
}
