/*
 * Requests temporary credentials from Lake Formation's AssumeDecoratedRoleWithSAML for the
 * configured role, principal and SAML assertion. PrepareRequest sets JSON content types, a query
 * parameter set, the x-amz-date header and the common headers. It then builds the JSON body and
 * posts it, through PostAndRead, to the Lake Formation endpoint for the region GetRegion returns.
 */
using System;

namespace Archiving
{
    internal class LakeFormationSamlCredentials : StsCredentialsRequest
    {
        public override void PrepareRequest(EvdeFenConnection oConnection, IConfigSource m_oProperties)
        {
            String samlAssertion = m_oProperties.pi("SamlAssertion");
            String roleArn = m_oProperties.pi("RoleARN");
            String principalArn = m_oProperties.pi("PrincipalARN");
            
            IConfigSource queryParams = ConnectionFactory2.CreateConnection();
            StringUtil.WB(queryParams, RequestHeaders.k);

            ResponseSettings oCredsReq = new ResponseSettings(m_oProperties, oConnection.GetTracer());
            oCredsReq.V("application/json");
            oCredsReq.Pj("application/json");
            oCredsReq.PN(queryParams);
            oCredsReq.r("x-amz-date", DateTimeValue.j().Rk(""));
            ApplyCommonHeaders(oCredsReq);
            XPathJsonBuilder ofw = new XPathJsonBuilder();
            ofw.SetPrettyPrint(true);
            ofw.AddXPath("/json/RoleArn", roleArn, JsonValueTypes<JsonValueType>.ami);
            ofw.AddXPath("/json/PrincipalArn", principalArn, JsonValueTypes<JsonValueType>.ami);
            ofw.AddXPath("/json/SAMLAssertion", samlAssertion, JsonValueTypes<JsonValueType>.ami);

            string endpointUrl = "https://lakeformation." + SigV4Signer.GetDnsSuffix(GetRegion(m_oProperties)) + "/AssumeDecoratedRoleWithSAML";
            oCredsReq.aY(endpointUrl);
            PostAndRead(oCredsReq, "POST", ofw.ToString(), null, true);
            // Expects expiration to hold numeric text once PostAndRead returns. The number is
            // truncated to a whole long (12.7 becomes 12), and the DateTimeValue result's text
            // replaces it.
            expiration = DateTimeValue.c((long)double.Parse(expiration), true).ToString();
        }
    }
}
