/*
 * Connects to FTP or FTPS servers. FtpStorageSession applies ConnectionSettings to a session
 * object once, in its constructor. FtpStorageProvider creates one such session and runs listing,
 * download, upload and delete through it, so values the session holds are shared across calls;
 * that is why PathExists saves two of them and hands them back afterwards. Certificate checks and
 * log messages go to an attached handler when one is set, and otherwise to the configured server
 * certificate and log file. Uploads first create missing parent folders by probing shorter and
 * shorter path prefixes, while Copy and Move always throw.
 */
using System;
using System.IO;
using System.Linq;

using System.Data.SqlTypes;

namespace AmazonS3Metadata
{
    /// <summary>
    /// Settings are applied only in the constructor; after that the session relays certificate
    /// checks, log messages and stream transfers.
    /// </summary>
    internal sealed class FtpStorageSession : vfQ, gcL.fZ, gcL.me, gcL.mo, gcL.ma
    {
        private readonly string serverCertificate;
        private readonly string logFile;
        /// <summary>
        /// Null until AttachHandler runs; while it is null, WriteData and LogMessage use the server
        /// certificate and log file instead.
        /// </summary>
        private vfd handler;

        public FtpStorageSession(ConnectionSettings settings)
        {
            this.serverCertificate = ResponseDecoder.ke(settings.GetProperty("SSLServerCert"), settings.GetProperty("SSLCert"));
            this.logFile = settings.GetProperty("Logfile");
            this.G(true);
            this.q(2);
            this.M(settings.GetRemoteValueOr("host", ""));
            // int.Parse throws FormatException when the port setting is not numeric; the default
            // text is 21.
            this.i(int.Parse(settings.GetRemoteValueOr("port", "21")));
            // The secure flag is lowercased before the comparison, so values such as TRUE or True
            // also count.
            if ("true".Equals(settings.GetPropertyOr("secure", "").ToLower()))
            {
                this.B(0);
            }
            this.e(settings.GetProperty("user"));
            this.f(settings.GetProperty("password"));
            this.N(settings.GetIntPropertyOr("Timeout", 60));
            // For the plain Ftp kind, B(3) runs after any B(0) above, so it is the later of the
            // two calls whatever the secure flag says.
            if (settings.GetStorageKind() == ResultKind.Ftp)
            {
                this.B(3);
            }
            else
            {
                // The SSL mode comes from nested ke calls over the SSLMode property, then the
                // connection's SSLMode, then the literal Automatic, in that order.
                string sslMode = ResponseDecoder.ke(settings.GetProperty("SSLMode"), ResponseDecoder.ke(settings.GetConnectionProperty("SSLMode"), "Automatic"));
                // Port 990 is set after the port read from settings above, so in this mode it
                // replaces the configured port.
                if (ResponseDecoder.ks(sslMode, "IMPLICIT"))
                {
                    this.i(990);
                }
                this.a(sslMode);
                gcL.R((gcL.mo)this, settings);
            }
            this.dk("MaskSensitive=true");
            gcL.j(this, settings);
            gcL.M(this, settings);
        }

        /// <summary>
        /// The argument must be a vfd; any other object makes the cast throw InvalidCastException.
        /// </summary>
        public void AttachHandler(object handler)
        {
            this.handler = (vfd)handler;
            this.S((vfd)handler);
        }

        public void Reinitialize()
        {
            this.N();
        }

        /// <summary>
        /// The accept array acts as a one-element in-out flag, and callers read accept[0] after the
        /// call.
        /// </summary>
        public override void WriteData(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            if (this.handler != null)
            {
                this.handler.QA(certificate, subject, issuer, status, accept);
                return;
            }
            else
            {
                // A certificate that is already accepted is left alone; only a rejected one gets a
                // second check against the configured server certificate.
                if (!accept[0])
                {
                    try
                    {
                        // If this check throws FlattenException, accept[0] keeps its rejected
                        // value.
                        accept[0] = viu.G(this.serverCertificate, this.logFile, certificate, false);
                    }
                    catch (FlattenException) { }
                }
            }
        }

        public override void LogMessage(int level, string message)
        {
            if (this.handler != null)
            {
                this.handler.AU(level, message);
            }
            else
            {
                // Without a handler, a message is written only when the log file fails the JJ
                // check; otherwise nothing happens.
                if (!ResponseDecoder.JJ(this.logFile))
                {
                    gcL.R(this.logFile, level, message);
                }
            }
        }

        public string GetCachedValue(int index)
        {
            string value = null;
            return value;
        }

        public string GetFallbackValue(int index)
        {
            string value = null;
            return value;
        }

        /// <summary>
        /// Both stream methods cast the IContentStream to Stream, so an implementation that is not
        /// a Stream makes them throw InvalidCastException.
        /// </summary>
        public void ReadStream(IContentStream stream)
        {
            this.y((Stream)stream);
        }

        public void WriteStream(IContentStream stream)
        {
            this.GS((Stream)stream);
        }
    }

    /// <summary>
    /// Serves the Ftp and Ftps kinds over a single FtpStorageSession built from the same settings.
    /// </summary>
    internal sealed class FtpStorageProvider : RequestExecution, vwT
    {
        private readonly FtpStorageSession session;
        private readonly ConnectionSettings settings;
        private readonly HttpResponseHandler handler;

        internal FtpStorageProvider(ConnectionSettings settings, HttpResponseHandler handler)
        {
            this.settings = settings;
            this.handler = handler;
            this.session = new FtpStorageSession(settings);
        }

        public void Download(ConnectionContext context)
        {
            gcL.D(this.session, this.handler, context);
        }

        /// <summary>
        /// failOnMissing is false here, so listing a missing directory returns the listing created
        /// from settings instead of an error.
        /// </summary>
        public gNj GetListing(ConnectionContext context)
        {
            gNj listing = this.ListDirectory(context, false);
            return listing;
        }

        /// <exception cref="TypeDetectionException">If a failure to connect to the server has occurred.</exception>
        private gNj ListDirectory(ConnectionContext context, bool failOnMissing)
        {
            // Starting from the listing built from settings means a tolerated missing-directory
            // error still returns a usable value.
            gNj listing = ConnectionStringParser.CreateFilterFromSettings(this.settings);
            try
            {
                listing = gcL.c((gcL.fZ)this.session, this.settings, this.handler, context.GetPath());
            }
            catch (Exception ex)
            {
                string message = ResponseDecoder.yp(ex);
                // Throws unless the message mentions directory not found and failOnMissing is
                // false, so with failOnMissing true every error is rethrown as
                // TypeDetectionException.
                if (!(message.Contains("directory not found") && !failOnMissing))
                {
                    throw new TypeDetectionException(ex);
                }
            }

            return listing;
        }

        public void CloseConnection()
        {
            if (this.handler != null)
            {
                this.handler.Abort();
            }

            // The handler is aborted first, and session.Im runs afterwards.
            this.session.Im();
        }

        /// <summary>
        /// Runs session.T and then session.l on the same path. Each failure is only logged, and the
        /// result is true when at least one of the two calls returned without throwing.
        /// </summary>
        public bool Delete(ConnectionContext context)
        {
            string path = this.FormatObjectPath(context);
            bool fileFound = false;
            try
            {
                this.session.T(path);
                fileFound = true;
            }
            catch (Exception ex)
            {
                ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
            }

            bool folderFound = false;
            try
            {
                this.session.l(path);
                folderFound = true;
            }
            catch (Exception ex)
            {
                ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
            }

            bool result = fileFound || folderFound;
            return result;
        }

        public void Copy(ConnectionContext source, ConnectionContext destination)
        {
            throw new TypeDetectionException("The 'COPY' operation is not supported for this storage.");
        }

        public void Move(ConnectionContext source, ConnectionContext destination)
        {
            throw new TypeDetectionException("The 'MOVE' operation is not supported for this storage.");
        }

        /// <exception cref="TypeDetectionException">If a failure to upload data to the object has occurred.</exception>
        public void Upload(ConnectionContext destination, IContentStream content)
        {
            try
            {
                string path = destination.GetPath();
                // Before writing, CreateFolders receives the path bounded by its last slash, so
                // missing parent folders exist first.
                this.CreateFolders(PathMatch.B(path, 0, path.LastIndexOf("/")));
                // The object path goes to dY, then the content is written, then Ik is called, in
                // that order. Any failure is logged and rethrown as a TypeDetectionException that
                // carries only the message.
                this.session.dY(this.FormatObjectPath(destination));
                this.session.WriteStream(content);
                this.session.Ik();
            }
            catch (Exception ex)
            {
                ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
                throw new TypeDetectionException(ResponseDecoder.yp(ex));
            }
        }

        public void ReleaseResources()
        {
            if (this.handler != null)
            {
                this.handler.Finish();
            }

            this.session.Dispose();
        }

        /// <summary>
        /// Lists the two kinds this provider serves.
        /// </summary>
        public static ResultKind[] SupportedItemTypes()
        {
            ResultKind[] kinds = new ResultKind[]
            {
                ResultKind.Ftp,
                ResultKind.Ftps
            };
            return kinds;
        }

        /// <summary>
        /// Formats an object path so that it starts with a slash.
        /// </summary>
        /// <param name="context">the path to format.</param>
        /// <returns>the formatted path.</returns>
        private string FormatObjectPath(ConnectionContext context)
        {
            string path = context.GetPath();
            // For example, reports/a.csv becomes /reports/a.csv. A path that already starts with a
            // slash, or that passes the JJ check, is returned unchanged.
            if (!ResponseDecoder.JJ(path) && !path.StartsWith("/"))
            {
                path = "/" + path;
            }

            return path;
        }

        /// <summary>
        /// Absolute paths pass through unchanged. A relative path is joined to the session's V()
        /// value after that value is wrapped in slashes, so with V() of pub and a path of a.txt the
        /// result is /pub/a.txt.
        /// </summary>
        private string ResolvePath(string path)
        {
            if (path.StartsWith("/"))
            {
                string resolved = path;
                return resolved;
            }
            else
            {
                string directory = this.session.V();
                directory = ResponseDecoder.JJ(directory) ? "/" : directory;
                directory = (directory.StartsWith("/") ? "" : "/") + directory + (directory.EndsWith("/") ? "" : "/");
                string resolved = directory + path;
                return resolved;
            }
        }

        /// <summary>
        /// Decides existence by listing the path's parent and looking for an entry whose name
        /// matches under ks.
        /// </summary>
        private bool PathExists(string path)
        {
            // Both session values read here are handed back in the finally block, because dY is
            // called with an empty string during the lookup.
            string directory = this.session.V();
            string remoteFile = this.session.G();
            bool found = false;
            int index;
            ConnectionContext parent;
            gNj listing;
            string fileName;
            ConnectionContext current;
            string currentName;
            bool result;
            try
            {
                path = this.ResolvePath(path);
                // For /pub/a.txt the last slash is at index 4, and that index splits the parent
                // that is listed from the name that is searched for.
                index = path.LastIndexOf("/");
                parent = new ConnectionContext(ResultKind.Ftp, PathMatch.B(path, 0, index));
                this.session.dY("");
                // failOnMissing is true here, so a missing parent raises an error rather than
                // giving an empty listing.
                listing = this.ListDirectory(parent, true);
                fileName = PathMatch.f(path, index + 1);
                // When the part after the last slash passes the JJ check, as for a path ending in
                // a slash, the path counts as existing once its parent could be listed.
                if (ResponseDecoder.JJ(fileName))
                {
                    found = true;
                    return found;
                }

                var items = listing.N();
                try
                {
                    if (items.MoveNext())
                    {
                        do
                        {
                            current = items.get_Current();
                            currentName = current.GetFileName();
                            // The first listed name that matches under ks ends the search.
                            if (ResponseDecoder.ks(currentName, fileName))
                            {
                                found = true;
                                break;
                            }
                        } while (items.MoveNext());
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
            catch (FlattenException) { }
            finally
            {
                // Restores the saved directory, or / when that value passed the JJ check, and the
                // saved remote file, or an empty string.
                this.session.dh(!ResponseDecoder.JJ(directory) ? directory : "/");
                this.session.dY(!ResponseDecoder.JJ(remoteFile) ? remoteFile : "");
            }

            result = found;
            return result;
        }

        private void CreateFolders(string path)
        {
            path = this.ResolvePath(path);
            // Relative input is resolved first and then wrapped so it begins and ends with a
            // slash; a resolved /a/b becomes /a/b/.
            string folder = (path.StartsWith("/") ? "" : "/") + path + (path.EndsWith("/") ? "" : "/");
            string existing = this.FindExistingParent(folder);
            // When an existing prefix is found it is cut off, so only missing folders remain. If
            // nothing remains, the whole path already exists and no folder is created.
            if (!ResponseDecoder.JJ(existing))
            {
                folder = folder.Substring(existing.Length);
                if (ResponseDecoder.JJ(folder))
                {
                    return;
                }
            }

            string[] parts = ResponseDecoder.VQ(folder, true, "/");
            // The builder is seeded with the existing prefix, and each part is added to it, so the
            // path passed to session.c grows one part at a time from the deepest folder that
            // exists.
            IntStack builder = new IntStack(existing);
            foreach (string part in parts)
            {
                string folderPath = builder.Oh("/").Oh(part).ToString();
                this.session.c(folderPath);
            }
        }

        /// <summary>
        /// Walks backwards through the path, cutting each try at the last slash of the previous
        /// one, and returns the first try that PathExists accepts. An empty try is checked as /,
        /// and an empty result means no try was accepted.
        /// </summary>
        private string FindExistingParent(string path)
        {
            int end = path.Length;
            string result;
            bool missing;
            do
            {
                path = PathMatch.B(path, 0, end);
                missing = !PathExists(ResponseDecoder.JJ(path) ? "/" : path);
                if (!missing)
                {
                    result = path;
                    return result;
                }
            }
            while (!((end = path.LastIndexOf("/")) == -1));

            result = "";
            return result;
        }
    }
}
