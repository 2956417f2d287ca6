/*
 * Builds a batch on a VqN client from the multi-valued inputs name, description, ownerlogin,
 * defaultlogin and ownertype, then submits it with j(). The loop runs once per name value, and row
 * i takes the i-th value of every other input that has at least i+1 values, so shorter inputs
 * leave later rows unset. A VqD failure is reported and yields @affectedrows 0, unless the LA.ob
 * test on its error passes, in which case an RSBException about the owner inputs is thrown.
 * RSBExceptions are reported and rethrown.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class VWW : RSBOperation {
        private VqN client;

        public void Exec(RSBContext context) {
            client = new VqN();
            VqM.y(context, client);

            if (LA.R()) {
                LA.TL(context, null);
                client.ji("UsePlatformHTTPClient=true");
            }

            VqM.c("name",
                context);

            try {
                for (int i = 0; i < context.GetInputCount("name"); i++) {
                    client.i();

                    if (context.GetInputCount("name") > i) {
                        client.U(i, context.GetInput("name", i));
                    }

                    if (context.GetInputCount("description") > i) {
                        client.v(
                            i, context.GetInput("description", i));
                    }

                    if (context.GetInputCount("ownerlogin") > i) {
                        client.j(
                            i, context.GetInput("ownerlogin", i));
                    }

                    if (context.GetInputCount("defaultlogin") > i) {
                        client.H(i, context.GetInput("defaultlogin", i));
                    }

                    if (context.GetInputCount("ownertype") > i) {
                        // ToLower makes the test case-insensitive: "User" maps to 0, and any other
                        // value, including an empty string, maps to 1.
                        if (context.GetInput("ownertype", i).ToLower().Equals("user")) {
                            client.d(i, 0);
                        } else {
                            client.d(i, 1);
                        }
                    }
                }
                client.j();
                // One affected row is reported for the whole batch, however many names were given.
                context.SetOutput("@affectedrows", "1");

            } catch (VqD ex) {
                VqM.y(context, client, ex);
                if (LA.ob(ex.j(), "", true)) {
                    throw new RSBException("SharePointException", LA.hx(ex) + "Owner related inputs are not valid.");
                }
                VqM.m(context, ex);
                context.SetOutput("@affectedrows", "0");
            } catch (RSBException ex) {
               VqM.y(context, client, ex);
               throw;
            }

            VqM.w(context, client);
            context.PushItem(); 
        }

        public string Info() {
            string info = "";
            return info;
        }

    }
}
