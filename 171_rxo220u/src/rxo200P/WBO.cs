/*
 * Shapes Dropbox HTTP requests. OD sets the impersonation, content-type and path-root headers from
 * the context. OR chooses how the reply is parsed. Nz turns certain error messages into specific
 * exceptions and otherwise falls back to the base handling.
 */
namespace rxo200P {
internal class WBO : WVF {
    public WBO() {
    }
    public WBO(iVj context) : base(context) {
    }
    public override void OD() {
        // Impersonation applies unless canImpersonate is set to false. The mode admin or user
        // picks which select header carries ImpersonateUserId, and any other mode adds no header.
        if (LF.Cf(((WyZ)this).g.Lu("canImpersonate"), true)) {
            if (LF.CY(((WyZ)this).g.Ky().bP("ImpersonateUserMode"), "admin")) {
                R.l("Dropbox-API-Select-Admin", ((WyZ)this).g.Ky().bP("ImpersonateUserId"));
            } else if (LF.CY(((WyZ)this).g.Ky().bP("ImpersonateUserMode"), "user")) {
                R.l("Dropbox-API-Select-User", ((WyZ)this).g.Ky().bP("ImpersonateUserId"));
            }
        }
        // Team namespace calls send an empty content type, and all other calls send JSON.
        if (LF.Cf(((WyZ)this).g.Lu("isTeamNamespaceCall"), false)) {
            R.ld("");
        } else {
            R.ld("application/json");
        }
        // The path-root header is added only when teams are supported, team resources are
        // requested and a namespace ID is set.
        bool usesTeamRoot = LF.Cf(((WyZ)this).g.Lu("supportsTeams"), false) && LF.Cf(((WyZ)this).g.Lu("IncludeTeamResources"), false) && !LF.Sk(((WyZ)this).g.Lu("TeamNamespaceID"));
        if (usesTeamRoot) {
            R.l("Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + ((WyZ)this).g.Lu("TeamNamespaceID") + "\"}");
        }
    }
    public override Wyd OR() {
        string operation = ((WyZ)this).g.Lu("operationname");
        // downloadfile and deletepermanently get a raw response handler unless the call is a team
        // namespace call. Everything else is parsed as JSON, with cursor and has_more mapped to
        // paging columns.
        bool rawResponse = !LF.Sk(operation) && !LF.Cf(((WyZ)this).g.Lu("isTeamNamespaceCall"), false) && (LF.CY(operation, "downloadfile") || LF.CY(operation, "deletepermanently"));
        if (rawResponse) {
            return new WVT(((WyZ)this).g);
        }
        WVL parser = new WVL(((WyZ)this).g, false);
        parser.l.t("/json/cursor", "rows@next");
        parser.l.t("/json/has_more", "hasMore");
        parser.w.A("application/json");
        parser.OH();
        return parser;
    }
    public override void Nz(System.Exception error) {
        if (error != null) {
            string message = Y();
            // The checks run in order, so a message containing not_found is reported as a missing
            // resource even if it also matches a later pattern.
            if (message.Contains("not_found") || message.Contains("invalid_file")) {
                throw new de("The resource you tried to " + ((WyZ)this).g.Lu("callingoperation") + " was not found");
            }
            if (message.Contains("did not match pattern")) {
                throw new de(message);
            }
            if (message.Contains("Dropbox Business")) {
                throw WBe.n(string.Concat(h.A()), message, new object[0]);
            }
        }
        base.Nz(error);
    }
}
}
