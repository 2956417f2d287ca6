/*
 * Revokes the application's connection to one tenant. After a check on the authentication type, it
 * finds the connection id for RevokeTenantId by running SSc over reqParams, which carries
 * ResolveConnectionIds set to "true". It then sends a DELETE to that connection's URL and marks
 * the input row with success.
 */
using System;
using evdefen.sqlserver.client;
using evdefen.sqlserver.api;
using System.Web;

namespace dxo200P {
    internal class SSI : SSO, DD {
        public String vH() {
            String result = "";
            return result;
        }

        public void vM(RGR input) {
            this.DN(input);

            // The gate accepts XeroAppAuthentication values "OAUTH2" or "PKCE" as compared by
            // Fe.hW; any other value stops the call before a request is built.
            if (!(Fe.hW(input.wU("XeroAppAuthentication"), "OAUTH2") ||
                Fe.hW(input.wU("XeroAppAuthentication"), "PKCE"))) {
                throw new vx("RevokeTenant", "Only OAUTH2 applications can revoke tenants");
            }

            var connIdUrl = "https://api.xero.com/connections";

            String revokeTenantId = input.wU("RevokeTenantId");
            if (Fe.Dq(revokeTenantId)) {
                throw new vx("RevokeTenant", "Must provide a TenantId to revoke a connection to a tenant");
            }

            Rcx req = input.DF();
            req.lx(input.DS());

            Rcx reqParams = input.DF();
            reqParams.lx(req);
            reqParams.xI("ResolveConnectionIds", "true");
            Rcx[] columnSet = input.FZ(new SSc(), reqParams);

            String connId = null;
            // Only the first row whose tenantid matches supplies connId; if no row matches, connId
            // stays null and the next check raises the "Could not find" error.
            foreach (Rcx editionDetail in columnSet) {
                if (Fe.hW(editionDetail.lS("tenantid"), revokeTenantId)) {
                    connId = (editionDetail.lS("connectionid"));
                    break;
                }
            }
            if (Fe.Dq(connId)) {
                throw new vx("RevokeTenant", "Could not find an active connection to tenant [" + revokeTenantId + "]");
            }

            this.De(req);
            var deleteRequest = new RT(req);
            deleteRequest.wo(("https://api.xero.com/connections/" + connId));
            // h is given the base connections URL, while wo receives the URL with connId appended.
            deleteRequest.g(this.h(connIdUrl, "DELETE"));
            deleteRequest.m("application/json");
            var client = new RG(deleteRequest);
            RN responseBuffer = new RN();
            client.X(responseBuffer);
            try {
                try {
                    client.N();
                } catch (vx ex) {
                    b = true;
                    this.Y(input, ex, responseBuffer.h(), client.b());
                }
            } finally {
                client.e();
            }
            // This line is also reached after a vx from N has gone to Y, because the catch neither
            // rethrows nor returns.
            input.Fb("success", "true");
            input.Dx();
        }
    }
}
