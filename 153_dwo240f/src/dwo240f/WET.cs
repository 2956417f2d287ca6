using System;
using System.Text.RegularExpressions;

namespace dwo240f{   
    internal sealed class WET: VPW{
        /// <summary>
        /// Set through v; when this is true, action 2 sends CCC after login and PROT, and Am()
        /// follows. Setting it true also passes "GracefullyShutDownSSL=true" to Ir.
        /// </summary>
        private bool useClearCommandChannel = false;
        /// <summary>
        /// When true, action 2 sends PROT C, the AUTH TLS path in NegotiateSecurity skips PBSZ 0
        /// and PROT P, and OpenDataConnection gives the data channel km(3) instead of copying this
        /// object's SSL settings.
        /// </summary>
        private bool useClearDataChannel = false;
        /// <summary>
        /// Chooses the AUTH argument: "SSL" when true, "TLS" when false. With SSL,
        /// NegotiateSecurity sends only AUTH and leaves HOST, login and PROT to the later steps.
        /// </summary>
        private bool authSsl = false;
        /// <summary>
        /// Lets action 2 send PBSZ 0 and PROT P when br() is 1, or when br() is 0 on a port other
        /// than 21, provided the data channel is not clear.
        /// </summary>
        private bool useProtWhenImplicit = true;
        /// <summary>
        /// When true and eea is 3, the QUIT path calls Am() before YW(false).
        /// </summary>
        private bool stopSslBeforeDisconnecting = false;
        private bool disconnectDataWhenSslComplete = false;
        private bool reuseSslSessionInData = true;
        /// <summary>
        /// Read back through v(). OpenDataConnection hands Xg() to dataChannel.wQ only when this is
        /// true and dataChannel.bm() is true.
        /// </summary>
        private bool reuseCommandSslSessionInData = true;
        /// <summary>
        /// Command text that action 17 sends with singleLineResponse. When it is empty, action 17
        /// only reads a reply.
        /// </summary>
        private string rawCommand = "";
        /// <summary>
        /// Data-side connection that gets the address and port from PASV or EPSV replies, or
        /// supplies them for PORT or EPRT, and carries the transfer streams. Initialize replaces it
        /// and IL disposes it.
        /// </summary>
        private WEY dataChannel = null;
        /// <summary>
        /// Number of the action Execute is running, 0 when idle. RG and Execute refuse new work
        /// while it is non-zero. Only actions 0 and 1 may act on a running action.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Transfer type chosen through RU or action 14/15: 1 makes action 2 send TYPE A, 2 makes
        /// it send TYPE I, and any other value sends no TYPE.
        /// </summary>
        internal int fnb = 0;
        /// <summary>
        /// Parsed as a long by Execute. Any value other than empty or "0" is sent with REST before
        /// RETR, STOR, APPE or STOU. A positive value also requires the local download file to
        /// exist, and it moves the upload stream to that offset.
        /// </summary>
        private string startByte = "0";
        /// <summary>
        /// Prefixes compared case-insensitively with the start of each listing line. p drops a
        /// matching line before any parsing.
        /// </summary>
        private string[] ignoredEntries = new string[0];
        // Reply codes to ignore and proceed as if they are accepted completions.
        private string[] ignorableErrors = new string[0];
        /// <summary>
        /// When true, Login skips lines whose first character is not a digit while it waits for the
        /// reply to USER.
        /// </summary>
        private bool multilineBanner = false;
        /// <summary>
        /// True makes OpenDataConnection use PASV or EPSV; false makes it use PORT or EPRT.
        /// </summary>
        private bool passiveMode = false;
        private string user=""; 
        /// <summary>
        /// Used as the login name when a "220-" line arrives after USER. When proxyType is 1, it is
        /// also sent as a second USER.
        /// </summary>
        private string proxyUser="";
        private string proxyPassword = "";
        /// <summary>
        /// Only the value 1 is acted on: Login then sends proxyUser and proxyPassword after the
        /// main login.
        /// </summary>
        private int proxyType = 0;
        private string password="";
        private string account = "";
        /// <summary>
        /// Set by Login. Action 2 clears it first, so it can tell whether NegotiateSecurity already
        /// logged in on the AUTH TLS path.
        /// </summary>
        private bool loggedIn = false; 
        /// <summary>
        /// Sent with CWD, or mapped to CDUP for "..", by RG and after login. Be refreshes it from
        /// the PWD reply.
        /// </summary>
        private string remotePath = ""; 
        /// <summary>
        /// Argument for most commands. When applyFileMaskLocally is true, it is also the mask p
        /// checks each listed name against.
        /// </summary>
        private string remoteFile = "";
        /// <summary>
        /// Sent with RNTO after RNFR in action 7.
        /// </summary>
        private string renameTo="";
        /// <summary>
        /// Passed as acceptPreliminary for action 17, so with true a 1xx reply ends that read.
        /// </summary>
        private bool singleLineResponse = false; //fake single line response
        /// <summary>
        /// Cleared before each command line is written and set when ReadResponse finishes. Execute
        /// reads one more reply at the end while this is still false.
        /// </summary>
        private bool responseReceived = false;
        /// <summary>
        /// When false, a download to an existing local file throws 148 unless appendToLocalFile is
        /// true.
        /// </summary>
        private bool overwrite = true; 
        // continue downloading from the position the read steam ended
        private bool appendToLocalFile = false;
        private bool useEpsv = false; // USE EPSV instead of PASV to support IPv6
        private bool useEprt = false; // USE EPRT instead of PORT to support IPv6
        /// <summary>
        /// OpenDataConnection spins on Yu() until dataChannel.XD() is true before it returns.
        /// </summary>
        private bool blockConnectOnPasv = false; // Blocks the DI operation until the requested DI connection is established on bad ftp servers
        /// <summary>
        /// Consulted only when autoSelectDataIp is false.
        /// </summary>
        private bool useRemoteHostForPassive = false; // Use the remote server's IP address in PASV response instead of the DefaultLocalAddress as server's IP
        /// <summary>
        /// When true, SelectPassiveAddress chooses between the control host and the PASV address,
        /// and useRemoteHostForPassive is not consulted.
        /// </summary>
        private bool autoSelectDataIp = true; // Set the default DI ip address to the default local ip address automatically
        /// <summary>
        /// When non-empty, OpenDataConnection neither looks up a local port nor builds an address.
        /// </summary>
        private string activeModePortAddress=""; // Argument sent as is with the PORT or EPRT command in active mode
        /// <summary>
        /// -1 stores every entry. 0, or any other negative value, stores none. A positive value
        /// caps the count. Listener entry events fire in every case.
        /// </summary>
        private int maxDirEntries=-1; // Maximum entries to return from a directory listing
        private string fileTimeFormat="M/d/yyyy hh:mm:ss tt"; // The format of file modified time entries
        /// <summary>
        /// When empty, dataChannel.YZ() supplies the address. For EPRT with bT() true, any "%"
        /// suffix is cut off.
        /// </summary>
        private string activeModeIp=""; // IP Address to be provided in the PORT or EPRT command in active mode
        /// <summary>
        /// Tried for lines that dirEntryPattern does not match, before the built-in regexes. When
        /// it is set, the built-in regexes are never reached.
        /// </summary>
        private WEX dirEntryFormat=null; // Directory entry parsing aid
        /// <summary>
        /// Built by Rv from the text after "|". It is checked first for every listing format other
        /// than 4 and 6.
        /// </summary>
        private OXr dirEntryPattern=null;
        /// <summary>
        /// Text last given to Rv, returned by BS and by the DirEntryPattern setting.
        /// </summary>
        private string dirEntryPatternText="";
        /// <summary>
        /// An index of -1 here or in the next three fields means p leaves that value at its
        /// default.
        /// </summary>
        private int sizeIndex=-1; // size index
        private int dateIndex=-1; // date index
        private int nameIndex=-1; // filename index
        private int dirFlagIndex=-1; // directory flag index
        private string dirFlagValue=""; // value of the directory flag that marks a directory
        /// <summary>
        /// Fallback for Unix-style lines. p reads group 1 as the type letter, group 2 as the size,
        /// group 3 as the month, day and time-or-year text, and group 4 as the name.
        /// </summary>
        private OXr unixListRegex = new OXr(@"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})\s+\d*\s+(?:\S+\s+){0,2}\S+\s+(\d+)\s+((?:(?:[ \d]\d\s+[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff])|(?:[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]\s+[ \d]\d)|(?:\d?\d\w\s+[ \d]\d\w))\s+(?:(?:\d\d\d\d\w?)|(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)))\s+(.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        /// <summary>
        /// DOS-style lines: p reads group 1 as the date and time, group 2 as "&lt;DIR&gt;" or a
        /// size, and group 3 as the name.
        /// </summary>
        private OXr dosListRegex = new OXr(@"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)\s+(<DIR>|\d+)\s+(.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        /// <summary>
        /// Last fallback. p reads group 1 as the size, group 2 as the time and group 3 as the name,
        /// and marks every entry matched here as not a directory.
        /// </summary>
        private OXr permissionFlagsListRegex = new OXr(@"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        /// <summary>
        /// Set only when the owner passed to II is a VDM. Every event method checks it for null and
        /// drops the event otherwise.
        /// </summary>
        private VDM listener = null;
        /// <summary>
        /// Holds events posted from a thread other than O while synchronizeDataEvents is true. If
        /// calls eventQueue.U() on O's side to run them.
        /// </summary>
        private WEf eventQueue = null;
        /// <summary>
        /// When false, M, WC, L and c always call the listener directly on the calling thread.
        /// </summary>
        private bool synchronizeDataEvents = true;
        /// <summary>
        /// Entries stored by c up to maxDirEntries. It is cleared at each listing and directory
        /// change and returned by WU.
        /// </summary>
        private WAN dirEntries = new WAN();
        /// <summary>
        /// When true, downloads ask SIZE first and uploads read the local length, so WC can pass a
        /// percentage.
        /// </summary>
        private bool calculatePercentDone = true;
        /// <summary>
        /// When true, a download sets the local file time from MDTM and an upload sends MFMT with
        /// the local time.
        /// </summary>
        private bool preserveFileTime = false;
        private bool useModeZ = false;
        /// <summary>
        /// Level sent with OPTS MODE Z LEVEL and passed with useModeZ to dataChannel.c.
        /// </summary>
        private int modeZLevel = 7;
        private bool useMlsd = false;
        /// <summary>
        /// MLST is used for listings only when this is true and useMlsd is false.
        /// </summary>
        private bool useMlst = false;
        /// <summary>
        /// When true, lines beginning with "total" in any case are dropped from listings.
        /// </summary>
        private bool checkTotalEntry = true;
        /// <summary>
        /// Lines between the opening and closing line of the last multi-line reply, each ending in
        /// CRLF. The MLST listing path reads it.
        /// </summary>
        private string multilineText = "";
        /// <summary>
        /// When non-empty, sent with HOST during NegotiateSecurity.
        /// </summary>
        private string virtualHostName="";
        /// <summary>
        /// When true, listing commands go out with an empty argument, and p keeps only names that
        /// OXY.j accepts against remoteFile.
        /// </summary>
        private bool applyFileMaskLocally = false;
        /// <summary>
        /// Passed to dataChannel.YJ each time a data connection is prepared. 0 by default.
        /// </summary>
        private int dataLocalPort = 0;
        /// <summary>
        /// Returned through OXu.sM by a read of the RawDirListData setting.
        /// </summary>
        public byte[] foi = VPD.u;

        /// <summary>
        /// II records the owner as listener first, and Initialize then builds the data channel and
        /// default state.
        /// </summary>
        public WET(object owner, object context): base(owner, context){
            II(owner);
            Initialize();
        }

        /// <summary>
        /// Only a VDM owner becomes listener. Any other owner leaves listener unchanged and is only
        /// passed on to base.II.
        /// </summary>
        public override void II(object owner){
            bool skip = !(owner is VDM); if (!skip){
                listener = (VDM)owner;
            }
            base.II(owner);
        }

        /// <summary>
        /// Resets to defaults: a fresh eventQueue and dataChannel, port 21, cleared connection
        /// flags, default properties and an empty host through YV. Execute calls it for action 24
        /// only when nothing runs and XD() is false.
        /// </summary>
        private void Initialize(){
            eventQueue = new WEf(this, ebg);
            // The previous data channel gets IL(true) before it is replaced, so a repeated
            // Initialize does not keep two of them.
            bool skip = dataChannel == null; if (!skip){
                dataChannel.IL(true);
                dataChannel = null;
            }
            dataChannel = new WEY(this, ebg);
            wS(21);
            wc(VPD.A);
            rS(true);
            currentAction = 0;
            fnb = 0;
            passiveMode = false;
            overwrite = true; //true = force overwrite; false = do not overwrite
            authSsl = false;
            useProtWhenImplicit = true;
            useEpsv = useEprt = false;
            blockConnectOnPasv = false;
            autoSelectDataIp = true;
            useRemoteHostForPassive = false;
            loggedIn = false;
            singleLineResponse = false;
            // ResetProperties covers user-level settings. The lines above cover connection flags
            // such as passiveMode, useEpsv and authSsl, which ResetProperties leaves alone.
            ResetProperties();
            // An empty value fails ParseUrl's scheme check, so only base.YV acts on it.
            this.YV("");
        }

        /// <summary>
        /// The data channel is disposed before base.IL, so both connections are released by one
        /// call.
        /// </summary>
        override public void IL(bool disposing){
            bool skip = dataChannel == null; if (!skip){
                dataChannel.Dispose();
            }
            base.IL(disposing);
        }

        /// <summary>
        /// Returns "" when OXu.jH(text) is true. Otherwise the text is run through a WCh with F, R
        /// and o, and that result is returned. ParseUrl passes every user, password, host, path and
        /// file part through here.
        /// </summary>
        private string DecodeUrlPart(string text){
            WCh decoder; string result;
            bool skip = !OXu.jH(text); if (!skip){
                result = "";
                return result;
            }
            decoder = new WCh();
            decoder.F(text);
            decoder.R();
            result = decoder.o();
            return result;
        }

        private bool ParseUrl(string url){
            bool implicitSsl = false; bool ipv6 = false; string userPart = ""; string passwordPart = ""; string host = ""; int port = 21; string path = ""; string file = ""; string type = "";
            int index = 0; int bracketIndex = 0;
            bool skip;
            try{
                url = url.Trim();
                // Only lowercase scheme prefixes match, because the comparison is ordinal.
                skip = !url.StartsWith("ftp://", System.StringComparison.Ordinal); if (!skip){
                    url = OXu.jl(url, "ftp://".Length);
                    port = 21;
                }
                else{
                    skip = !url.StartsWith("ftps://", System.StringComparison.Ordinal); if (!skip){
                        url = OXu.jl(url, "ftps://".Length);
                        implicitSsl = true;
                        port = 990;
                    }
                    else{
                        return false;
                    }
                }
                // Credentials are taken up to the first "@". For "u:p@host/f", IndexOf gives 1 for
                // ":" inside the credentials and 3 for "@", and the text after index 3 continues
                // the parse.
                skip = !url.Contains("@"); if (!skip){
                    index = url.IndexOf("@", System.StringComparison.Ordinal);
                    string credentials = OXu.Q(url, 0, index); url = OXu.jl(url, index + 1).Trim();
                    string[] parts = OXu.ji(credentials, ":"); skip = parts.Length == 2 || parts.Length == 1; if (!skip){
                        return false;
                    }
                    userPart = parts[0]; passwordPart = parts.Length > 1 ? parts[1] : "";
                }
                // Without a "/", the whole remainder is the host part. With one, the remainder
                // keeps the "/" at index 0, which the path step below relies on.
                index = url.IndexOf("/", System.StringComparison.Ordinal); skip = index >= 0; if (!skip){
                    index = url.Length;
                }
                string hostPart = OXu.Q(url, 0, index); url = OXu.jl(url, index); index = hostPart.LastIndexOf(":", System.StringComparison.Ordinal);
                // A port is read only from a ":" after any "]". "[::1]" keeps its colons, while
                // "[::1]:2121" or "host:2121" yields 2121. A ":" at index 0 is ignored.
                bracketIndex = hostPart.LastIndexOf("]", System.StringComparison.Ordinal); skip = index <= 0 || index <= bracketIndex; if (!skip){
                    string portText = OXu.jl(hostPart, index + 1); hostPart = OXu.Q(hostPart, 0, index); port = int.Parse(portText);
                }
                // A host in brackets has them removed and sets the ipv6 flag later passed to ry. A
                // host without brackets is used as it stands.
                hostPart = hostPart.Trim(); skip = hostPart.StartsWith("[", System.StringComparison.Ordinal) && hostPart.EndsWith("]", System.StringComparison.Ordinal); if (!skip){
                    host = hostPart;
                }
                else{
                    host = OXu.Q(hostPart, 1, hostPart.Length - 1); ipv6 = true;
                }
                // The ";type=" suffix is case-sensitive on "type", allows spaces around "=", and
                // drops anything from "+". For ";type=I" the value becomes "i", which later calls
                // RU(2).
                skip = !url.Contains(";"); if (!skip){
                    index = url.LastIndexOf(";", System.StringComparison.Ordinal);
                    type = OXu.jl(url, index + 1).Trim();
                    url = OXu.Q(url, 0, index).Trim();
                    skip = !type.StartsWith("type", System.StringComparison.Ordinal); if (!skip){
                        type = OXu.jl(type, 4).Trim();
                    }
                    else{
                        return false;
                    }
                    skip = !type.StartsWith("=", System.StringComparison.Ordinal); if (!skip){
                        type = OXu.jl(type, 1).Trim();
                    }
                    else{
                        return false;
                    }
                    index = type.IndexOf("+", System.StringComparison.Ordinal); skip = index < 0; if (!skip){
                        type = OXu.Q(type, 0, index);
                    }
                    type = type.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                }
                // A last "/" at index 0 means the root: "/a.txt" gives path "/" and file "a.txt",
                // and "/dir/sub/a.txt" gives path "/dir/sub" and file "a.txt". With no "/", both
                // stay empty.
                index = url.LastIndexOf("/", System.StringComparison.Ordinal); skip = !(index == 0); if (!skip){
                    path = "/";
                    file = OXu.jl(url, 1);
                }
                else {
                    skip = index <= 0; if (!skip){
                        path = OXu.Q(url, 0, index);
                        file = OXu.jl(url, index + 1);
                    }
                }
            }
            catch (System.Exception){
                return false;
            }
            // Values are applied only after the whole URL has parsed, so a failed parse leaves
            // every property as it was.
            ry(ipv6);
            kQ(implicitSsl);
            // User and password are set only when non-empty after decoding, so a URL without
            // credentials keeps earlier values. Host, port, path and file are always replaced.
            skip = OXu.jH(DecodeUrlPart(userPart)); if (!skip){
                RP(DecodeUrlPart(userPart));
            }
            skip = OXu.jH(DecodeUrlPart(passwordPart)); if (!skip){
                RE(DecodeUrlPart(passwordPart));
            }
            base.YV(DecodeUrlPart(host));
            wS(port);
            // RG throws 143 while an action runs, and it sends CWD at once when XD() is true.
            RG(DecodeUrlPart(path));
            RM(DecodeUrlPart(file));
            // Only type "i" changes the transfer type. "a" and other values leave fnb alone.
            skip = !type.Equals("i"); if (!skip){
                RU(2);
            }
            return true;
        }

        public override void YV(string value){
            base.YV(value);
            ParseUrl(value);
        }

        /// <summary>
        /// Besides storing the flag, true passes "GracefullyShutDownSSL=true" to Ir. False leaves
        /// that setting as it was.
        /// </summary>
        public void v(bool value){
            useClearCommandChannel = value;
            bool skip = !value; if (!skip){
                Ir("GracefullyShutDownSSL=true");
            }
        }

        public bool c(){
            bool result = useClearCommandChannel;
            return result;
        }

        public void Q(bool value){
            useClearDataChannel = value;
        }

        public bool Q(){
            bool result = useClearDataChannel;
            return result;
        }

        public void c(bool value){
            authSsl = value;
        }

        public bool S(){
            bool result = authSsl;
            return result;
        }

        public bool e(){
            bool result = disconnectDataWhenSslComplete;
            return result;
        }

        public void G(bool value){
            disconnectDataWhenSslComplete = value;
        }

        public bool R(){
            bool result = reuseSslSessionInData;
            return result;
        }

        public void S(bool value){
            reuseSslSessionInData = value;
        }

        public bool v(){
            bool result = reuseCommandSslSessionInData;
            return result;
        }

        public void U(bool value){
            reuseCommandSslSessionInData = value;
        }

        /// <summary>
        /// Action 24 re-runs Initialize. Execute throws 143 if an action is running or XD() is
        /// true.
        /// </summary>
        public override void YB(){
            Execute(24);
        }

        /// <summary>
        /// Stores the name in remoteFile and runs action 6, which sends DELE.
        /// </summary>
        public void j(string fileName){
            RM(fileName);
            Execute(6);
        }

        /// <summary>
        /// Action 4 downloads remoteFile with RETR, into the file named by eex or into the stream
        /// eey.
        /// </summary>
        public void t(){
            Execute(4);
        }

        /// <summary>
        /// Goes through YL to Execute(0), which cancels a running action and does nothing when
        /// idle.
        /// </summary>
        public override void YE(){
            YL();
        }

        /// <summary>
        /// Action 8 lists remoteFile with NLST, MLSD or MLST, depending on useMlst and useMlsd.
        /// </summary>
        public void x(){
            Execute(8);
        }

        /// <summary>
        /// Action 9 lists with LIST, MLSD or MLST.
        /// </summary>
        public void H(){
            Execute(9);
        }

        /// <summary>
        /// Action 10 sends MKD with the given name.
        /// </summary>
        public void n(string directory){
            RM(directory);
            Execute(10);
        }

        /// <summary>
        /// Action 11 sends RMD with the given name.
        /// </summary>
        public void H(string directory){
            RM(directory);
            Execute(11);
        }

        /// <summary>
        /// Action 5 uploads with STOR, from eew if set, otherwise from the file named by eex.
        /// </summary>
        public void F(){
            Execute(5);
        }

        /// <summary>
        /// Clearing eex after o(stream) means Execute builds no Ohg from a file name and takes the
        /// stream branch of the transfer. A null stream leaves eex as it was.
        /// </summary>
        public void y(WAI stream){
            o(stream);
            bool skip = stream == null; if (!skip){
                eex = "";
            }
        }

        /// <summary>
        /// Same as y, but through H(stream): a non-null stream clears eex so the stream branch is
        /// taken.
        /// </summary>
        public void F(WAI stream){
            H(stream);
            bool skip = stream == null; if (!skip){
                eex = "";
            }
        }

        /// <summary>
        /// Opens the control connection and runs NegotiateSecurity only when XD() is false. Login
        /// happens here only on the AUTH TLS path; otherwise action 2 sends USER later.
        /// </summary>
        public override void YX(){
            bool connected = XD(); if (!connected){
                LV(2, "Connecting to FTP server at " + Xg() + ":" + Nv() + ".");
                YE(true);
                NegotiateSecurity();
            }
        }

        /// <summary>
        /// Reads or writes one named setting. When setting.n() is true, the current value comes
        /// back as text. Otherwise the new value is taken from setting.R(), H(), Q(), x() or b(),
        /// and "" is returned. Names are tried in order and unknown ones go to base.Ir, so a name
        /// handled here hides any base setting of the same name.
        /// </summary>
        protected internal override string Ir(OXM setting){
            // ConnectDIFirst is an alias of BlockConnectOnPASV.
            bool skip = !setting.p("BlockConnectOnPASV") && !setting.p("ConnectDIFirst"); if (!skip){
                skip = !setting.n(); if (!skip){
                    return IsBlockConnectOnPasv() + "";
                }
                SetBlockConnectOnPasv(setting.R());
            }
            else{
                skip = !setting.p("MultilineBanner"); if (!skip){
                    skip = !setting.n(); if (!skip){
                        return multilineBanner + "";
                    }
                    multilineBanner = setting.R();
                }
                else{
                    skip = !setting.p("FTPProxyType"); if (!skip){
                        skip = !setting.n(); if (!skip){
                            return proxyType + "";
                        }
                        // Login acts only on proxy type 1; other values are stored but not used
                        // here.
                        proxyType = setting.H();
                    }
                    else{
                        skip = !setting.p("FTPProxyUser"); if (!skip){
                            skip = !setting.n(); if (!skip){
                                return proxyUser ;
                            }
                            proxyUser = setting.Q();
                        }
                        else{
                            skip = !setting.p("FTPProxyPassword"); if (!skip){
                                skip = !setting.n(); if (!skip){
                                    return proxyPassword ;
                                }
                                proxyPassword = setting.Q();
                            }
                            else{
                                // PortRange and the data-channel settings further down are stored
                                // on dataChannel, not here, so the fresh dataChannel built by
                                // Initialize starts without them.
                                skip = !setting.p("PortRange"); if (!skip){
                                    skip = !setting.n(); if (!skip){
                                        return ((WEI)dataChannel).F() ?? "";
                                    }
                                    dataChannel.l(setting.Q());
                                }
                                else{
                                    skip = !setting.p("PortRangeLastPort"); if (!skip){
                                        skip = !setting.n(); if (!skip){
                                            return dataChannel.x() + "";
                                        }
                                        dataChannel.w(setting.H());
                                    }
                                    else{
                                        skip = !setting.p("UseRemoteHostAddressForPassive"); if (!skip){
                                            skip = !setting.n(); if (!skip){
                                                return useRemoteHostForPassive + "";
                                            }
                                            useRemoteHostForPassive = setting.R();
                                        }
                                        else{
                                            skip = !setting.p("ActiveModePORTAddress"); if (!skip){
                                                skip = !setting.n(); if (!skip){
                                                    return activeModePortAddress ?? "";
                                                }
                                                activeModePortAddress = setting.x();
                                            }
                                            else{
                                                skip = !setting.p("MaxDirEntries"); if (!skip){
                                                    skip = !setting.n(); if (!skip){
                                                        return maxDirEntries + "";
                                                    }
                                                    maxDirEntries = setting.H();
                                                }
                                                else{
                                                    // UseClearChannel is an alias of
                                                    // UseClearCommandChannel. A true value also triggers
                                                    // the GracefullyShutDownSSL setting through v.
                                                    skip = !setting.p("UseClearChannel") && !setting.p("UseClearCommandChannel"); if (!skip){
                                                        skip = !setting.n(); if (!skip){
                                                            return c() + "";
                                                        }
                                                        v(setting.R());
                                                    }
                                                    else{
                                                        skip = !setting.p("UseClearDataChannel"); if (!skip){
                                                            skip = !setting.n(); if (!skip){
                                                                return Q() + "";
                                                            }
                                                            Q(setting.R());
                                                        }
                                                        else{
                                                            // Takes a comma list of three-digit reply codes.
                                                            // Execute empties the list when each action ends, so
                                                            // it must be set again before every action that
                                                            // needs it.
                                                            skip = !setting.p("IgnorableErrors"); if (!skip){
                                                                skip = !setting.n(); if (!skip){
                                                                    return OXu.jQ(ignorableErrors, ",");
                                                                }
                                                                ignorableErrors = OXu.ji(setting.x(), ",");
                                                            }
                                                            else{
                                                                skip = !setting.p("IgnoreDISSLHandshakeErrors"); if (!skip){
                                                                    skip = !setting.n(); if (!skip){
                                                                        return false + "";
                                                                    }
                                                                }
                                                                else {
                                                                    skip = !setting.p("StopSSLBeforeDisconnecting"); if (!skip){
                                                                        skip = !setting.n(); if (!skip){
                                                                            return stopSslBeforeDisconnecting + "";
                                                                        }
                                                                        stopSslBeforeDisconnecting = setting.R();
                                                                    }
                                                                    else{
                                                                        skip = !setting.p(""); if (!skip){
                                                                            skip = !setting.n(); if (!skip){
                                                                                return S() + "";
                                                                            }
                                                                            c(setting.R());
                                                                        }
                                                                        else{
                                                                            skip = !setting.p("DisconnectDIWhenSSLComplete"); if (!skip){
                                                                                skip = !setting.n(); if (!skip){
                                                                                    return e() + "";
                                                                                }
                                                                                G(setting.R());
                                                                            }
                                                                            else{
                                                                                skip = !setting.p("ReuseSSLSessionInDI"); if (!skip){
                                                                                    skip = !setting.n(); if (!skip){
                                                                                        return R() + "";
                                                                                    }
                                                                                    S(setting.R());
                                                                                }
                                                                                else {
                                                                                    skip = !setting.p("ReusePISSLSessionInDI"); if (!skip){
                                                                                        skip = !setting.n(); if (!skip){
                                                                                            return v() + "";
                                                                                        }
                                                                                        U(setting.R());
                                                                                    }
                                                                                    else{
                                                                                        skip = !setting.p("UseProtWhenImplicit"); if (!skip){
                                                                                            skip = !setting.n(); if (!skip){
                                                                                                return useProtWhenImplicit + "";
                                                                                            }
                                                                                            useProtWhenImplicit = setting.R();
                                                                                        }
                                                                                        else {
                                                                                            skip = !setting.p("UseEPSV"); if (!skip){
                                                                                                skip = !setting.n(); if (!skip){
                                                                                                    return useEpsv + "";
                                                                                                }
                                                                                                useEpsv = setting.R();
                                                                                            }
                                                                                            else{
                                                                                                skip = !setting.p("UseEPRT"); if (!skip){
                                                                                                    skip = !setting.n(); if (!skip){
                                                                                                        return useEprt + "";
                                                                                                    }
                                                                                                    useEprt = setting.R();
                                                                                                }
                                                                                                else{
                                                                                                    skip = !setting.p("SingleLineCommandResponse"); if (!skip){
                                                                                                        skip = !setting.n(); if (!skip){
                                                                                                            return singleLineResponse + "";
                                                                                                        }
                                                                                                        singleLineResponse = setting.R();
                                                                                                    }
                                                                                                    else{
                                                                                                        // Each write builds a new WEX from the text. A read
                                                                                                        // returns "" when none is set.
                                                                                                        skip = !setting.p("DirEntryFormat"); if (!skip){
                                                                                                            skip = !setting.n(); if (!skip){
                                                                                                                return ((dirEntryFormat != null ? dirEntryFormat.m() : "")) + "";
                                                                                                            }
                                                                                                            dirEntryFormat = new WEX(setting.x());
                                                                                                        }
                                                                                                        else{
                                                                                                            // Parsed by Rv, which throws on a malformed pattern.
                                                                                                            // A read returns the text last given.
                                                                                                            skip = !setting.p("DirEntryPattern"); if (!skip){
                                                                                                                skip = !setting.n(); if (!skip){
                                                                                                                    return BS();
                                                                                                                }
                                                                                                                Rv(setting.x());
                                                                                                            }
                                                                                                            else{
                                                                                                                // The list is built with OXu.n(value, ",", true,
                                                                                                                // false), and p matches its entries by prefix.
                                                                                                                skip = !setting.p("IgnoreEntries"); if (!skip){
                                                                                                                    skip = !setting.n(); if (!skip){
                                                                                                                        return OXu.jQ(ignoredEntries, ",");
                                                                                                                    }
                                                                                                                    ignoredEntries = OXu.n(setting.x(), ",", true, false);
                                                                                                                }
                                                                                                                else{
                                                                                                                    skip = !setting.p("CheckTotalEntry"); if (!skip){
                                                                                                                        skip = !setting.n(); if (!skip){
                                                                                                                            return this.checkTotalEntry ? "True" : "False";
                                                                                                                        }
                                                                                                                        this.checkTotalEntry = setting.R();
                                                                                                                    }
                                                                                                                    else {
                                                                                                                        skip = !setting.p("SynchronizeDIEvents"); if (!skip){
                                                                                                                            skip = !setting.n(); if (!skip){
                                                                                                                                return synchronizeDataEvents + "";
                                                                                                                            }
                                                                                                                            synchronizeDataEvents = setting.R();
                                                                                                                        }
                                                                                                                        else{
                                                                                                                            skip = !setting.p("CalculatePercentDone"); if (!skip){
                                                                                                                                skip = !setting.n(); if (!skip){
                                                                                                                                    return z() + "";
                                                                                                                                }
                                                                                                                                x(setting.R());
                                                                                                                            }
                                                                                                                            else{
                                                                                                                                skip = !setting.p("PreserveFileTime"); if (!skip){
                                                                                                                                    skip = !setting.n(); if (!skip){
                                                                                                                                        return BU() + "";
                                                                                                                                    }
                                                                                                                                    z(setting.R());
                                                                                                                                }
                                                                                                                                else{
                                                                                                                                    skip = !setting.p("FileTimeFormat"); if (!skip){
                                                                                                                                        skip = !setting.n(); if (!skip){
                                                                                                                                            return fileTimeFormat;
                                                                                                                                        }
                                                                                                                                        fileTimeFormat = setting.x();
                                                                                                                                    }
                                                                                                                                    else{
                                                                                                                                        // Written through RL, which also sends MODE Z or
                                                                                                                                        // MODE S when XD() is true.
                                                                                                                                        skip = !setting.p("UseModeZ"); if (!skip){
                                                                                                                                            skip = !setting.n(); if (!skip){
                                                                                                                                                return Bv() + "";
                                                                                                                                            }
                                                                                                                                            RL(setting.R());
                                                                                                                                        }
                                                                                                                                        else{
                                                                                                                                            // Written through Rj, which also sends OPTS MODE Z
                                                                                                                                            // LEVEL when XD() is true.
                                                                                                                                            skip = !setting.p("ModeZCompressionLevel"); if (!skip){
                                                                                                                                                skip = !setting.n(); if (!skip){
                                                                                                                                                    return Bt() + "";
                                                                                                                                                }
                                                                                                                                                Rj(setting.H());
                                                                                                                                            }
                                                                                                                                            else{
                                                                                                                                                // This and the following data-channel settings up to
                                                                                                                                                // MaxTransferRate are read from and written to
                                                                                                                                                // dataChannel directly.
                                                                                                                                                skip = !setting.p("DILinger"); if (!skip){
                                                                                                                                                    skip = !setting.n(); if (!skip){
                                                                                                                                                        return dataChannel.um() + "";
                                                                                                                                                    }
                                                                                                                                                    dataChannel.Pw(setting.R());
                                                                                                                                                }
                                                                                                                                                else {
                                                                                                                                                    skip = !setting.p("DILingerTime"); if (!skip){
                                                                                                                                                        skip = !setting.n(); if (!skip){
                                                                                                                                                            return dataChannel.Jb() + "";
                                                                                                                                                        }
                                                                                                                                                        dataChannel.Po(setting.H());
                                                                                                                                                    }
                                                                                                                                                    else{
                                                                                                                                                        skip = !setting.p("DIMaxLineLength"); if (!skip){
                                                                                                                                                            skip = !setting.n(); if (!skip){
                                                                                                                                                                return dataChannel.uv() + "";
                                                                                                                                                            }
                                                                                                                                                            dataChannel.wZ(setting.H());
                                                                                                                                                        }
                                                                                                                                                        else{
                                                                                                                                                            skip = !setting.p("RealTimeUpload"); if (!skip){
                                                                                                                                                                skip = !setting.n(); if (!skip){
                                                                                                                                                                    return dataChannel.U() + "";
                                                                                                                                                                }
                                                                                                                                                                dataChannel.o(setting.R());
                                                                                                                                                            }
                                                                                                                                                            else{
                                                                                                                                                                skip = !setting.p("RealTimeUploadAgeLimit"); if (!skip){
                                                                                                                                                                    skip = !setting.n(); if (!skip){
                                                                                                                                                                        return dataChannel.G() + "";
                                                                                                                                                                    }
                                                                                                                                                                    dataChannel.K(setting.H());
                                                                                                                                                                }
                                                                                                                                                                else{
                                                                                                                                                                    skip = !setting.p("MaxTransferRate"); if (!skip){
                                                                                                                                                                        skip = !setting.n(); if (!skip){
                                                                                                                                                                            return dataChannel.KO() + "";
                                                                                                                                                                        }
                                                                                                                                                                        dataChannel.PS(setting.b());
                                                                                                                                                                    }
                                                                                                                                                                    else{
                                                                                                                                                                        skip = !setting.p("AppendToLocalFile"); if (!skip){
                                                                                                                                                                            skip = !setting.n(); if (!skip){
                                                                                                                                                                                return appendToLocalFile ? "True" : "False";
                                                                                                                                                                            }
                                                                                                                                                                            appendToLocalFile = setting.R();
                                                                                                                                                                        }
                                                                                                                                                                        else{
                                                                                                                                                                            skip = !setting.p("UseMLSD"); if (!skip){
                                                                                                                                                                                skip = !setting.n(); if (!skip){
                                                                                                                                                                                    return useMlsd ? "True" : "False";
                                                                                                                                                                                }
                                                                                                                                                                                useMlsd = setting.R();
                                                                                                                                                                            }
                                                                                                                                                                            else{
                                                                                                                                                                                skip = !setting.p("UseMLST"); if (!skip){
                                                                                                                                                                                    skip = !setting.n(); if (!skip){
                                                                                                                                                                                        return useMlst ? "True" : "False";
                                                                                                                                                                                    }
                                                                                                                                                                                    useMlst = setting.R();
                                                                                                                                                                                }
                                                                                                                                                                                else{
                                                                                                                                                                                    skip = !setting.p("ActiveModeIP"); if (!skip){
                                                                                                                                                                                        skip = !setting.n(); if (!skip){
                                                                                                                                                                                            return activeModeIp ?? "";
                                                                                                                                                                                        }
                                                                                                                                                                                        activeModeIp = setting.x();
                                                                                                                                                                                    }
                                                                                                                                                                                    else{
                                                                                                                                                                                        skip = !setting.p("DILocalPort"); if (!skip){
                                                                                                                                                                                            skip = !setting.n(); if (!skip){
                                                                                                                                                                                                return dataLocalPort + "";
                                                                                                                                                                                            }
                                                                                                                                                                                            dataLocalPort = setting.H();
                                                                                                                                                                                        }
                                                                                                                                                                                        else {
                                                                                                                                                                                            skip = !setting.p("VirtualHostName"); if (!skip){
                                                                                                                                                                                                skip = !setting.n(); if (!skip){
                                                                                                                                                                                                    return virtualHostName;
                                                                                                                                                                                                }
                                                                                                                                                                                                virtualHostName = setting.x();
                                                                                                                                                                                            }
                                                                                                                                                                                            else {
                                                                                                                                                                                                skip = !setting.p("AutoSelectDataIP"); if (!skip){
                                                                                                                                                                                                    skip = !setting.n(); if (!skip){
                                                                                                                                                                                                        return autoSelectDataIp ? "True" : "False";
                                                                                                                                                                                                    }
                                                                                                                                                                                                    autoSelectDataIp = setting.R();
                                                                                                                                                                                                }
                                                                                                                                                                                                else{
                                                                                                                                                                                                    // Only a read of RawDirListData returns here. A
                                                                                                                                                                                                    // write goes on to the ApplyFileMaskLocally test and
                                                                                                                                                                                                    // then to base.Ir.
                                                                                                                                                                                                    skip = !setting.p("RawDirListData") || !setting.n(); if (!skip){
                                                                                                                                                                                                        return OXu.sM(foi);
                                                                                                                                                                                                    }
                                                                                                                                                                                                    skip = !setting.p("ApplyFileMaskLocally"); if (!skip){
                                                                                                                                                                                                        skip = !setting.n(); if (!skip){
                                                                                                                                                                                                            return this.applyFileMaskLocally ? "True" : "False";
                                                                                                                                                                                                        }
                                                                                                                                                                                                        this.applyFileMaskLocally = setting.R();
                                                                                                                                                                                                    }
                                                                                                                                                                                                    else{ 
                                                                                                                                                                                                        // Names not handled above go to the base class,
                                                                                                                                                                                                        // which decides both reads and writes.
                                                                                                                                                                                                        return base.Ir(setting);
                                                                                                                                                                                                    }
                                                                                                                                                                                                }
                                                                                                                                                                                            }
                                                                                                                                                                                        }
                                                                                                                                                                                    }
                                                                                                                                                                                }
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every write handled here ends with an empty string.
            return "";
        }

        /// <summary>
        /// After base.YC, a non-empty eex clears eew, so an upload reads that file instead of an
        /// earlier stream.
        /// </summary>
        public override void YC(string fileName){
            base.YC(fileName);
            bool skip = eex.Length == 0; if (!skip){
                eew = null;
            }
        }

        public bool z(){
            bool result = calculatePercentDone;
            return result;
        }

        public void x(bool value){
            calculatePercentDone = value;
        }

        public bool BU(){
            bool result = preserveFileTime;
            return result;
        }

        public void z(bool value){
            preserveFileTime = value;
        }

        private bool IsBlockConnectOnPasv(){
            bool result = blockConnectOnPasv;
            return result;
        }

        private void SetBlockConnectOnPasv(bool value){
            blockConnectOnPasv = value;
        }

        /// <summary>
        /// Applies the value to the data channel, when present, and then to the base, under the
        /// same ebg lock that Execute holds while it runs commands.
        /// </summary>
        public override void IC(int value){
            bool lockTaken = false;
            object lockObject = null;
            try{
                System.Threading.Monitor.Enter(lockObject = ebg, ref lockTaken);
                bool skip = dataChannel == null; if (!skip){
                    dataChannel.IC(value);
                }
                base.IC(value);
            }
            finally{
                bool notLocked = !lockTaken; if (!notLocked){
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Same locking as IC. Precondition: dataChannel is set, as it is from the constructor on.
        /// </summary>
        public override void YM(int value){
            bool lockTaken = false;
            object lockObject = null;
            try{
                System.Threading.Monitor.Enter(lockObject = ebg, ref lockTaken);
                base.YM(value);
                dataChannel.YM(value);
            }
            finally{
                bool notLocked = !lockTaken; if (!notLocked){
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Same locking and precondition as YM, so the base and the data channel get the value
        /// together.
        /// </summary>
        public override void Yu(int value){
            bool lockTaken = false;
            object lockObject = null;
            try{
                System.Threading.Monitor.Enter(lockObject = ebg, ref lockTaken);
                base.Yu(value);
                dataChannel.Yu(value);
            }
            finally{
                bool notLocked = !lockTaken; if (!notLocked){
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Restores user-level settings to defaults and rebuilds the three listing regexes.
        /// Connection-mode flags such as passiveMode, useEpsv and authSsl are reset in Initialize
        /// instead.
        /// </summary>
        private void ResetProperties(){
            // eex is cleared as well, so after Initialize no local file name is left for the next
            // transfer.
            user = password = account = eex = remotePath = remoteFile = "";         
            calculatePercentDone = true;
            preserveFileTime = false;
            useClearCommandChannel = false;
            useClearDataChannel = false;
            stopSslBeforeDisconnecting = false;
            disconnectDataWhenSslComplete = false;
            reuseSslSessionInData = true;
            reuseCommandSslSessionInData = true;
            rawCommand = "";
            startByte = "0";
            ignoredEntries = new string[0];
            ignorableErrors = new string[0];
            multilineBanner = false;
            proxyUser="";
            proxyPassword="";
            proxyType = 0;
            renameTo="";
            responseReceived = false;
            appendToLocalFile = false;
            activeModePortAddress="";
            maxDirEntries=-1;
            fileTimeFormat="M/d/yyyy hh:mm:ss tt";
            activeModeIp="";
            dirEntryFormat=null;
            dirEntryPattern=null;
            dirEntryPatternText="";
            sizeIndex=-1;
            dateIndex=-1;
            nameIndex=-1;
            dirFlagIndex=-1;
            dirFlagValue="";
            unixListRegex = new OXr(@"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})\s+\d*\s+(?:\S+\s+){0,2}\S+\s+(\d+)\s+((?:(?:[ \d]\d\s+[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff])|(?:[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]\s+[ \d]\d)|(?:\d?\d\w\s+[ \d]\d\w))\s+(?:(?:\d\d\d\d\w?)|(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)))\s+(.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
            dosListRegex = new OXr(@"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)\s+(<DIR>|\d+)\s+(.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
            permissionFlagsListRegex = new OXr(@"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
            synchronizeDataEvents = true;
            // A new WAN replaces the list, so a list returned earlier by WU no longer receives
            // entries.
            dirEntries = new WAN();
            useModeZ = false;
            modeZLevel = 7;
            useMlsd = false;
            useMlst = false;
            checkTotalEntry = true;
            multilineText = "";
            virtualHostName="";
            dataLocalPort = 0;
            applyFileMaskLocally = false;
        }

        public void RR(bool value){
            overwrite = value;
        }

        public string BS(){
            string result = dirEntryPatternText;
            return result;
        }

        /// <summary>
        /// Expects "name,size,date,flag[=value]|regex": four comma fields of group numbers before
        /// the first "|", then the pattern. For "4,2,3,1=d|..." the name is group 4, the size group
        /// 2 and the date group 3, and an entry is a directory when group 1 equals "d". Use -1 for
        /// a field the pattern lacks. Non-numeric or missing fields throw. A null or empty pattern
        /// turns custom parsing off but leaves the indexes as they were.
        /// </summary>
        public void Rv(string pattern){            
            bool empty = pattern == null || pattern.Length == 0; if (empty){
                dirEntryPattern = null;
            }
            else{
                int separator = pattern.IndexOf("|", System.StringComparison.Ordinal);
                string[] indexes = OXu.t(OXu.Q(pattern, 0, separator), ",", true);
                nameIndex = int.Parse(indexes[0]); sizeIndex = int.Parse(indexes[1]); dateIndex = int.Parse(indexes[2]);
                string[] dirFlag = OXu.t(indexes[3], "=", true);
                dirFlagIndex = int.Parse(dirFlag[0]); dirFlagValue = "";
                empty = dirFlag.Length <= 1; if (!empty){
                    dirFlagValue = dirFlag[1];
                }
                // The text after "|" becomes the pattern, with the same options as the built-in
                // listing regexes.
                dirEntryPattern = new OXr(OXu.jl(pattern, separator + 1), RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

            }
            // Stored as given, so BS and the DirEntryPattern read return exactly what was set.
            dirEntryPatternText = pattern;
        }

        /// <summary>
        /// These overloads always read the reply after writing. Only a direct SendCommandCore call
        /// with readResponse false leaves the reply to the caller.
        /// </summary>
        private void SendCommand(string command){
            SendCommandCore(command, null, false, true);
        }

        private void SendCommand(string command, string argument){
            SendCommandCore(command, argument, false, true);
        }

        private void SendCommand(string command, string argument, bool singleLine){
            SendCommandCore(command, argument, singleLine, true);
        }

        /// <summary>
        /// Builds "COMMAND argument", logs it at level 0 with any PASS argument masked, clears
        /// responseReceived, hands the line plus CRLF to p and, when readResponse is true, reads
        /// the reply with ReadResponse.
        /// </summary>
        private void SendCommandCore(string command, string argument, bool singleLine, bool readResponse){
            string line = command;
            // A null or empty argument gives the bare command, for example "PASS" with no trailing
            // space.
            bool hasArgument = argument != null && argument.Length > 0; if (hasArgument){
                line = line + " " + argument;
            }
            string logged = line;
            // Masking keeps the length: "PASS abc" is logged as "PASS ***". Only the log text
            // changes; the line passed to p keeps the real argument.
            hasArgument = command.Equals("PASS") && argument != null; if (hasArgument){
                logged = command + " ";
                for (int i = 0; i < argument.Length; i++){
                    logged += "*";
                }
            }
            LV(0, logged);
            // responseReceived goes false before writing, so Execute can tell that a reply is
            // still owed when reading was skipped or failed.
            responseReceived = false; p(line + "\r\n");
            bool skip = !readResponse; if (!skip){
                ReadResponse(singleLine);
            }
        }

        protected internal override string WP(byte[] value, int startIndex, int count){
            string result = ((VPJ)this).f.S(value, startIndex, count); return result;
        }

        /// <summary>
        /// Errors in the reply are thrown to the caller.
        /// </summary>
        private void ReadResponse(bool singleLine){
            ReadResponse(singleLine, true);
        }

        /// <summary>
        /// Loops until y says the reply is finished. Each pass calls XB() and logs u at level 1. A
        /// line with "-" at index 3 opens a multi-line reply: its three digits are kept, and the
        /// following lines go into multilineText until one starts with those digits and then a
        /// space or character 0. Only that closing line, or a single-line reply, reaches y. With
        /// singleLine false, a 1xx reply keeps the loop going for the final reply. A WXX from y
        /// ends the loop and is rethrown only when throwOnError is true.
        /// </summary>
        private void ReadResponse(bool singleLine, bool throwOnError){
            char[] code = new char[5]; bool done = false;
            WXX error = null;
            while (!done){
                // Empty lines are skipped without ending the loop.
                XB(); LV(1, u); bool skip = u.Length == 0; if (skip){
                    continue;
                }
                skip = code[0] != '\0'; if (!skip){
                    skip = u.Length <= 3 || u[3] != '-';
                    if (!skip){
                        // For "150-Opening", code becomes "150 " and multilineText is reset. The
                        // opening line itself is not stored.
                        code[0] = u[0]; code[1] = u[1]; code[2] = u[2]; code[3] = ' '; code[4] = '\0'; multilineText = "";
                        continue;
                    }
                }
                else {
                    // "150 Done" closes a reply opened by "150-". A line such as "150-more", or
                    // text without the code, is added to multilineText instead.
                    skip = code[0] == u[0] && code[1] == u[1] && code[2] == u[2] && (u[3] == 0 || code[3] == u[3]);
                    if (!skip){
                        multilineText = multilineText + u + "\r\n"; 
                        continue;
                    }
                    // Clearing code[0] lets the next line open a new reply, for example the 226
                    // that follows a 150.
                    code[0] = '\0';
                }
                try{
                    done = y(singleLine, throwOnError); 
                }
                catch (WXX e){
                    error = e;
                    done = true;
                }
            }
            // Set even when y threw, so Execute does not try to read the same reply again.
            responseReceived = true;
            bool rethrow = throwOnError && error != null; if (rethrow){
                throw error;
            }
        }

        /// <summary>
        /// Classifies u by its first digit and returns whether reading should stop. 1xx calls
        /// dataChannel.i() and stops only when acceptPreliminary is true. 2xx and 3xx stop. 4xx and
        /// 5xx first loop on dataChannel.Yu() while qb() is true, call w(false, false), call c(0)
        /// when the data channel's XD() is false, and then throw 141 unless throwOnError is false
        /// or the code is in ignorableErrors. Any other first digit throws 141 when throwOnError is
        /// set.
        /// </summary>
        public bool y(bool acceptPreliminary, bool throwOnError){
            string code; bool done;
            switch (u[0]){
                case '1':
                    dataChannel.i();
                    done = acceptPreliminary;
                    break;
                case '2':
                case '3':
                    done = true;
                    break;
                case '4':
                case '5':
                    while (dataChannel.qb()){
                        dataChannel.Yu();
                    }
                    dataChannel.w(false, false);
                    bool connected = dataChannel.XD(); if (!connected){
                        dataChannel.c(0);
                    }
                    // Example: with ignorableErrors set to {"550"}, a "550 No such file" reply
                    // ends the read without an exception, as if the command had completed.
                    code = OXu.Q(u, 0, 3);
                    bool ignorable = OXu.jG(ignorableErrors, code); if (ignorable){
                        throwOnError = false;
                    }
                    if (throwOnError){
                        throw new WXX(141, "FTP protocol error: " + u);
                    }
                    done = true;
                    break;
                default:
                    if (throwOnError){
                        throw new WXX(141, "Unexpected server response: " + u);
                    }
                    done = true;
                    break;
            }
            return done;

        }

        public void RP(string value){
            user = value ?? "";
        }

        public void RE(string value){
            password = value ?? "";
        }

        public void RT(string value){
            account = value ?? "";
        }

        /// <summary>
        /// Stores the remote directory and, when XD() is true, changes to it at once through action
        /// 16. Throws 143 while another action runs. A null path becomes "", which action 16 sends
        /// as a bare CWD.
        /// </summary>
        public void RG(string path){
            bool busy = currentAction != 0; if (busy){
                throw new WXX(143, "Busy performing current action.");
            }
            busy = path == null; if (busy){
                path = "";
            }
            remotePath = path;
            busy = XD(); if (busy){
                Execute(16);
            }
        }

        /// <summary>
        /// When XD() is true, sends PWD and takes the text between the first two double quotes of
        /// u. For 257 "/home/docs" is current, start is 5 and end is 15, which gives /home/docs.
        /// When XD() is false, it returns the stored remotePath without asking the server.
        /// </summary>
        public string Be(){
            bool skip = !XD(); if (!skip){
                remotePath = "";
                SendCommand("PWD");
                int start = 0;
                while (start < u.Length){
                    // start is advanced past each character before the test breaks, so after the
                    // loop it points at the first character inside the quotes.
                    skip = u[start++] != '"'; if (!skip){
                        break;
                    }
                }
                int end = start;
                while (end < u.Length){
                    skip = u[end] != '"'; if (!skip){
                        break;
                    }
                    end++;
                }
                remotePath = OXu.Q(u, start, end);
            }
            string result = remotePath;
            return result;
        }

        public void RM(string value){
            remoteFile = value ?? "";
        }

        public string BR(){
            string result = remoteFile;
            return result;
        }

        public void RS(bool value){
            passiveMode = value;
        }

        public void RU(int value){
            bool skip = !XD(); if (!skip){
                skip = value != 1; if (!skip){
                    Execute(14);
                }
                else{
                    skip = value != 2; if (!skip){
                        Execute(15);
                    }
                }
            }
            fnb = value;
        }

        /// <summary>
        /// Sends MODE Z (action 20) or MODE S (action 21) when XD() is true, then records the
        /// choice for later logins and data connections.
        /// </summary>
        public void RL(bool value){
            bool skip = !XD(); if (!skip){
                Execute(value ? 20 : 21);
            }
            useModeZ = value;
        }

        public bool Bv(){
            bool result = useModeZ;
            return result;
        }

        /// <summary>
        /// The level is stored before action 22, so OPTS carries the new value.
        /// </summary>
        public void Rj(int value){
            modeZLevel = value;
            bool skip = !XD(); if (!skip){
                Execute(22);
            }
        }

        public int Bt(){
            int result = modeZLevel;
            return result;
        }

        /// <summary>
        /// When l() is non-empty, passes dataChannel's S a value built from l() with the data port
        /// and OXZ.Q() inserted before the extension. In passive mode the port comes from the
        /// argument; in active mode it comes from the PORT or EPRT text, where a PORT argument
        /// ending ",195,80" gives 195*256+80 = 50000. If l() is "trace.txt", the data channel gets
        /// "trace_50000_" + OXZ.Q() + ".txt". A malformed argument returns without setting
        /// anything.
        /// </summary>
        private void SetDataLogFile(int port, string portArgument, bool extended){
            bool skip = ((VPJ)this).l().Length <= 0; if (!skip){
                skip = OXu.jH(portArgument); if (!skip){
                    skip = !extended; if (!skip){
                        // EPRT text such as "|1|<address>|50000|" has its port read from the
                        // fourth field.
                        string[] parts = OXu.n(portArgument, "|", true, true);
                        skip = parts.Length < 4; if (skip){
                            return;
                        }
                        try{
                            port = int.Parse(parts[3]);
                        }
                        catch (FormatException){ return; }
                    }
                    else {
                        string[] parts = OXu.t(portArgument, ",", true);
                        skip = parts.Length < 6; if (skip){
                            return;
                        }
                        try{
                            for (int i = 0; i < 2; i++){
                                // Starting from the 0 the caller passes, two rounds give
                                // p1*256+p2.
                                port *= 256;
                                port += int.Parse(parts[4 + i]);
                            }
                        }
                        catch (FormatException){ return; }
                    }
                }
                int dot = ((VPJ)this).l().LastIndexOf(".", System.StringComparison.Ordinal);
                // With no dot after index 0, the port and OXZ.Q() are appended at the end.
                skip = dot <= 0; if (!skip){
                    ((VPJ)dataChannel).S(OXu.Q(((VPJ)this).l(), 0, dot) + "_" + port + "_" + OXZ.Q() + OXu.jl(((VPJ)this).l(), dot));
                }
                else{
                    ((VPJ)dataChannel).S(((VPJ)this).l() + "_" + port + "_" + OXZ.Q());
                }
            }
        }

        /// <summary>
        /// Prepares dataChannel for one transfer. It either asks for a passive endpoint with EPSV
        /// or PASV and connects to it, or sends PORT or EPRT for active mode. It waits until
        /// dataChannel.Nm() is true, copies this object's SSL settings unless br() is 3 or
        /// useClearDataChannel is true, then applies the extended-mode, local-address, MODE Z,
        /// local-port and IC settings. Callers set dataChannel.c to the transfer kind first. Any
        /// exception resets the data channel with c(0) and is rethrown as WXX.
        /// </summary>
        private void OpenDataConnection(){
            dataChannel.wQ("");
            dataChannel.w(false, false);
            // Loops until Nm() is true, calling Yu() and If(20) on each round.
            while (!dataChannel.Nm()){
                Yu();
                dataChannel.If(20);
            }
            dataChannel.Yq();
            // km(3) when br() is 3 or the data channel is clear. Otherwise km(2), plus the control
            // connection's SSL configuration, so both connections use the same certificates, flags
            // and algorithms.
            bool skip = br() != 3 && !useClearDataChannel; if (!skip){
                dataChannel.km(3);
            }
            else{
                dataChannel.km(2);
                dataChannel.wP(fm());
                dataChannel.wB(gl());
                dataChannel.wf(Eb());
                dataChannel.IX(gv());
                dataChannel.wo(gK());
                dataChannel.ww(fv());
                dataChannel.ko(this);
                dataChannel.Ir("SSLSecurityFlags=" + Ir("SSLSecurityFlags"));
                dataChannel.Ir("SSLAlgorithmList=" + Ir("SSLAlgorithmList"));
                dataChannel.S(bA());
                dataChannel.c(bf());
                dataChannel.Im(bu());
                dataChannel.IQ(bJ());
                dataChannel.IS(bK());
                ((VPV)dataChannel).o(base.v());
                dataChannel.rl(bP());
                dataChannel.rm(bX());
            }
            dataChannel.kS(true);
            dataChannel.m(bO());
            bool extendedPassive = useEpsv; bool extendedPort = useEprt;
            // When bT() is true, the extended forms are used whatever useEpsv and useEprt say.
            skip = !bT(); if (!skip){
                extendedPassive = extendedPort = true;
                dataChannel.ry(true);
            }
            // When OXu.jH(ecc) is false, dataChannel.YD gets YZ().
            skip = OXu.jH(this.ecc); if (!skip){
                dataChannel.YD(YZ());
            }
            dataChannel.c(useModeZ, modeZLevel);
            dataChannel.YJ(this.dataLocalPort);
            dataChannel.IC(YA());
            int port = 0;
            string address = "";
            try{
                skip = !passiveMode; if (!skip){
                    if (extendedPassive){
                        SendCommand("EPSV");
                    }
                    else {
                        SendCommand("PASV");
                    }
                    // Only 22x replies (227 for PASV, 229 for EPSV) are parsed. Any other reply is
                    // reported through q with 141, and no connection is made.
                    skip = u[0] != '2' || u[1] != '2'; if (!skip){
                        // A clone of ecl, when ecl is set, goes to dataChannel.wm. If Clone
                        // throws, nothing is passed.
                        skip = ecl != null; if (!skip){
                            dataChannel.wm(null);
                        }
                        else{
                            try{
                                dataChannel.wm((WEC)ecl.Clone());
                            }
                            catch (System.Exception){
                            }
                        }
                        // Without "(", IndexOf returns -1 and start becomes 0. For PASV, start is
                        // then moved to 4, past the reply code.
                        int start = u.IndexOf("(", System.StringComparison.Ordinal) + 1;
                        int end = u.IndexOf(")", start, System.StringComparison.Ordinal);
                        skip = extendedPassive; if (!skip){
                            skip = start != 0; if (!skip){
                                start = 4;
                            }
                            skip = end != -1; if (!skip){
                                end = u.Length;
                            }
                            // Non-digits at both ends are trimmed, so a PASV reply without
                            // parentheses, or one ending in ".", still yields the six numbers.
                            while (start < u.Length && !char.IsDigit(u[start])){
                                ++start;
                            }
                            while (end > start && !char.IsDigit(u[end - 1])){
                                --end;
                            }
                        }
                        string reply = OXu.Q(u, start, end);
                        string[] parts;
                        skip = !extendedPassive; if (!skip){
                            // The EPSV text between parentheses has the form "|||port|". An empty
                            // second field means the port is on the control host Xg(); otherwise
                            // that field is used as the address.
                            parts = OXu.n(reply, "|", true, true);
                            skip = parts.Length < 4; if (skip){
                                string message = "FTP protocol error: invalid server response to EPSV command.";
                                throw new WXX(141, message);
                            }
                            skip = parts[1].Length > 0; if (!skip){
                                address = Xg();
                            }
                            else {
                                address = parts[2];
                            }
                            try{
                                port = int.Parse(parts[3]);
                            }
                            catch (FormatException e){
                                string message = "FTP protocol error: cannot parse port (" + WXX.gJC(e) + ").";
                                throw new WXX(141, message);
                            }
                        }
                        else {
                            // PASV gives six numbers: four address octets and two port bytes. A
                            // reply ending ",195,80)" gives port 195*256+80 = 50000. Fewer than
                            // six numbers, or a non-numeric port byte, throws 141.
                            parts = OXu.t(reply, ",", true);
                            skip = parts.Length < 6; if (skip){
                                string message = "FTP protocol error: invalid server response to PASV command.";
                                throw new WXX(141, message);
                            }
                            try{
                                for (int i = 0; i < 2; i++){
                                    port *= 256;
                                    port += int.Parse(parts[4 + i]);
                                }
                            }
                            catch (FormatException e){
                                string message = "FTP protocol error: cannot parse port (" + WXX.gJC(e) + ").";
                                throw new WXX(141, message);
                            }
                            // autoSelectDataIp takes precedence: SelectPassiveAddress picks
                            // between the control host and the reply address. Only when
                            // autoSelectDataIp is off does useRemoteHostForPassive choose Xg()
                            // over the reply address.
                            skip = !autoSelectDataIp; if (!skip){
                                address = SelectPassiveAddress(Xg(), OXu.p(".", parts, 0, 4));
                            }
                            else {
                                skip = !useRemoteHostForPassive; if (!skip){
                                    address = Xg();
                                }
                                else{
                                    address = OXu.p(".", parts, 0, 4);
                                }
                            }
                        }
                        // When dataChannel.bm() and v() are both true, and the chosen address
                        // equals NK() while Xg() does not, Xg() is passed to dataChannel.wQ.
                        skip = !dataChannel.bm() || !v(); if (!skip){
                            skip = !address.Equals(NK()) || Xg().Equals(NK()); if (!skip){
                                dataChannel.wQ(this.Xg());
                            }
                        }
                        dataChannel.YV(address);
                        dataChannel.wS(port);
                        SetDataLogFile(port, null, false);
                        // If dataChannel.v() throws a WXX, the error is reported through q, and
                        // the call is retried once after YD("") clears the local address, as the
                        // reported message describes.
                        try{
                            dataChannel.v();
                        }
                        catch (WXX e){
                            this.q(e.gVg(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
                            dataChannel.YD("");
                            dataChannel.v();
                        }
                        // With blockConnectOnPasv, the method returns only after dataChannel.XD()
                        // is true, calling Yu() in between.
                        skip = !blockConnectOnPasv; if (!skip){
                            while (!dataChannel.XD()) {Yu();}
                        }
                    }
                    else {
                        q(141, "Unexpected server reply.");
                    }
                }
                else {
                    // Active mode. Without activeModePortAddress, the port comes from
                    // dataChannel.Xs(), and the address comes from activeModeIp or, when that is
                    // empty, from dataChannel.YZ().
                    dataChannel.ZJ(true);
                    string portArgument = activeModePortAddress; skip = portArgument != null && portArgument.Length != 0; if (!skip){
                        port = dataChannel.Xs();
                        address = OXu.jH(activeModeIp) ? dataChannel.YZ() : activeModeIp;
                        skip = !extendedPort; object[] items;
                        if (!skip){
                            // Protocol 1 is sent unless bT() is true, which selects 2 and cuts any
                            // "%" zone suffix from the address.
                            int protocol = 1; skip = !bT(); if (!skip){
                                protocol = 2;
                                int zone = address.IndexOf("%", System.StringComparison.Ordinal);
                                skip = zone <= -1; if (!skip){
                                    address = OXu.Q(address, 0, zone);
                                }
                            }
                            items = new object[] {"|", protocol, "|", address, "|", port, "|"};
                            portArgument = string.Concat(items);
                        }
                        else{
                            string[] octets = OXu.t(address, ".", true);
                            // PORT text is the address octets joined by commas, then the port as
                            // two bytes: port 50000 adds ",195,80" after the octets.
                            items = new object[] {OXu.z(",", octets),",",port / 256,",",port % 256}; portArgument = string.Concat(items);
                        }
                    }
                    // The log name is derived from the final argument, whether it was built here
                    // or taken as is from activeModePortAddress.
                    SetDataLogFile(0, portArgument, extendedPort); 
                    skip = !extendedPort; if (!skip){
                        SendCommand("EPRT", portArgument);
                    }
                    else {
                        SendCommand("PORT", portArgument);
                    }
                }
            }
            catch (System.Exception e){
                // c(0), the same value Execute sets when an action ends, is applied before the
                // exception leaves.
                dataChannel.c(0);
                throw new WXX(e);
            }
        }

        /// <summary>
        /// After each base wait, the side whose OXN.H() is O calls eventQueue.U() while
        /// eventQueue.m() is false. This is how events queued by M, WC, L and c are delivered.
        /// </summary>
        internal override void If(int timeout){
            try {
                base.If(timeout);
            }
            finally {
                // Placed in finally, so the queue is run even when base.If throws.
                bool skip = (object)OXN.H() != (object)((VPJ)this).O || eventQueue.m(); if (!skip){
                    eventQueue.U();
                }
            }
        }

        /// <summary>
        /// Holds ebg and calls OXN.U(ebg, 20) until eventQueue.m() is true, with OXN.v(ebg) before
        /// and after the loop. The posting thread returns only once the queue reports done.
        /// </summary>
        private void WaitForEventDispatch(){
            object lockObject = null;
            bool lockTaken = false;
            try{
                System.Threading.Monitor.Enter(lockObject = ebg, ref lockTaken);
                OXN.v(ebg);
                while (!eventQueue.m()){
                    OXN.U(ebg, 20);
                }
                OXN.v(ebg);
            }
            finally{
                bool notLocked = !lockTaken; if (!notLocked){
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Returns replyAddress only when it differs from host and is not a private IPv4 address,
        /// that is first octet 10, first octet 172 with second 16 to 31, or first octet 192 with
        /// second 168. Otherwise it returns host. For example, first octet 172 with second 20 gives
        /// host, while 172 with 40 gives replyAddress, so a server that reports a private address
        /// is reached through the control host.
        /// </summary>
        private string SelectPassiveAddress(string host, string replyAddress){
            bool skip = !host.Equals(replyAddress); if (!skip){
                return host;
            }
            string[] octets = OXu.t(replyAddress, ".", true);
            int first = OXu.sn(octets[0]), second = OXu.sn(octets[1]);
            bool isPrivate = first == 10 || first == 172 && second > 15 && second < 32 || first == 192 && second == 168;

            if (isPrivate){
                return host;
            }
            return replyAddress;
        }

        internal override void Yf(){
            eec = 3;
        }

        /// <summary>
        /// Runs right after the control connection opens, from YX and YW. br() 0 on port 21 is
        /// handled as 2. br() 0 on another port, and br() 1, call fb() before the greeting. br() 2
        /// reads the greeting, sends AUTH SSL or AUTH TLS and calls fb(); with TLS it also sends
        /// HOST, logs in, and sends PBSZ 0 and PROT P unless the data channel is clear. br() 3 does
        /// none of this. The greeting is read afterwards if it was not read yet, and HOST is sent
        /// if it was not sent and virtualHostName is set.
        /// </summary>
        private void NegotiateSecurity(){
            Xu();
            bool greetingRead = false;
            bool hostSent = false;
            bool skip;
            switch (br()){
                case 0:
                    skip = Nv() == 21; if (skip){
                        // This makes br() 0 on port 21 send AUTH after the greeting on the plain
                        // connection.
                        goto case 2;
                    }
                    fb();
                    break;
                case 2:
                    ReadResponse(false);
                    greetingRead = true;
                    SendCommand("AUTH", authSsl ? "SSL" : "TLS");
                    fb();
                    // On AUTH TLS, HOST goes before Login here, and hostSent keeps the check at
                    // the end from sending it a second time.
                    skip = authSsl; if (!skip){
                        skip = OXu.jH(this.virtualHostName); if (!skip){
                            SendCommand("HOST", this.virtualHostName);
                            hostSent = true;
                        }
                        Login();
                        // PROT P follows login on this path, so action 2 later sends it only for
                        // the implicit cases.
                        skip = useClearDataChannel; if (!skip){
                            SendCommand("PBSZ 0");
                            SendCommand("PROT P");
                        }
                    }
                    break;
                case 1:
                    fb();
                    break;
                case 3:
                    break;
            }
            // In cases 0, 1 and 3 the greeting is read here, after any fb() call.
            skip = greetingRead; if (!skip){
                ReadResponse(false);
            }
            skip = hostSent || OXu.jH(this.virtualHostName); if (!skip){
                SendCommand("HOST", this.virtualHostName);
            }
        }

        /// <summary>
        /// Sends USER, PASS, the proxy USER and PASS, and ACCT as configured, then sets loggedIn.
        /// The first USER reply is read by hand: lines are taken until u is non-empty and, with
        /// multilineBanner, starts with a digit. A "220-" line there means the banner continued, so
        /// USER is sent again with proxyUser or the part of user before "@". A line with "-" at
        /// index 3 goes on through ReadResponse. Any other line is checked with y(true, true).
        /// </summary>
        private void Login(){
            bool skip = user.Length <= 0; if (!skip){
                SendCommandCore("USER", user, false, false);
                do{
                    XB();
                    YO(false);
                    LV(1, u);
                    skip = u.Length == 0 || multilineBanner && !char.IsDigit(u[0]);
                }
                while (skip);
                // With user "name@host" and no proxyUser, the second USER sends "name".
                skip = !u.StartsWith("220-", System.StringComparison.Ordinal); if (!skip){
                    string login = proxyUser;
                    skip = login.Length != 0; if (!skip){
                        int at = user.IndexOf("@", System.StringComparison.Ordinal);
                        skip = at <= -1; if (!skip){
                            login = OXu.Q(user, 0, at);
                        }
                        else{
                            login = user;
                        }
                    }
                    SendCommandCore("USER", login, false, true);
                }
                else {
                    skip = u[3] != '-'; if (!skip){
                        ReadResponse(false);
                    }
                    else {
                        responseReceived = true;
                        y(true, true);
                    }
                }
            }
            // PASS is sent when a password is set or the server answered 331, so an empty password
            // still goes out as a bare "PASS" after a 331 reply.
            skip = password.Length <= 0 && !u.StartsWith("331", System.StringComparison.Ordinal); if (!skip){
                SendCommand("PASS", password);
            }
            // Proxy type 1 adds a second USER and PASS pair with the proxy credentials after the
            // main login.
            skip = proxyType != 1 || proxyUser.Length <= 0; if (!skip){
                SendCommandCore("USER", proxyUser, false, true);
                skip = proxyPassword.Length <= 0; if (!skip){
                    SendCommand("PASS", proxyPassword);
                }
            }
            skip = account.Length <= 0; if (!skip){
                SendCommand("ACCT", account);
            }
            // Reached only when no command threw. It is also set when user is empty and no USER
            // was sent.
            loggedIn = true;
        }

        /// <summary>
        /// With connect true, connects and negotiates only when XD() is false. With false,
        /// base.YW(false) runs and the data channel then gets w(false, false).
        /// </summary>
        override public void YW(bool connect){
            bool skip = !connect; if (!skip){
                skip = XD(); if (!skip){
                    LV(2, "Connecting to FTP server at " + Xg() + ":" + Nv() + ".");
                    YE(true);
                    NegotiateSecurity();
                }
            }
            else{
                base.YW(connect);
                dataChannel.w(false, false);
            }
        }

        /// <summary>
        /// Action 0 cancels whatever Execute is running. With nothing running, it returns at once.
        /// </summary>
        override internal void YL(){
            Execute(0);
        }

        /// <summary>
        /// Runs one action. Under the ebg lock it first deals with a running action: 0 and 1
        /// interrupt it, where 1 also writes four bytes, sends ABOR and waits for currentAction to
        /// drop to 0, and any other number throws 143. With nothing running, 0 and 1 return and 24
        /// reinitialises. Otherwise it runs action 2 first when XD() is false, sets currentAction,
        /// runs the command switch under the lock, then drains the data channel, closes streams it
        /// owns, preserves file times, reads any reply still owed and resets state. The first error
        /// found is passed to IN at the end.
        /// </summary>
        private void Execute(int action){
            object lockObject = null;
            bool lockTaken = false; bool skip;
            try{
                System.Threading.Monitor.Enter(lockObject = ebg, ref lockTaken);
                skip = currentAction != 0; if (skip){
                    skip = action == 1 || action == 0; if (!skip){
                        throw new WXX(143, "Busy performing current action.");
                    }
                    bool waitForIdle = action == 1; bool aborted = false;
                    skip = action != 1; if (!skip){
                        try{
                            // These bytes are written with Pl(true) before ABOR. The ABOR reply is
                            // not read here.
                            byte[] interrupt = new byte[] {
                                        255,
                                        244,
                                        255,
                                        242
                                };
                            Pl(true);
                            wV(interrupt);
                            SendCommandCore("ABOR", null, false, false);
                            aborted = true;
                        }
                        catch (WXX e){
                            // If writing fails, the failure is reported with 141 and the request
                            // falls back to action 0. The wait below still applies.
                            q(141, "Failed to send ABOR command: " + WXX.gJC(e));
                            action = 0;
                        }
                    }
                    // Action 0, or a failed abort, calls base.YL and w(false, false) on the data
                    // channel instead of sending ABOR.
                    skip = action != 0; if (!skip){
                        base.YL();
                        dataChannel.w(false, false);
                    }
                    skip = !waitForIdle; if (!skip){
                        OXN.v(ebg);
                        // Waits for the running action to reset currentAction. The limit is M * B
                        // when M is positive and 10000 otherwise; after it, 201 "Timeout." is
                        // thrown.
                        WAC deadline = new WAC().bA(((VPJ)this).M > 0 ? ((VPJ)this).M * ((VPJ)this).B : 10000);
                        while (currentAction != 0){ 
                            skip = deadline.bg(WAC.o()) >= 0; if (!skip){
                                throw new WXX(201, "Timeout.");
                            }
                            OXN.U(ebg, 20);
                        }
                    }
                    // The ABOR reply is read only after the running action has reset
                    // currentAction.
                    skip = !aborted; if (!skip){
                        ReadResponse(false);
                    }
                    return;
                }
                // With nothing running, actions 0 and 1 have nothing to cancel and return.
                skip = action != 0 && action != 1; if (!skip){
                    return;
                }
                // Action 24 needs an idle object with XD() false, and throws 143 otherwise.
                skip = action != 24; if (!skip){
                    skip = !XD(); if (!skip){
                        throw new WXX(143, "Busy performing current action.");
                    }
                    Initialize();
                    return;
                }
                Yq();
            }
            finally{
                skip = !lockTaken; if (!skip){
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            // Outside the lock, any action other than 2 and 3 first runs action 2 when XD() is
            // false, so commands such as DELE connect and log in on demand.
            skip = XD();if (!skip){
                switch (action){
                    case 2:
                    case 3:
                        break;

                    default:
                        Execute(2);
                        break;
                }
            }
            // currentAction is set only after that connect step, because the nested action 2
            // resets it to 0 when it returns.
            currentAction = action; WAI uploadStream = null; WAI downloadStream = null; Ohg localFile = null;
            // A non-empty eex becomes the local file for transfers. Otherwise the stream fields
            // eey and eew are used.
            skip = eex.Length <= 0; if (!skip){
                localFile = new Ohg(eex);
            }
            // ownsStreams starts from base.P and becomes true when this method opens a file stream
            // itself. At the end, streams are closed only when it is true, so caller streams are
            // closed only when base.P is true.
            bool ownsStreams = base.P; long startPosition = 0L;
            try{
                // startByte "1024" makes startPosition 1024. An empty value keeps 0. Text that is
                // not a number throws 202.
                skip = startByte == null || startByte.Length <= 0; if (!skip){
                    startPosition = long.Parse(startByte);
                }
            }
            catch (FormatException e){
                string message = "Invalid StartByte: " + WXX.gJC(e);
                throw new WXX(202, message);
            }
            dataChannel.S(startPosition); WXX error = null;
            try{
                bool actionLockTaken = false;
                try{
                    System.Threading.Monitor.Enter(lockObject = ebg, ref actionLockTaken);
                    switch (action){
                        case 2:
                            // loggedIn is cleared so that Login runs unless NegotiateSecurity
                            // already logged in on the AUTH TLS path.
                            loggedIn = false;
                            YW(true);
                            skip = loggedIn; if (!skip){
                                Login();
                            }
                            // A clear data channel gets PBSZ 0 and PROT C. Otherwise PROT P is
                            // sent here only when useProtWhenImplicit is true and br() is 1, or
                            // br() is 0 on a port other than 21; the AUTH path has already sent
                            // it.
                            skip = !useClearDataChannel; if (!skip){
                                SendCommand("PBSZ 0");
                                SendCommand("PROT C");
                            }
                            else {
                                skip = !useProtWhenImplicit || br() != 1 && (br() != 0 || Nv() == 21); if (!skip){
                                    SendCommand("PBSZ 0");
                                    SendCommand("PROT P");
                                }
                            }
                            // CCC comes only after login and PROT. SendCommand reads its reply
                            // before Am() is called.
                            skip = !useClearCommandChannel; if (!skip){
                                SendCommand("CCC");
                                Am();
                            }
                            // The TYPE chosen through RU before connecting is applied here. fnb 0
                            // sends none.
                            skip = fnb != 1; if (!skip){
                                SendCommand("TYPE", "A");
                            }
                            else {
                                skip = fnb != 2; if (!skip){
                                    SendCommand("TYPE", "I");
                                }
                            }
                            skip = !useModeZ; if (!skip){
                                SendCommand("MODE", "Z");
                                SendCommand("OPTS MODE Z LEVEL", modeZLevel + "");
                            }
                            // A non-empty remotePath falls into case 16, so a directory set before
                            // connecting takes effect right after login.
                            skip = !(remotePath.Length == 0); if (skip){
                                goto case 16;
                            }
                            break;

                        case 16:
                            // ".." maps to CDUP. Anything else, including "", is sent with CWD.
                            // dirEntries is cleared on every directory change.
                            skip = !remotePath.Equals(".."); if (!skip){
                                SendCommand("CDUP");
                            }
                            else{
                                SendCommand("CWD", remotePath);
                            }
                            dirEntries.Clear();
                            break;

                        // A failed QUIT is passed to IN and does not stop the disconnect: the
                        // finally block always runs YW(false), with Am() first when
                        // stopSslBeforeDisconnecting is true and eea is 3. Error 301 is also
                        // logged as a forced disconnection.
                        case 3:
                            skip = !XD(); if (!skip){
                                try{
                                    try{
                                        SendCommand("QUIT");
                                    }
                                    catch (WXX e){
                                        skip = e.gVg() != 301; if (!skip){
                                            LV(2, "Forcing disconnection from FTP server.");
                                        }
                                        IN(e);
                                    }
                                }
                                finally{
                                    skip = !stopSslBeforeDisconnecting || eea != 3; if (!skip){
                                        Am();
                                    }
                                    YW(false);
                                }
                            }
                            break;

                        case 4:
                            // An existing local file with overwrite false is refused, unless
                            // appendToLocalFile is true.
                            skip = overwrite || localFile == null || !localFile.m() || appendToLocalFile; 
                            if (!skip){
                                throw new WXX(148, "LocalFile already exists and Overwrite is False.");
                            }
                            // A download needs a non-empty remoteFile; otherwise it throws 146
                            // before any command is sent.
                            skip = remoteFile != null && remoteFile.Length != 0; if (!skip){
                                throw new WXX(146, "Please specify a remote file for download.");
                            }
                            // With no local file name, the stream in eey is used, and it is closed
                            // at the end only when base.P is true. With a file, a StartByte above
                            // 0 or appendToLocalFile requires the file to exist, and either one
                            // makes OhC open it with true.
                            skip = localFile != null; if (!skip){
                                downloadStream = eey;
                            }
                            else {
                                skip = startPosition <= 0L || localFile.m(); if (!skip){
                                    throw new WXX(145, "Local file does not exist and StartByte > 0");
                                }
                                skip = !appendToLocalFile || localFile.m(); if (!skip){
                                    throw new WXX(145, "Local file does not exist and AppendToLocalFile=True");
                                }
                                downloadStream = new OhE(new OhC(localFile, startPosition > 0L || appendToLocalFile));
                                ownsStreams = true;
                            }
                            // efb[1].A holds the expected download size for percentages. It stays
                            // 0 when percentages are off or SIZE fails; a "213 1048576" reply
                            // gives 1048576.
                            efb[1].A = 0L;
                            skip = !calculatePercentDone; if (!skip){
                                try{
                                    SendCommand("SIZE", remoteFile);
                                    efb[1].A = long.Parse(OXu.jl(u, 4));
                                }
                                catch (WXX) {
                                }
                            }
                            // c(3) when a download stream is set, c(1) when eey was null.
                            dataChannel.c(downloadStream != null ? 3 : 1);
                            OpenDataConnection();
                            dataChannel.w(downloadStream);
                            // REST is sent only for a start byte other than "0", and it goes
                            // before RETR because it applies to the next transfer command.
                            skip = startByte.Length > 0 && !startByte.Equals("0"); if (skip){
                                SendCommand("REST", startByte);
                            }
                            SendCommand("RETR", remoteFile);
                            // After RETR returns, loops on Yu() until dataChannel.F() is non-zero.
                            while (dataChannel.F() == 0){
                                Yu();
                            }
                            break;

                        case 5:
                        case 12:
                            // STOR (5) and APPE (12) need remoteFile. STOU (13) skips this check.
                            skip = remoteFile != null && remoteFile.Length != 0; if (!skip){
                                throw new WXX(146, "Please specify a remote file for upload.");
                            }
                            goto case 13;

                        case 13:
                            // An upload needs a local file name or eew. When eew is set, it is
                            // used instead of the file.
                            skip = localFile != null || eew != null; if (!skip){
                                throw new WXX(145, "Please specify a local file for upload.");
                            }
                            uploadStream = eew;
                            efb[1].A = 0L;
                            skip = uploadStream != null; if (!skip){
                                uploadStream = new Ohq(new OhP(localFile));
                                ownsStreams = true;
                                skip = !calculatePercentDone; if (!skip){
                                    // efb[0].A gets the upload size for percentages: the file
                                    // length, or eew.gsV() for a stream. An IOException from gsV
                                    // leaves the value unchanged.
                                    efb[0].A = localFile.S();
                                }
                            }
                            else {
                                skip = !calculatePercentDone; if (!skip){
                                    try{
                                        efb[0].A = eew.gsV();
                                    }
                                    catch (System.IO.IOException){ }
                                }
                            }
                            // A positive StartByte moves the upload stream with hC, to match the
                            // offset sent with REST.
                            skip = startPosition == 0L; if (!skip){
                                uploadStream.hC(startPosition);
                            }
                            dataChannel.c(2);
                            OpenDataConnection();
                            dataChannel.l(uploadStream);
                            skip = startByte.Length > 0 && !startByte.Equals("0"); if (skip){
                                SendCommand("REST", startByte);
                            }
                            // The action number picks the command: 5 sends STOR, 12 sends APPE and
                            // 13 sends STOU.
                            switch (action){
                                case 5:
                                    SendCommand("STOR", remoteFile);
                                    break;

                                case 12:
                                    SendCommand("APPE", remoteFile);
                                    break;

                                case 13:
                                    SendCommand("STOU", remoteFile);
                                    break;
                            }
                            while (dataChannel.F() == 0){
                                Yu();
                            }
                            break;

                        case 6:
                            SendCommand("DELE", remoteFile);
                            break;

                        // A refused RNFR throws from y, so RNTO is never sent after it.
                        case 7:
                            SendCommand("RNFR", remoteFile);
                            SendCommand("RNTO", renameTo);
                            break;

                        case 8:
                            dirEntries.Clear();
                            // MLST is used only with useMlst true and useMlsd false. Its facts
                            // arrive in the control reply, so multilineText without its leading
                            // space and final CRLF goes to p as format 6, and no data connection
                            // is opened.
                            skip = !useMlst || useMlsd; if (!skip){
                                SendCommand("MLST", this.applyFileMaskLocally ? "" : remoteFile);
                                skip = multilineText.Length <= 3 || multilineText[0] != ' '; if (!skip){
                                    p(OXu.Q(multilineText, 1, multilineText.Length - "\r\n".Length), 6);
                                }
                            }
                            else{
                                // Otherwise a data connection of kind 6 (MLSD) or 4 (NLST) is
                                // opened. The values 4, 5 and 6 given to dataChannel.c match the
                                // format numbers p tests.
                                dataChannel.c(useMlsd ? 6 : 4);
                                OpenDataConnection();
                                SendCommand(useMlsd ? "MLSD" : "NLST", this.applyFileMaskLocally ? "" : remoteFile);
                                while (dataChannel.F() == 0){
                                    Yu();
                                }
                            }
                            break;

                        case 9:
                            dirEntries.Clear();
                            skip = !useMlst || useMlsd; if (!skip){
                                SendCommand("MLST", this.applyFileMaskLocally ? "" : remoteFile);
                                skip = multilineText.Length <= 3 || multilineText[0] != ' '; if (!skip){
                                    p(OXu.Q(multilineText, 1, multilineText.Length - "\r\n".Length), 6);
                                }
                            }
                            else{
                                // LIST uses kind 5, which p parses with the pattern, WEX and regex
                                // chain.
                                dataChannel.c(useMlsd ? 6 : 5);
                                OpenDataConnection();
                                SendCommand(useMlsd ? "MLSD" : "LIST", this.applyFileMaskLocally ? "" : remoteFile);
                                while (dataChannel.F() == 0){
                                    Yu();
                                }
                            }
                            break;

                        case 10:
                            SendCommand("MKD", remoteFile);
                            break;

                        case 11:
                            SendCommand("RMD", remoteFile);
                            break;

                        // Sets fnb as well, so later logins repeat the type.
                        case 14:
                            SendCommand("TYPE", "A");
                            fnb = 1;
                            break;

                        case 15:
                            SendCommand("TYPE", "I");
                            fnb = 2;
                            break;

                        // SIZE and MDTM here only send the command and read its reply; nothing in
                        // this method parses the text.
                        case 18:
                            SendCommand("SIZE", remoteFile);
                            break;

                        case 19:
                            SendCommand("MDTM", remoteFile);
                            break;

                        case 20:
                            SendCommand("MODE", "Z");
                            break;

                        case 21:
                            SendCommand("MODE", "S");
                            break;

                        case 22:
                            SendCommand("OPTS MODE Z LEVEL", modeZLevel + "");
                            break;

                        // For the raw command, singleLineResponse true means a 1xx reply ends the
                        // read.
                        case 17:
                            skip = rawCommand == null || rawCommand.Length <= 0; if (!skip){
                                SendCommand(rawCommand, null, singleLineResponse);
                            }
                            else{
                                ReadResponse(singleLineResponse);
                            }
                            break;
                    }
                }
                finally{
                    skip = !actionLockTaken; if (!skip){
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
            }
            catch (System.IO.IOException e){
                string message = "Could not open LocalFile: " + WXX.gJC(e);
                error = new WXX(303, message);
            }
            catch (WXX e){
                error = new WXX((System.Exception)e);
            }
            catch (System.Exception e){
                string message = "Unknown error: " + WXX.gJC(e);
                error = new WXX(e, 0, message);
            }
            // With no error so far, ((VPD)this).m() is asked for one.
            skip = error != null; if (!skip){
                error = ((VPD)this).m();
            }
            IN(null);
            try{
                try{
                    bool drainLockTaken = false;
                    try{
                        // Draining runs under ebg for every action: Yu() while dataChannel.qb() is
                        // true, then w(false, false) and R(), then Yu() until F() is non-zero. An
                        // error here is kept only when none came earlier.
                        System.Threading.Monitor.Enter(lockObject = ebg, ref drainLockTaken);
                        while (dataChannel.qb()) {Yu();}
                        dataChannel.w(false, false); 
                        dataChannel.R();
                        while (dataChannel.F() == 0){
                            Yu();
                        }
                    }
                    finally{
                        skip = !drainLockTaken; if (!skip){
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }
                }
                catch (System.Exception e){
                    skip = error != null; if (!skip){
                        error = new WXX(e);
                    }
                }
            }
            finally{
                // Streams are closed only when ownsStreams is true. IOExceptions on close are
                // ignored.
                skip = downloadStream == null || !ownsStreams; if (!skip){
                    try{
                        downloadStream.belmeVan();
                    }
                    catch (System.IO.IOException){ }
                    downloadStream = null;
                }
                try{
                    skip = uploadStream == null || !ownsStreams; if (!skip){
                        uploadStream.belmeVan();
                    }
                    uploadStream = null;
                }
                catch (System.Exception) {}
                try {
                    // For a download to a file with preserveFileTime, the MDTM text after its
                    // 4-character code is read as yyyyMMddHHmmss, with an optional part after "."
                    // added as milliseconds, and localFile.o gets milliseconds since the Unix
                    // epoch. Text that is not 14 characters before the dot is skipped.
                    skip = action != 4 || localFile == null || !preserveFileTime; if (!skip) {
                        SendCommand("MDTM", remoteFile);
                        string timestamp = OXu.jl(u, 4); int dot = timestamp.IndexOf(".", System.StringComparison.Ordinal);
                        int milliseconds = 0; skip = dot <= 0; if (!skip) {
                            milliseconds = int.Parse(OXu.jl(timestamp, dot + 1));
                            timestamp = OXu.Q(timestamp, 0, dot);
                        }
                        skip = timestamp.Length != 14; if (!skip) {
                            System.DateTime modified = System.DateTime.ParseExact(timestamp, "yyyyMMddHHmmss", null);
                            localFile.o((long)(modified.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + milliseconds));
                        }
                    }

                    // For an upload from a file, MFMT sends the local time from localFile.c(),
                    // formatted by WAC.bO(""), followed by remoteFile. A 1xx reply ends that read.
                    skip = action != 5 || localFile == null || !preserveFileTime; if (!skip) {
                        long lastModified = localFile.c();
                        WAC time = new WAC(lastModified);
                        string formatted = time.bO("");
                        SendCommandCore("MFMT", formatted + " " + remoteFile, true, true);
                    }
                }
                catch (System.Exception e) {
                    // Failures here are reported with 142 and never fail the action.
                    this.q(142, "Failed to preserve file time. Error: " + WXX.gJC(e));
                }
            }
            skip = error == null; if (!skip){
                // After a failed download, localFile.Q() is called only when localFile.S() is 0.
                skip = action != 4 || localFile == null || localFile.S() != 0L; if (!skip){
                    localFile.Q();
                }
                // Error 301 keeps its code but gets the message "Interrupted." when XD() is still
                // true and "Timeout." otherwise.
                skip = error.gVg() != 301; if (!skip){
                    string message = XD() ? "Interrupted." : "Timeout."; 
                    error = new WXX((System.Exception)error, error.gVg(), message);
                }
            }
            
            skip = error != null; if (!skip){
                error = ((VPD)this).m();
            }
            IN(null);
            try{
                try{
                    // If a reply is still owed and XD() is true, it is read now, so the next
                    // command does not receive it. The read throws only when no error is pending.
                    skip = responseReceived || !XD(); if (!skip){
                        ReadResponse(false, error == null);
                    }
                }
                catch (System.Exception e){
                    skip = error != null; if (!skip){
                        error = new WXX(e);
                    }
                }
            }
            finally{
                // Always runs: YO(), an empty ignorableErrors, data channel kind 0 and
                // currentAction 0, so the next Execute is accepted.
                YO();
                ignorableErrors = new string[0];
                dataChannel.c(0);
                currentAction = 0;
            }
            // A failed action 2 with XD() still true disconnects through YW(false).
            skip = error == null || action != 2 || !XD(); if (!skip){
                YW(false);
            }
            // The final error, or null, goes to IN only after all cleanup, followed by G().
            IN(error); ((VPD)this).G();
        }

        /// <summary>
        /// Returns the live dirEntries list, which c adds to and which listings and directory
        /// changes clear.
        /// </summary>
        public WAN WU(){
            WAN result = dirEntries;
            return result;
        }

        /// <summary>
        /// Parses one listing line into name, directory flag, size and modified text and passes
        /// them to c. Lines with an ignored prefix, and "total" lines when checkTotalEntry is true,
        /// are dropped. Format 4 takes the whole line as the name, format 6 reads MLSD or MLST
        /// facts, and any other format tries dirEntryPattern, dirEntryFormat, then the Unix, DOS
        /// and permission-flag regexes in order. A line none of them matches still reaches c with
        /// an empty name. Any exception reports the raw line as its own name with size 0.
        /// </summary>
        public void p(string line, int format){
            for (int i = 0; i < ignoredEntries.Length; i++){
                // Both sides are lowercased, so an ignored prefix "d" drops every line starting
                // with "d" or "D".
                bool ignored = line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(ignoredEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal); if (ignored){
                    return;
                }
            }
            try{
                bool skip = !line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", System.StringComparison.Ordinal) || !checkTotalEntry; if (!skip){
                    return;  
                }
                string name = "";
                string modified = "";
                long size = 0L;
                bool isDirectory = false;
                OXk match = null; 
                skip = format != 4; if (!skip){
                    name = line;
                }
                else{
                    skip = format != 6; if (!skip){
                        string facts = line;
                        int separator = -1; 
                        // Facts are "key=value;" pairs, read until no ";" is left or the rest
                        // starts with a space. For "type=file;size=2048; report.txt" this gives
                        // size 2048, not a directory, and name "report.txt".
                        do {
                            separator = facts.IndexOf(";", System.StringComparison.Ordinal); 
                            skip = separator < 0 || facts[0] == ' '; if (!skip){
                                string fact = OXu.Q(facts, 0, separator);
                                facts = OXu.jl(facts, separator + 1); 
                                int equals = fact.IndexOf("=", System.StringComparison.Ordinal); 
                                skip = equals <= 0; if (!skip){
                                    // Keys and values are lowercased, so "Type=Dir" counts as a
                                    // directory, and the modify text is stored in lowercase.
                                    string key = OXu.Q(fact, 0, equals).ToLower(System.Globalization.CultureInfo.InvariantCulture), value = OXu.jl(fact, equals+1).ToLower(System.Globalization.CultureInfo.InvariantCulture);  
                                    skip = !key.Equals("type"); if (!skip){
                                        isDirectory = value.Equals("dir");
                                    }
                                    else {
                                        skip = !key.Equals("modify"); if (!skip){
                                            modified = value;
                                        }
                                        else{
                                            skip = !key.Equals("size"); if (!skip){
                                                size = long.Parse(value); 
                                            }
                                        }
                                    }
                                }
                            }
                            else{
                                name = OXu.jl(facts, 1);
                                break;
                            }
                        }
                        while (separator >= 0);
                    }
                    else {
                        // A matching custom pattern wins. Each index of -1 leaves that field at
                        // its default.
                        skip = dirEntryPattern == null || !(match = dirEntryPattern.H(line)).i(); if (!skip){
                            skip = dirFlagIndex == -1; if (!skip){
                                isDirectory = match.G(dirFlagIndex).Equals(dirFlagValue);
                            }
                            skip = sizeIndex == -1; if (!skip){
                                string sizeText = match.G(sizeIndex); skip = sizeText == null || sizeText.Length <= 0; if (!skip){
                                    size = long.Parse(OXr.K(sizeText, ",", ""));
                                }
                            }
                            skip = dateIndex == -1; if (!skip){
                                modified = match.G(dateIndex);
                            }
                            skip = nameIndex == -1; if (!skip){
                                name = match.G(nameIndex);
                            }
                        }else{
                            skip = dirEntryFormat == null; if (!skip){
                                dirEntryFormat.p(line);
                                isDirectory = dirEntryFormat.p(); 
                                size = dirEntryFormat.G();
                                modified = dirEntryFormat.a();
                                name = dirEntryFormat.R();
                            }else{
                                skip = !(match = unixListRegex.H(line)).i(); if (!skip){
                                    isDirectory = OXu.jR(match.G(1), "d");
                                    size = long.Parse(match.G(2)); 
                                    modified = match.G(3); 
                                    name = match.G(4); 
                                }else{
                                    skip = !(match = dosListRegex.H(line)).i(); if (!skip){
                                        modified = match.G(1);
                                        isDirectory = OXu.jR(match.G(2), "<DIR>");
                                        // "<DIR>" entries keep size 0.
                                        skip = isDirectory; if (!skip){
                                            size = long.Parse(OXr.K(match.G(2), ",", ""));
                                        }
                                        name = match.G(3); 
                                    }else{
                                        skip = !(match = permissionFlagsListRegex.H(line)).i(); if (!skip){
                                            name = match.G(3);
                                            string sizeText = match.G(1); 
                                            skip = sizeText == null || sizeText.Length <= 0; if (!skip){
                                                size = long.Parse(OXr.K(sizeText, ",", ""));
                                            }
                                            modified = match.G(2);
                                            isDirectory = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // With applyFileMaskLocally, names that OXY.j rejects against remoteFile are
                // dropped after parsing, because the listing command was sent without a mask.
                skip = !applyFileMaskLocally || OXY.j(name, remoteFile, true); if (!skip){
                    return;
                }
                c(line, name, isDirectory, size, modified);
            }
            catch (System.Exception){
                // Parse failures, such as a size too large for a long, still produce an entry,
                // with the raw line as its name.
                c(line, line, false, 0L, "");
            }
        }

        /// <summary>
        /// Forwards text, code and description to the listener. extra is not passed on.
        /// </summary>
        public override void JO(string text, int code, string description, string extra){
            bool skip = listener == null; if (!skip){
                listener.g(text, code, description);
            }
        }

        /// <summary>
        /// Raised directly when synchronizeDataEvents is false, O is null, or OXN.H() is O.
        /// Otherwise the event is queued in eventQueue, and the caller waits in
        /// WaitForEventDispatch until eventQueue.m() is true.
        /// </summary>
        public override void M(int direction){
            bool direct = !synchronizeDataEvents || ((VPJ)this).O == null || (object)OXN.H() == (object)((VPJ)this).O; if (!direct){
                eventQueue.Q(direction);
                WaitForEventDispatch();
            }
            else{
                direct = listener == null; if (!direct){
                    listener.M(direction);
                }
            }
        }

        /// <summary>
        /// Same routing as M. The direct path passes a percentage from
        /// efb[direction].ZN(bytesTransferred) when calculatePercentDone is true, and 0 otherwise.
        /// </summary>
        public override void WC(int direction, long bytesTransferred, byte[] data){
            bool direct = !synchronizeDataEvents || ((VPJ)this).O == null || (object)OXN.H() == (object)((VPJ)this).O; if (!direct){
                eventQueue.a(direction, bytesTransferred, data);
                WaitForEventDispatch();
            }
            else{
                direct = listener == null; if (!direct){
                    listener.g(direction, bytesTransferred, calculatePercentDone ? efb[direction].ZN(bytesTransferred) : 0, data);
                }
            }
        }

        /// <summary>
        /// Same routing as M, for the end-of-transfer notice in the given direction.
        /// </summary>
        public override void L(int direction){
            bool direct = !synchronizeDataEvents || ((VPJ)this).O == null || (object)OXN.H() == (object)((VPJ)this).O; if (!direct){
                eventQueue.m(direction);
                WaitForEventDispatch();
            }
            else{
                direct = listener == null; if (!direct){
                    listener.L(direction);
                }
            }
        }

        /// <summary>
        /// Forwards to the listener when it is set; otherwise the message is dropped.
        /// </summary>
        public override void q(int code, string description){
            bool skip = listener == null; if (!skip){
                listener.q(code, description);
            }
        }

        public override void LV(int level, string message){
            bool skip = listener == null; if (!skip){
                listener.LV(level, message);
            }
        }

        /// <summary>
        /// Same routing as M. On the direct path, the entry is stored in dirEntries subject to
        /// maxDirEntries: with a limit of 2 the third entry is not stored, while the listener's Z
        /// still gets every entry.
        /// </summary>
        public void c(string line, string name, bool isDirectory, long size, string modified){
            bool direct = !synchronizeDataEvents || ((VPJ)this).O == null || (object)OXN.H() == (object)((VPJ)this).O; if (!direct){
                eventQueue.b(line, name, isDirectory, size, modified);
                WaitForEventDispatch();
            }
            else{
                bool skip = maxDirEntries != -1 && (maxDirEntries <= 0 || dirEntries.Count >= maxDirEntries); if (!skip){
                    WEJ entry = new WEJ(line, name, isDirectory, false, size, modified);
                    dirEntries.Add(entry);
                }
                skip = listener == null; if (!skip){
                    listener.Z(line, name, isDirectory, size, modified);
                }
            }
        }
    }
}
