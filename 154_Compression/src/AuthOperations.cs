/*
 * Three request parts each start an authentication step by passing the request context and a new
 * AzureAdConnection, built from a mode name, to their base class's Authenticate method.
 */
namespace Compression {
    internal class AdminAuthUrlOperation : AdminAuthUrlBase, IRequestPart {
        public override void Execute(IRequestContext a) {
            Authenticate(a, new AzureAdConnection("AdminAuthURL"));
        }
    }

    internal class AccessTokenOperation : AuthFlowBase, IRequestPart {
        public override void Run(IRequestContext a) {
            Authenticate(a, new AzureAdConnection("AccessToken"));
        }
    }

    internal class AuthUrlOperation : AuthUrlBase, IRequestPart {
        public void Run(IRequestContext a) {
            Authenticate(a, new AzureAdConnection("AuthURL"));
        }
    }
}
