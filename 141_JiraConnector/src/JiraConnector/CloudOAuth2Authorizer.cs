/*
 * Adds Atlassian cloud handling to the OAuth2 authorization flow. ApplyCloudParameters must run
 * first, because it records in a field whether the connection is a cloud instance and, for cloud,
 * adds the audience and prompt parameters. FinalizeAuthorization then reads that flag to resolve
 * and store the cloud id before the base step runs. ResolveCloudId tries the id held in state or
 * settings first. Otherwise it queries the accessible-resources endpoint with the bearer token and
 * takes the Id of the first resource whose Url matches the site url under tQ.
 */
namespace JiraConnector {
    internal class CloudOAuth2Authorizer : AuthorizationBase {//OAuth2
        public override void ApplyCloudParameters(OperationRequest a, IAssertionSettings b) {
            // Kept in a field because FinalizeAuthorization reads it later; if finalize runs
            // without apply, the flag stays false and no cloud id is set.
            isCloud = ConnectionStringParser.tn(a.NT("IsCloudInstance"), false);

            if (isCloud) {
                var parameters = b.KI();
                parameters.t("audience", "api.atlassian.com");
                parameters.t("prompt", "consent");
            }
        }

        public override void FinalizeAuthorization(OperationRequest a, IAssertionSettings b) {
            if (isCloud)
                a.IO("cloudId", ResolveCloudId(a, a.Tj(), b.U()));

            base.FinalizeAuthorization(a, b);
        }

        public static string ResolveCloudId(OperationRequest a, ResultRow b, string d) {
            var cached = (string)StateHelper.Pm(StateHelper.BN(a), "cloudId");
            string cloudId = ConnectionStringParser.tE(cached, b.gk("cloudId"));
            if (ConnectionStringParser.Kp(cloudId)) {
                // A BatchException from the lookup is swallowed, so the 401 error below is thrown
                // in its place when no id was found.
                try {
                    HttpRequest request = new HttpRequest(b, StateHelper.BF(a));
                    request.pe("https://api.atlassian.com/oauth/token/accessible-resources");
                    request.jW("Bearer " + d);
                    var message = new HttpRequestMessage(request);
                    var executor = new HttpExecutor();
                    var response = executor.Y(message);
                    var reader = new JsonPathReader(a);
                    reader.t(null, "/json", true);
                    reader.W(response);
                    var resources = reader.J();

                    var url = b.gk("url");
                    foreach (var resource in resources)
                    {
                        if (ConnectionStringParser.tQ(url, resource.gk("Url")))
                        {
                            cloudId = resource.gk("Id");
                            break;
                        }
                    }
                }
                catch (BatchException)
                {
                }

                if (ConnectionStringParser.Kp(cloudId))
                    throw CloudIdErrors.CreateCloudIdError("401", "Could not find the Cloud Id for the {0} Atlassian site.", b.gk("url"));
                StateHelper.DD(StateHelper.BN(a), "cloudId", cloudId);
            }

            return cloudId;
        }

        private bool isCloud;
    }
}
