/*
 * Runs the Dropbox sharing and space-usage calls and adjusts the OAuth settings for Dropbox
 * sign-in. She posts a JSON body through ShI and reads the returned tag and job id in sL. For
 * asynchronous replies it polls the job-status endpoint until the job reports complete, then
 * writes the final Status to the output row. Shu and Shk build their bodies by hand and pass them
 * to She.G, and ShO reads the space usage. ShR, Shf and ShG add token_access_type=offline or a
 * request parameter object to the OAuth settings.
 */
using System.IO;
using evdefen.core;

namespace rxo220u
{
    class She : Sn
    {
        internal void G(cef connectionContext, string url, ckS jsonData)
        {
            ShI sf = new ShI(connectionContext);

            // The same request object is reused for polling with only the body and URL swapped, so
            // the headers set by ShI carry over.
            sf.K(jsonData.ToString(), url);
            sf.N.JX(this);
            string jsonResp = sf.n("post");

            SO jsonParser = new SO(connectionContext);
            jsonParser.sM(this);
            jsonParser.K(jsonResp, "/json");

            // An asynchronous reply has the status async_job_id. The id from the first reply is
            // kept, because sL sets sJobId only while it is empty.
            if (pO.QN(sStatus, "async_job_id") && !pO.YF(sJobId))
            {
                // Polls at most 20 times, a second apart. If the job is not yet
                // "complete", the last status seen is still reported.
                for (int attempt = 0; attempt < 20; attempt++)
                {
                    System.Threading.Thread.Sleep(1000);
                    var body = new ckS();
                    body.Mg("{\"async_job_id\":\"").Mg(sJobId).Mg("\"}");
                    sf.dfl.f(body.ToString());
                    sf.X.lx("https://api.dropboxapi.com/2/sharing/check_job_status");
                    jsonResp = sf.n("post");
                    jsonParser = new SO(connectionContext);
                    jsonParser.sM(this);
                    jsonParser.K(jsonResp, "/json");

                    // Any other status, such as in_progress, keeps the polling going until the 20
                    // attempts are used up.
                    if (pO.QN(sStatus, "complete"))
                    {
                        break;
                    }
                }
            }

            // Status is set on the current row before it is written, and an empty status is still
            // written.
            if (sStatus != null)
            {
                connectionContext.Jg().NI("Status", sStatus);
            }
            connectionContext.FL();
        }

        public void sL(cef a)
        {
            // Each parsed row overwrites sStatus, so the tag of the last row decides the outcome.
            sStatus = a.Jg().MH("_tag");
            if(pO.YF(sJobId))
            {
                sJobId = a.Jg().MH("async_job_id");
            }
        }

        public void ss(JQl<cOA> schema)
        {
            
        }

        /// <summary>
        /// Both start empty. sJobId is set once, from the first reply that carries a job id.
        /// </summary>
        string sStatus = "";
        string sJobId = "";
    }

    class ShR : SVl
    {
        public override void NF(cef connectionContext, SlV csOauthSettings)
        {
            // APP sign-in asks Dropbox for an offline token so that a refresh token is issued. In
            // every mode, the settings then get a request parameter object built from the inputs.
            string authMode = connectionContext.kc("AuthMode");
            if (pO.QN(authMode, "APP"))
            {
                csOauthSettings.ii().E("token_access_type", "offline");
            }

            SB relOpParam = new SB(connectionContext.JQ());
            relOpParam.x("application/json");
            csOauthSettings.Ug(relOpParam);
        }
    }

    class Shf : SVQ
    {
        public override void Nc(cef connectionContext, SlV csOauthSettings)
        {
            // Always requests offline access, whatever AuthMode is.
            csOauthSettings.ii().E("token_access_type", "offline");
        }
    }

    #region Space Usage
    class ShO : fV, Sn
    {
        #region fV Interface

        public void HQ(cef connectionContext)
        {
            ShI sf = new ShI(connectionContext);
            // The endpoint takes no arguments, so the body is the JSON literal null.
            sf.K("null", "https://api.dropboxapi.com/2/users/get_space_usage");
            sf.N.JX(this);
            sf.i("post");
        }

        public string yg()
        {
            return null;
        }

        public void sL(cef connectionContext)
        {
            string used = connectionContext.Jg().MH("used");
            connectionContext.aa("Used", used);
            string allocationTag = connectionContext.Jg().MH("allocation_.tag");
            // Allocated is written only for individual accounts; a team allocation leaves it
            // unset.
            if (cuZ.U(allocationTag, "individual"))
            {
                string allocated = connectionContext.Jg().MH("allocation_allocated");
                connectionContext.aa("Allocated", allocated);
            }
            connectionContext.FL();
        }

        public void ss(JQl<cOA> schema)
        {
        }

        #endregion  fV interface
    }
    #endregion Space Usage

    class ShG : SVf
    {
        public override void NB(cef connectionContext, SlV csOauthSettings)
        {
            SB relOpParam = new SB(connectionContext.JQ());
            relOpParam.x("application/json");
            csOauthSettings.Ug(relOpParam);
        }
    }

    #region Share Folder
    class Shu : She, fV
    {
        #region fV Interface

        public void HQ(cef connectionContext)
        {
            string folderId = connectionContext.kc("Path");
            string aclUpdatePolicy = connectionContext.kc("AclUpdatePolicy");
            string memberPolicy = connectionContext.kc("MemberPolicy");
            string sharedLinkPolicy = connectionContext.kc("SharedLinkPolicy");
            string viewerInfoPolicy = connectionContext.kc("ViewerInfoPolicy");
            bool forceAsync = pO.QH(connectionContext.kc("ForceAsync"), false);

            var body = new ckS();

            if (folderId != null)
            {
                // Builds the JSON by hand. Path has its quotes and backslashes escaped.
                body.Mg("{\"path\":\"").Mg(folderId.Replace("\\", "\\\\").Replace("\"", "\\\"")).Mg("\",");
                // Each optional policy ends with a comma and force_async always closes the object,
                // so the JSON stays well formed whichever policies are given.
                if (aclUpdatePolicy != null)
                {
                    body.Mg("\"acl_update_policy\":\"").Mg(pO.YY(aclUpdatePolicy).ToLower()).Mg("\",");
                }
                if (memberPolicy != null)
                {
                    body.Mg("\"member_policy\":\"").Mg(pO.YY(memberPolicy).ToLower()).Mg("\",");
                }
                if (sharedLinkPolicy != null)
                {
                    body.Mg("\"shared_link_policy\":\"").Mg(pO.YY(sharedLinkPolicy).ToLower()).Mg("\",");
                }
                if (viewerInfoPolicy != null)
                {
                    body.Mg("\"viewer_info_policy\":\"").Mg(pO.YY(viewerInfoPolicy).ToLower()).Mg("\",");
                }
                body.Mg("\"force_async\":").Mg(pO.Wk(forceAsync).ToLower()).Mg("}");
            }
            else
            {
                throw new Af("Execute Request", "To query this table you must specify a file Id.");
            }

            G(connectionContext, "https://api.dropboxapi.com/2/sharing/share_folder", body);
        }

        public string yg()
        {
            return null;
        }

        #endregion  fV interface
    }
    #endregion Share Folder
    #region Unshare Folder
    class Shk : She, fV
    {
        #region fV Interface

        public void HQ(cef connectionContext)
        {
            string folderId = connectionContext.kc("FolderId");
            bool leaveCopy = pO.QH(connectionContext.kc("LeaveCopy"), false);

            var body = new ckS();

            if (folderId != null)
            {
                // shared_folder_id comes from FolderId. leave_a_copy is always written, with false
                // as the fallback when LeaveCopy is unset.
                body.Mg("{\"shared_folder_id\":\"").Mg(folderId).Mg("\",");
                body.Mg("\"leave_a_copy\":").Mg(pO.Wk(leaveCopy).ToLower()).Mg("}");
            }
            else
            {
                throw new Af("Execute Request", "To query this table you must specify a file Id.");
            }

            G(connectionContext, "https://api.dropboxapi.com/2/sharing/unshare_folder", body);
        }

        public string yg()
        {
            return null;
        }

        #endregion  fV interface
    }
    #endregion Unshare Folder
}
