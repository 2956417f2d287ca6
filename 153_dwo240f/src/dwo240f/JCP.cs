/*
 * Requests temporary credentials by POSTing the item's RoleARN, PrincipalARN and SamlAssertion as
 * JSON to AssumeDecoratedRoleWithSAML on a lakeformation host built from JCu.c of JCB.G(item). It
 * then rewrites the B value left behind by the call.
 */
using MelmeTro;

namespace dwo240f
{
    class JCP : JCB
    {
        public override void EC(fk conn, RSBItem item)
        {
            string samlAssertion = item.GetAttr("SamlAssertion");
            string roleARN = item.GetAttr("RoleARN");
            string principalARN = item.GetAttr("PrincipalARN");
            RSBItem request = gqf.Q();
            LA.oa(request, JCA.i, new string[] { });
            VJ context = new VJ(item, conn.WO());
            context.H("application/json"); //content-type
            context.Wv("application/json"); //accept
            context.WF(request);
            context.G("x-amz-date", Af.gI().DI(""));

            i(context);
            OD json = new OD();
            json.n(true);
            json.v("/json/RoleArn", roleARN, Wr<WP>.c);
            json.v("/json/PrincipalArn", principalARN, Wr<WP>.c);
            json.v("/json/SAMLAssertion", samlAssertion, Wr<WP>.c);
            string baseUrl = "https://" + "lakeformation" + "." + JCu.c(JCB.G(item)) + "/AssumeDecoratedRoleWithSAML";
            context.jQ(baseUrl);
            U(context, "POST", json.ToString(), default(gEA<string>), true);
            // B must hold a number once U returns. It is parsed as a double, truncated to long,
            // passed to Af.Q with true and stored back as a string; a non-numeric value makes
            // double.Parse throw FormatException.
            B = Af.Q((long)(double.Parse(B)), true).ToString();
        }

        public JCP() { }

    }
}
