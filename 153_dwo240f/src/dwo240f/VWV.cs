/*
 * Runs one call sequence on a VJZ client: the library input goes to BR, then np(true), then the
 * name input goes to BU, and a single row is pushed whose Success output tells whether any of
 * those calls threw.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class VWV : RSBOperation {
        public void Exec(RSBContext context) {
            VJZ client = new VJZ((object)this);
            VqM.y(context, client);

            string name;

            if (LA.R()) {
                LA.TL(context, null);
                client.ji("UsePlatformHTTPClient=true");
            }

            try {
                client.BR(context.GetInput("library"));
                name = context.GetInput("name");
                client.np(true);
                client.BU(name);
                this.PushResult(context, true);

            } catch (Exception ex) {
                // Exceptions are reported through VqM and become a Success=false row instead of
                // being rethrown.
                VqM.y(context, client, ex);
                VqM.m(context, ex);
                this.PushResult(context, false);
            }
        }

        private void PushResult(RSBContext context, bool success) {
            context.SetOutput("Success", success ? "true" : "false");
            context.PushItem();
        }


        public string Info() {
            string info = "";
            return info;
        }

    }
}
