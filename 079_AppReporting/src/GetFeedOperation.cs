using System;
using System.Text;

namespace App.Reporting {
  internal class GetFeedOperation : IFeedOperation, IFeedItemSink {
    private IRequestContext context;
    private int itemCount = 0;

    public string GetDescription() {
      StringBuilder description = new StringBuilder("");

      return description.ToString();
    }

    public void Execute(IRequestContext node) {
      qcL languageService = (qcL) node.lN("language.service");

      FeedItem curOpElement = languageService.lb("_connection");

      FeedRequestBatch batch = ((IFeedHost) node).E();
      AuthenticationSettings auth = new AuthenticationSettings();

      // The thrown message marks a url as required; Execute stops here before changing the batch.
      if (StringListSplitter.qo(curOpElement.MW("url"))) {
        throw new FeedException("GetFeed", "A Url must be specified");
      } else {
        auth.bfb = curOpElement.MW("url");
      } // if

      if (!StringListSplitter.qo(curOpElement.MW("authscheme"))) {
        string scheme = curOpElement.MW("authscheme");
        if (scheme.ToLower() == "basic") {
          auth.N = 0;
        } else if (scheme.ToLower() == "digest") {
          auth.N = 1;
        } else if (scheme.ToLower() == "ntlm") {
          auth.N = 4;
        } else {
          // Any scheme other than basic, digest or ntlm, in any casing, throws before the batch is
          // changed.
          throw new FeedException("proxy:auth", "Only 'basic', 'ntlm', and 'digest' authentication schemes are supported in this version.");
        } // if
      } // if

      string proxySetting = null;

      if (!StringListSplitter.qo(curOpElement.MW("timeout"))) {
        auth.bfc = StringListSplitter.qV(curOpElement.MW("timeout"));
      } // if

      if (!StringListSplitter.qo(curOpElement.MW("otherheaders"))) {
        auth.t = curOpElement.MW("otherheaders");
      } // if

      if (!StringListSplitter.qo(curOpElement.MW("user"))) {
        auth.E = curOpElement.MW("user");
      }

      if (!StringListSplitter.qo(curOpElement.MW("password"))) {
        auth.U = curOpElement.MW("password");
      }

      if (!StringListSplitter.qo(curOpElement.MW("authtoken"))) {
        auth.F = curOpElement.MW("authtoken");
      }

      batch.U(auth);

      // The firewall branch runs when firewalltype is present and is not none in any casing. If
      // any of proxypassword, proxyport, proxyserver, proxyssltype or proxyuser is present, it
      // throws.
      if (!(StringListSplitter.qo(curOpElement.MW("firewalltype")) || curOpElement.MW("firewalltype").ToLower().Equals("none"))) {
        if (!(StringListSplitter.qo(proxySetting) && StringListSplitter.qo(curOpElement.MW("proxypassword")) && StringListSplitter.qo(curOpElement.MW("proxyport")) 
              && StringListSplitter.qo(curOpElement.MW("proxyserver")) && StringListSplitter.qo(curOpElement.MW("proxyssltype")) && StringListSplitter.qo(curOpElement.MW("proxyuser")))) 
                  throw new FeedException("GetFeed", 
              "Values found for proxy settings although firewall type is set.  Setting both firewall and proxy is not currently supported.");
        // The type is always copied, while server, user, password and port are copied only when
        // present.
        batch.K.b = curOpElement.MW("firewalltype");
        if (!StringListSplitter.qo(curOpElement.MW("firewallserver"))) {
          batch.K.bes = curOpElement.MW("firewallserver");
        } // if
        if (!StringListSplitter.qo(curOpElement.MW("firewalluser"))) {
          batch.K.n = curOpElement.MW("firewalluser");
        } // if
        if (!StringListSplitter.qo(curOpElement.MW("firewallpassword"))) {
          batch.K.D = curOpElement.MW("firewallpassword");
        }  // if
        if (!StringListSplitter.qo(curOpElement.MW("firewallport"))) {
          batch.K.bet = curOpElement.MW("firewallport");
        }
      } else {
        // This branch also runs when firewalltype is none. It throws when any firewall server,
        // user, password or port value is present.
        if (!(StringListSplitter.qo(curOpElement.MW("firewallpassword")) && StringListSplitter.qo(curOpElement.MW("firewalluser")) 
            && StringListSplitter.qo(curOpElement.MW("firewallserver")) && StringListSplitter.qo(curOpElement.MW("firewallport")))) {
          throw new FeedException("GetFeed", 
            "Values found for firewall found. Setting both firewall and proxy is not currently supported.");
        }
        // K.b starts as http. The firewalltype check further down can only replace it with a none
        // value, since any other value takes the branch above.
        batch.K.b = "http";
        if (!StringListSplitter.qo(curOpElement.MW("proxyserver"))) {
          batch.K.bes = curOpElement.MW("proxyserver");
        }
        if (!StringListSplitter.qo(curOpElement.MW("proxyuser"))) {
          batch.K.n = curOpElement.MW("proxyuser");
        }
        if (!StringListSplitter.qo(curOpElement.MW("proxypassword"))) {
          batch.K.D = curOpElement.MW("proxypassword");
        }
        if (!StringListSplitter.qo(curOpElement.MW("proxyport"))) {
          batch.K.bet = curOpElement.MW("proxyport");
        }
        if (!StringListSplitter.qo(curOpElement.MW("firewalltype"))) {
          batch.K.b = curOpElement.MW("firewalltype");
        }
        if (!StringListSplitter.qo(curOpElement.MW("proxyautodetect"))) {
          batch.K.t = curOpElement.MW("proxyautodetect");
        }
        if (!StringListSplitter.qo(curOpElement.MW("proxyauthscheme"))) {
          batch.K.f = curOpElement.MW("proxyauthscheme");
        }
        if (!StringListSplitter.qo(curOpElement.MW("proxyssltype"))) {
          batch.K.x = curOpElement.MW("proxyssltype");
        }
      } // if

      context = node;
      ((IFeedHost) node).I(curOpElement.MW("url"), node.hz(), this);
    } // Execute

    /* invoked for each item in the channel */
    public void ProcessRecord(FeedItem x) {
      // itemCount starts at 0 and is never reset, so the channel check runs once per instance.
      if (itemCount == 0) {
        FeedItem channel = context.lb();

        // When the channel has two or more rss:title values, the second one is passed to ob.
        if (channel.Mc("rss:title") > 1) {
          channel.ob("rss:title", channel.@or("rss:title", 1));
        }
      } // if

      context.lX();
      itemCount++;
    } // ProcessRecord
  } // GetFeedOperation
} // ns
