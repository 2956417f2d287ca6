/*
 * Writes metadata template values to a file through the Box API. Exec loads the "Files" schema
 * with custom fields switched on, then builds a JSON body from the Templatevalues input. It sends
 * that body to the file's metadata URL for the given scope and template key, and pushes one item
 * with Success set to True once the request returns.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JXI : MelmeTro.RSBOperation
    {
        public void Exec(MelmeTro.RSBContext context)
        {
            MelmeTro.RSBItem inItem = context.GetInputItem();
            fk conn = (fk)context.GetObject("connection");
            XM schema;
            // The flag is cleared in finally, so the connection stops including custom fields
            // after the schema load even if the load throws.
            try
            {
                conn.Js("__IncludeCustomFields", "True");
                schema = IO.i((kE)conn, "Files");
            }
            finally
            {
                conn.Js("__IncludeCustomFields", "");
            }

            string scope = inItem.GetAttr("Scope");
            string templateKey = inItem.GetAttr("TemplateKey");

            string url = "https://api.box.com/2.0/files/" + inItem.GetAttr("FileId") + "/metadata/" + scope + "/" + templateKey;
            OD node = new OD();
            if(!LA.Gh(inItem.GetAttr("Templatevalues")))
            {
                // Templatevalues is a semicolon-separated list of name=value pairs; for example
                // "Amount=10;Owner=x" gives two body fields.
                string[] assigns = LA.NS(inItem.GetAttr("Templatevalues"), ";");
                foreach(string assign in assigns)
                {
                    string[] kv = LA.NS(assign, "=");
                    string k = kv[0];
                    string v = kv[1];
                    // The schema column name joins scope, template key and field name in lower
                    // case. Scope "enterprise", key "Contract" and field "Amount" look up
                    // "enterprise_contract_amount", whose type code decides how the value is
                    // written.
                    string cName = (scope + "_" + templateKey + "_" + k).ToLower();
                    int cTp = schema.K(cName);
                    if(cTp == 5)
                    {
                        v = Af.gO(v, false, true).ToString();
                    }
                    node.v("/json/" + k, v, (cTp == -99)?Wr<WP>.S:IO.am(cTp, Wr<WP>.c));
                }
            }

            VJ qh = new VJ(inItem, IO.cQ(context));
            qh.Q("Bearer " + inItem.GetAttr("accesstoken"));
            qh.Wv("application/json");
            qh.H("*/*");
            qh.G("Expect", "100-Continue");
            qh.G("Proxy-Connection", "Keep-Alive");

            String asUserInput = context.GetInput("AsUserId");
            if(!LA.Gh(asUserInput)) {
                qh.G("As-User", asUserInput);
            }

            qh.jQ(url);

            JZ resWriter = new JZ();
            Ju resp = new Ju(qh);
            resp.S((Jg)resWriter);
            // An empty body is sent as "{}".
            resp.c(LA.Gh(node.ToString())?"{}":node.ToString());
            try
            {
                resp.Q();
            } finally
            {
                resp.v();
            }
            context.SetOutput("Success", "True");
            context.PushItem();
            return;
        }
        public string Info()
        {
            return "";
        }
    }
}
