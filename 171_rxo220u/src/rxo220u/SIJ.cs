/*
 * Storage handler for the GDrive kind. Fr and Fv hand off to a fresh SIY, while delete, copy and
 * move send Drive files API requests directly, authorised with "Bearer " plus the value MH returns
 * for "token". Resolve turns a path-only SeS into one carrying an Id, and Parents when asked, by
 * listing its parent folder through SIY; every call that needs an Id resolves first. A folder copy
 * recreates the folder under the destination, copies that level's files in one multipart batch,
 * then recurses into each subfolder. Upload throws pS.
 */
using System;
using System.Text;

namespace rxo220u
{
    internal class SIJ : SMQ, IX
    {
        private readonly Seh context;

        private readonly SeV listener;

        /// <summary>
        /// Fr, Fv and folder copies each replace this client, and Bk and yI act on whichever client
        /// was created last.
        /// </summary>
        private SIY client;

        internal SIJ(Seh context, SeV listener)
        {
            this.context = context;
            this.listener = listener;
        }

        public void Fr(SeS resource)
        {
            this.client = new SIY(this.context);
            this.client.l(this.context.T(), this.listener);
        }

        public void Bk()
        {
            if (this.listener != null)
            {
                this.listener.w();
            }
            if (this.client != null)
            {
                this.client.G();
            }
        }

        public SIl Fv(SeS resource)
        {
            this.client = new SIY(this.context);
            return this.client.h(resource.S());
        }

        public bool Fu(SeS resource)
        {
            try
            {
                // Resolve throws Af when the path is not found. That exception, and any other,
                // goes to Sen.E and becomes a false result. An empty Id returns false without
                // sending a request.
                string fileId = this.Resolve(resource, false).C("Id");
                if (!pO.YF(fileId))
                {
                    SB request = new SB(this.context.j());
                    request.lx(string.Concat("https://www.googleapis.com/drive/v3/files/", fileId, "?supportsAllDrives=true"));
                    request.dI(string.Concat("Bearer ", this.context.j().MH("token")));
                    ct http = new ct(request);
                    http.w();
                    return Sen.j(http.C());
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                Sen.E(this.context.R(), exception);
                return false;
            }
        }

        public void NP(SeS source, SeS destination)
        {
            // source.l() selects the folder branch. A folder can only be copied to a destination
            // for which j() is false; any other destination throws pS.
            if (source.l())
            {
                if (!destination.j())
                {
                    source = this.Resolve(source, false);
                    string parentId = this.Resolve(destination, false).C("Id");
                    // The target folder is created before its contents are copied, so if an Af is
                    // raised during the copy it is removed again through Fu before pS is thrown.
                    SeS folder = this.CreateFolder(source.G(), parentId);
                    try
                    {
                        this.client = new SIY(this.context);
                        JQl<SeS> children = this.client.q(source.S(), 0);
                        JQl<SeS> files = new JQl<SeS>();
                        JQl<SeS> folders = new JQl<SeS>();
                        // Children are split so that all entries of this level for which j() is
                        // true go in one batch request, and every other entry is copied by a
                        // recursive NP call into the new folder.
                        foreach (SeS child in children)
                        {
                            if (child.j())
                            {
                                files.Add(child);
                            }
                            else
                            {
                                folders.Add(child);
                            }
                        }
                        this.CopyFiles(folder, files);
                        foreach (SeS subFolder in folders)
                        {
                            this.NP(subFolder, folder);
                        }
                    }
                    catch (Af exception)
                    {
                        this.Fu(folder);
                        throw new pS(string.Concat(new string[] { "[GDrive Storage][COPY] Failed to copy from \"", source.S(), "\" to \"", destination.S(), "\".\r\n", pO.Fh(exception) }));
                    }
                    return;
                }
                else
                {
                    throw new pS(string.Concat("[GDrive Storage][COPY] The ", destination.S(), " destination path must point to a folder."));
                }
            }
            // A source for which l() is false is copied with a single copy request.
            this.CopyFile(source, destination);
        }

        public void NQ(SeS source, SeS destination)
        {
            if (!destination.j())
            {
                // A move needs the source's Parents, so Resolve is told to require them. The
                // request adds the destination Id as a parent and removes the source's Parents
                // value.
                source = this.Resolve(source, true);
                string parentId = this.Resolve(destination, false).C("Id");
                SB request = new SB(this.context.j());
                string url = string.Concat("https://www.googleapis.com/drive/v3/files/", source.C("Id"));
                JQl<pR> query = new JQl<pR>();
                query.Add(new pR("supportsAllDrives", "true"));
                query.Add(new pR("addParents", parentId));
                query.Add(new pR("removeParents", source.C("Parents")));
                url = string.Concat(url, IV.BB(query));
                request.lx(url);
                request.dI(string.Concat("Bearer ", this.context.j().MH("token")));
                request.dW("application/json");
                ct http = new ct(request);
                http.O();
                return;
            }
            else
            {
                throw new pS(string.Concat("[GDrive Storage][MOVE] The ", destination.S(), " destination path must point to a folder."));
            }
        }

        public void Ng(SeS resource, cIZ content)
        {
            throw new pS("The 'UPLOAD' operation is not supported for this storage.");
        }

        public void yI()
        {
            if (this.listener != null)
            {
                this.listener.O();
            }
            if (this.client != null)
            {
                this.client.i();
            }
        }

        public static Sec[] p()
        {
            return new Sec[] { Sec.GDrive };
        }

        private SeS CreateFolder(string name, string parentId)
        {
            SB request = new SB(this.context.j());
            request.lx("https://www.googleapis.com/drive/v3/files?supportsAllDrives=true");
            request.dI(string.Concat("Bearer ", this.context.j().MH("token")));
            request.dW("application/json");
            ct http = new ct(request);
            Wd json = new Wd();
            json.f<WY>("json/name", name, Sk<WY>.B);
            json.f<WY>("json/mimeType", "application/vnd.google-apps.folder", Sk<WY>.B);
            json.f<WY>("json/parents[0]", parentId, Sk<WY>.B);
            http.f(json.ToString());
            cB parser = new cB();
            parser.b(true);
            parser.A(new SW().X(http));
            parser.V();
            parser.n("/json/id");
            SeS folder = new SeS(Sec.GDrive, null, name, false);
            folder.A("Id", pO.bw(parser.g(), true));
            return folder;
        }

        private SeS Resolve(SeS resource, bool requireParents)
        {
            SeS resolved;
            // No lookup is made when the SeS already has an Id and also has Parents if
            // requireParents is set.
            if (!pO.YF(resource.C("Id")) && (!requireParents || !pO.YF(resource.C("Parents"))))
            {
                return resource;
            }
            SeS match = null;
            // An empty path is answered without a lookup: the Id comes from SIY's K() and Parents
            // is set to empty.
            if (resource.S().Length != 0)
            {
                string parentPath = this.GetParentPath(resource.S());
                JQl<SeS> entries = new SIY(this.context).q(parentPath, 0);
                foreach (SeS entry in entries)
                {
                    // An entry matches when pO.QN holds between its path and the requested path,
                    // either as is or with a slash appended, so a request for "a/b/" can match an
                    // entry listed as "a/b".
                    if (!pO.QN(entry.S(), resource.S()) && !pO.QN(string.Concat(entry.S(), "/"), resource.S()))
                    {
                        continue;
                    }
                    match = entry;
                    break;
                }
                if (match == null)
                {
                    throw new Af("[GDrive Storage]", string.Concat("Unable to find the specified resource:", resource.S()));
                }
                return match;
            }
            else
            {
                resolved = new SeS(Sec.GDrive, "");
                resolved.A("Id", new SIY(this.context).K());
                resolved.A("Parents", "");
            }
            return resolved;
        }

        private void CopyFiles(SeS folder, JQl<SeS> files)
        {
            // When either HTTP test-file setting is present, the fixed strings "token" and "guid"
            // replace the real token and the boundary from pO.w(), so the request body is the same
            // on every run.
            bool testMode = !pO.YF(this.context.U("HTTPTestFile")) || !pO.YF(this.context.U("GenerateHTTPTestFile"));
            string token = (testMode ? "token" : this.context.j().MH("token"));
            SB request = new SB(this.context.j());
            request.lx("https://www.googleapis.com/batch/drive/v3");
            request.dI(string.Concat("Bearer ", token));
            string boundary = (testMode ? "guid" : pO.w());
            request.dW(string.Concat("multipart/mixed; boundary=batch_", boundary));
            ckS body = new ckS();
            int contentId = 1;
            string folderId = folder.C("Id");
            foreach (SeS file in files)
            {
                string payload = string.Concat("{\"parents\":[\"", folderId, "\"]}");
                // Each file becomes one batch part. The part is an inner POST to that file's copy
                // endpoint with a content-id counting up from 1, the bearer token, a
                // Content-Length from pO.FE(payload).Length, and a JSON payload naming the new
                // folder as parent.
                body.Mg("--batch_").Mg(boundary).Mg("\r\n").Mg("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\ncontent-id: ").Mg(contentId++).Mg("\r\n\r\n").Mg("POST https://www.googleapis.com/drive/v3/files/").Mg(file.C("Id")).Mg("/copy?supportsAllDrives=true\r\n").Mg("Authorization: Bearer ").Mg(token).Mg("\r\n").Mg("Content-Length: ").Mg(pO.FE(payload).Length).Mg("\r\n").Mg("Content-Type: application/json; charset=UTF-8\r\n\r\n").Mg(payload).Mg("\r\n");
            }
            // The closing delimiter is the boundary followed by "--", which ends the multipart
            // body.
            body.Mg("--batch_").Mg(boundary).Mg("--\r\n");
            ct http = new ct(request);
            http.f(body.ToString());
            string response = new SW().X(http);
            AIQ multipart = new AIQ();
            // The response content type and body are given to AIQ, and the loop then reads its
            // parts by index. The JSON of each part is taken from its first "{".
            multipart.f(string.Concat("Content-Type: ", http.h()));
            multipart.G(response);
            multipart.A();
            for (int i = 0; i < multipart.G(); i++)
            {
                string part = multipart.w(i);
                string partJson = cuZ.l(part, part.IndexOf("{"));
                cB parser = new cB();
                parser.b(true);
                parser.A(partJson);
                parser.V();
                // The first part that has both an error code and an error message ends the loop
                // with Af. NP catches that Af and removes the new folder.
                if (parser.v("/json/error/code") && parser.v("/json/error/message"))
                {
                    parser.n("/json/error/code");
                    string errorCode = pO.bw(parser.g(), true);
                    parser.n("/json/error/message");
                    string errorMessage = pO.bw(parser.g(), true);
                    throw new Af(errorCode, errorMessage);
                }
            }
        }

        private void CopyFile(SeS source, SeS destination)
        {
            string fileId = this.Resolve(source, false).C("Id");
            string parentId = this.Resolve(destination, false).C("Id");
            SB request = new SB(this.context.j());
            request.lx(string.Concat("https://www.googleapis.com/drive/v3/files/", fileId, "/copy?supportsAllDrives=true"));
            request.dI(string.Concat("Bearer ", this.context.j().MH("token")));
            request.dW("application/json");
            ct http = new ct(request);
            http.f(string.Concat("{\"parents\":[\"", parentId, "\"]}"));
            http.f();
        }

        private string GetParentPath(string path)
        {
            if (path.EndsWith("/"))
            {
                path = cuZ.m(path, 0, path.Length - 1);
            }
            // A path with no slash maps to the empty string, which Resolve treats as the root.
            if (!path.Contains("/"))
            {
                path = "";
            }
            else
            {
                path = cuZ.m(path, 0, path.LastIndexOf("/"));
            }
            return path;
        }
    }
}
