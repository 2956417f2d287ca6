/*
 * Uploads files and form fields to the url as one multipart request and publishes the response as
 * outputs. Unlike the GET and POST operations, Exec does the whole request itself, without VNP.Q
 * or w. It gathers the file:* and form:* inputs plus an optional data pair into a Ju, optionally
 * adds an OAuth Authorization value, sends through JZ with "upload", and writes status, SSL,
 * cookie, header and content outputs.
 */
using System;
using MelmeTro;
using dwo240f;
	
namespace dwo240f
{

    class VNf : VB, RSBOperation
    {
        public String Info()
        {
            String sTmp = "<rsb:info desc='Execute an HTTP post with multipart form data to upload files to Web servers compliant with RFC1867 (INPUT TYPE=FILE).'>" + VNP.E + VNP.l + VNP.K +
                       "<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
                       "<input name=header:value#           desc='The value for each custom header to pass with the request.' />" +
                       "<input name=url                 desc='The destination URL for the post. It is required' />" +
                       "<input name=data                desc='' />" +
                       "<input name=file:*              desc='Path to a file to be uploaded. It&apos;s required' />" +
                       "<input name=form:*              desc='Form input variable data to include in the post' />" +
                       "<input name=name:*              desc='If set, the post will use this as name of form or file field' />" +
                       "</rsb:info>";

            return sTmp;
        }

        public void Exec(RSBContext rsbContext)
        {
            if (LA.R())
            {
                LA.TL(rsbContext, null);
            }

            aeb = rsbContext;
            // The key lists come from the original input item, while the connection is built from
            // the separate request copy made next.
            String[] file_keys = rsbContext.GetInputItem().ListAttrs("file:*");
            String[] form_keys = rsbContext.GetInputItem().ListAttrs("form:*");
            RSBItem request = VNP.y(rsbContext);
            Boolean r = VNP.a(request);
            VJ connection = VNP.H(rsbContext, request);
            
            Ju upload = new Ju(connection);
            for (int i = 0; i < file_keys.Length; i++)
            {
                string key = file_keys[i];
                // 5 is the length of both "file:" and "form:". The resulting text is used to look
                // up a matching name:* input.
                string name = JqD.H(key, 5);
                // Files are added before the form fields, and the optional data pair is added
                // after both.
                upload.U(LA.LU(rsbContext.GetInput("name:" + name), name), rsbContext.GetInput(key));
            }

            for (int i = 0; i < form_keys.Length; i++)
            {
                string key = form_keys[i];
                string name = JqD.H(key, 5);
                upload.c(LA.LU(rsbContext.GetInput("name:" + name), name), rsbContext.GetInput(key));
            }

            if (!LA.Gh(rsbContext.GetInput("data")))
            {
                // Anything other than exactly two tokens from LA.Nr throws EM before the request
                // is sent.
                string[] tokens = LA.Nr(rsbContext.GetInput("data"), '=');
                if (tokens.Length != 2)
                {
                    throw new EM("Data input must be in the form 'name=value'.");
                }


                upload.c(tokens[0], tokens[1]);
            }


            String version = rsbContext.GetInput("version");
            // As in VNT, this holds only when LA.Gh(version) is false and version is exactly "1.0"
            // or "2.0". The OAuth value is always computed for "POST".
            if (!(LA.Gh(version) || !version.Equals("1.0") && !(version.Equals("2.0"))))
            {
                JfC oAuthConfiguration = JfC.bM(rsbContext);

                connection.G("Authorization", JfB.K(oAuthConfiguration, "POST", connection.QH()));

            }

            String str = @"";
            try
            {
                str = new JZ().o(upload, "upload");
            }
            catch (RSBException)
            {
                // A swallowed exception leaves str as "", and the outputs below still read the
                // connection.
                bool isRedirect = r && VNP.S(upload);
                if (!isRedirect)
                {
                    throw;
                }
            }
            finally
            {
                upload.v();
            }

            rsbContext.SetOutput("statuscode", upload.BM());
            rsbContext.SetOutput("rss:guid", VNP.R(str));

            if (!(upload.H().Equals(@"") || upload.F().Equals(@"")))
            {
                rsbContext.SetOutput("ssl:issuer", upload.H());
                rsbContext.SetOutput("ssl:subject", upload.F());
            }

            // The fields are overwritten on every Exec, so they keep only the last response's
            // collections.
            this.cookies_out = upload.t();
            this.pcookies_out = upload.x();
            VNP.j(rsbContext, this.cookies_out);
            VNP.n(rsbContext, this.pcookies_out);
            rsbContext.SetOutput("content", str);
            rsbContext.PushItem("Upload to " + rsbContext.GetInput("url"), str);

        }

        private JAC cookies_out = new JAC();
        private JAC pcookies_out = new JAC();



    }

    
}
