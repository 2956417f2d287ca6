/*
 * Sends owner updates through a ClientConnection, looping over indexes of the name parameter. For
 * each index Accept calls client.r and passes that index's name, description, ownerlogin,
 * defaultlogin and ownertype values. client.x runs once after the loop, and @affectedrows is
 * reported as 1, or as 0 after a coded failure.
 */
using System;

namespace DataProvider {

  internal class UpdateOwnerCommand : IIdentified {
    private ClientConnection client;

    public void Accept(RequestContext context) {
      // create the soap connection
      client = new ClientConnection();
      RequestDispatcher.B(context, client);
      if (StringUtil.g()) {
        StringUtil.rA(context, null);
        client.HandleRequest("UsePlatformHTTPClient=true");
      }
      RequestDispatcher.s("name", context);
      try {
        int index = 0;
        // The loop runs while index is below context.LX("name"), and each other parameter is
        // passed only when its own LX value exceeds index.
        while (index < context.LX("name")) {
          client.r();
          // add the param values
          if (context.LX("name") > index)
            client.ya(index, context.hf("name", index));
          if (context.LX("description") > index)
            client.yG(index, context.hf("description", index));
          if (context.LX("ownerlogin") > index)
            client.yt(index, context.hf("ownerlogin", index));
          if (context.LX("defaultlogin") > index)
            client.yJ(index, context.hf("defaultlogin", index));
          if (context.LX("ownertype") > index) {
            // An ownertype of user in any letter case maps to 0 and every other value to 1, so
            // User gives 0 and group gives 1.
            if (context.hf("ownertype", index).ToLower().Equals("user")) {
              client.yM(index, 0);
            } else {
              client.yM(index, 1);
            }
          }
          index++;
        }
        client.x();

        context.hS("@affectedrows", "1");
      } catch (CodedException ex) {
        RequestDispatcher.F(context, (SharePointClient)client, ex);
        if (StringUtil.tC(ex.GetMessageText(), "", true)) {
          throw new DetailedException("SharePointException", StringUtil.xB(ex) + "Owner related inputs are not valid.");
        }
        RequestDispatcher.F(context, ex);
        context.hS("@affectedrows", "0");
      } catch (DetailedException ex) {
        RequestDispatcher.F(context, (SharePointClient)client, ex);
        throw;
      }
      RequestDispatcher.r(context, client);
      context.Oh();
    }

    public string GetIdentifier() {
      String identifier = "";
      return identifier;
    }
  }
}
