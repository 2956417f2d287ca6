/*
 * Wraps an inner connection object `a` and forwards each metadata, query and command call to it,
 * first making sure an OAuth access token is current. Before most forwarded calls, `w` or `Y` runs
 * `d`. `d` reads persisted token values from a settings text file and rates the token from its
 * access token, expiry and timestamp. It then requests or refreshes a token, using a lock file so
 * that only one process does so at a time, saves the new values back to the file, and copies them
 * into the live connection properties. When an inner call throws `Fa` and OAuth initiation is not
 * off, the wrapper sets "expiresin" to "1" so the token is judged stale, then repeats the same
 * call. `SGi` orders rows by their COLUMN_NAME value.
 */
using System;
using System.IO;

namespace eeo160j
{
    internal partial class SiD : SiY, Sil
    {
        /// <summary>
        /// Sets "initiateoauth" to "getandrefresh" only when the caller left it blank, and does so
        /// before the base class processes the settings. `GetInitiateMode` then maps that default
        /// to mode 1, which allows requesting a brand-new token as well as refreshing one.
        /// </summary>
        public override void Df(kQ settings)
        {
            string initiateOAuth = settings.hU("initiateoauth");
            if (string.IsNullOrEmpty(initiateOAuth))
            {
                ((km)(object)settings).xN("initiateoauth", "getandrefresh");
            }
            base.Df(settings);
        }

        /// <summary>
        /// Every guarded forwarder below follows the same shape. `w` ensures a token, the call is
        /// passed to `a`, and an `Fa` is either rethrown (initiation off) or answered by marking
        /// the token as near expiry and calling the same method again.
        /// </summary>
        public override bool DU()
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    return a.DU();
                }
            }
            catch (Fa)
            {
                // Mode 0 means blank or "OFF". Nothing is retried in that mode, so the caller sees
                // the original `Fa`.
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                // Setting "expiresin" to "1" gives the token a lifetime of 1000 in
                // `GetTokenState`. It is then rated stale once more than 900 has elapsed since its
                // timestamp, and the recursive call's `w` gets a new or refreshed token.
                // `LoadOAuthSettings` writes only keys from the file, and the file holds
                // `_persist_oauthexpiresin` rather than "expiresin", so reloading does not
                // overwrite this value.
                base.A.u("expiresin", "1");
                return DU();
            }
            // With no inner connection the call succeeds with true and no token work has any
            // effect.
            return true;
        }

        public override void DL(bool value)
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    a.DL(value);
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                DL(value);
            }
        }

        public override void Dp()
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    a.Dp();
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                Dp();
            }
        }

        public override void DI()
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    a.DI();
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                DI();
            }
        }

        public override void Dv()
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    a.Dv();
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                Dv();
            }
        }

        public override int DM()
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    return a.DM();
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                return DM();
            }
            // -1 is returned only when there is no inner connection.
            return -1;
        }

        public override void Dq(int value)
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    a.Dq(value);
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                Dq(value);
            }
        }

        /// <summary>
        /// Unlike the other forwarders, this one and `Da` do no token check and no retry. They
        /// return an empty array when `a` is null.
        /// </summary>
        public override string[] DE()
        {
            string[] result;
            if (a != null)
            {
                result = a.DE();
            }
            else
            {
                result = new string[0];
            }
            return result;
        }

        public override ScR[] Da(string name)
        {
            ScR[] result;
            if (a != null)
            {
                result = a.Da(name);
            }
            else
            {
                result = new ScR[0];
            }
            return result;
        }

        /// <summary>
        /// The catalog and schema lookups below return an empty array rather than null when there
        /// is no inner connection.
        /// </summary>
        public override ScV[] jx(string catalog, string schema)
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    return a.jx(catalog, schema);
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                return jx(catalog, schema);
            }
            return new ScV[0];
        }

        public override ScV[] jj(string catalog, string schema)
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    return a.jj(catalog, schema);
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                return jj(catalog, schema);
            }
            return new ScV[0];
        }

        public override ScG[] E(string catalog, string schema, string table)
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    return a.E(catalog, schema, table);
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                return E(catalog, schema, table);
            }
            return new ScG[0];
        }

        public override ScT[] jT(string catalog, string schema)
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    return a.jT(catalog, schema);
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                return jT(catalog, schema);
            }
            return new ScT[0];
        }

        public override ScH[] O(string catalog, string schema, string name)
        {
            w((SiR)1);
            try
            {
                if (a != null)
                {
                    return a.O(catalog, schema, name);
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                return O(catalog, schema, name);
            }
            return new ScH[0];
        }

        /// <summary>
        /// Uses operation kind 2 rather than 1. `w` skips only kinds 3 and 5, so the token is still
        /// ensured.
        /// </summary>
        public override uX K(Scn query, SlF<Scc> parameters, int options)
        {
            w((SiR)2);
            try
            {
                if (a != null)
                {
                    uX result = a.K(query, parameters, options);
                    // Hands this wrapper to the result, so later work on the result (such as `yj`)
                    // can reach back to the wrapper.
                    result.hK(this);
                    return result;
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                return K(query, parameters, options);
            }
            // Callers get null only when there is no inner connection.
            return null;
        }

        public override void DO()
        {
            w((SiR)2);
            try
            {
                if (a != null)
                {
                    a.DO();
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                DO();
            }
        }

        public override void DK()
        {
            // `Y` ensures the token and then forwards `DK` to `a` itself, before the guarded call
            // below runs.
            Y();
            try
            {
                if (a != null)
                {
                    a.DK();
                }
            }
            catch (Fa)
            {
                if (GetInitiateMode() == 0)
                {
                    throw;
                }
                base.A.u("expiresin", "1");
                DK();
            }
        }

        /// <summary>
        /// Forwarded without any token check or retry.
        /// </summary>
        public override void Dz()
        {
            if (a != null)
            {
                a.Dz();
            }
        }

        /// <summary>
        /// Same token check as `w` but with no operation kind to skip on. It also passes `DK` to
        /// the inner connection.
        /// </summary>
        public void Y()
        {
            if (ShouldEnsureOAuth())
            {
                d();
                km connectionSettings = base.A;
                // Logs the token state with the access token, secret and refresh token masked.
                // Only the timestamp and the expiry are written in plain text.
                connectionSettings.xv("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + GetProperty("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + GetProperty("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
            }
            if (a != null)
            {
                a.DK();
            }
        }

        /// <summary>
        /// Re-runs the token setup unless "_nextpage_ensureoauth" is read as false by `aT.A` with
        /// true as its second argument.
        /// </summary>
        public void yj()
        {
            if (aT.A(GetProperty("_nextpage_ensureoauth"), true))
            {
                d();
            }
        }

        public void w(SiR operation)
        {
            // Operation kinds 3 and 5 never trigger token setup. All other kinds do, subject to
            // `ShouldEnsureOAuth`.
            bool skipped = operation == (SiR)5 || operation == (SiR)3;
            if (!skipped && ShouldEnsureOAuth())
            {
                d();
                km connectionSettings = base.A;
                connectionSettings.xv("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + GetProperty("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + GetProperty("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
            }
        }

        /// <summary>
        /// Field `l` is a reentrancy flag: while this method is running, nested calls (for example
        /// from `base.A.g` below) return false at once. The `finally` clears the flag even when a
        /// lookup throws or an early return is taken.
        /// </summary>
        private bool ShouldEnsureOAuth()
        {
            if (l)
            {
                return false;
            }
            bool result;
            try
            {
                l = true;
                string mode = pTX.cwj.o((ScQ)65);
                // Only the modes "*" and "Always" allow token setup. Any other value, including
                // null, returns false before initiation is checked.
                if (!"*".Equals(mode) && !"Always".Equals(mode))
                {
                    return false;
                }
                result = GetInitiateMode() != 0;
                // In "*" mode there is an extra check: setup runs only when the
                // "GetOAuthAccessToken" lookup reports a non-zero `J()`. "Always" skips that
                // check.
                if (result && !"Always".Equals(mode))
                {
                    SJe info = base.A.g((string)null, (string)null, "GetOAuthAccessToken");
                    if (info.J() == 0)
                    {
                        result = false;
                    }
                }
            }
            finally
            {
                l = false;
            }
            return result;
        }

        /// <summary>
        /// Resolves the settings path into `bjj` and merges every name=value line of that file into
        /// the connection properties. `bjj` stays set for `SaveOAuthSettings` and the lock file in
        /// `d`. An empty location leaves `bjj` empty, which turns off both persisting and locking.
        /// </summary>
        private void LoadOAuthSettings()
        {
            bjj = GetSettingsLocation();
            if (bjj.StartsWith("%APPDATA%"))
            {
                // A leading "%APPDATA%" is replaced with the folder returned by `um.n()`.
                bjj = aT.g(bjj, "%APPDATA%", um.n());
            }
            // Forward slashes become backslashes only where `piZ.k()` is a backslash.
            if (bjj.Contains("/") && piZ.k() == "\\")
            {
                bjj = aT.g(bjj, "/", "\\");
            }
            if (bjj.Length <= 0)
            {
                return;
            }
            string path = bjj;
            bool deleteAfterRead = false;
            // When the default settings file is missing but an OAuthSettings.txt exists under
            // `um.w()`, that other file is read instead and deleted once read. `bjj` still names
            // the default file, so the next save writes there.
            if (bjj.Equals(um.n() + "\\EvdeFen\\Elasticsearch Data Provider\\OAuthSettings.txt"))
            {
                piZ defaultFile = new piZ(bjj);
                if (!defaultFile.n())
                {
                    piZ legacyFile = new piZ(aT.g(um.w(), "OAuthSettings.txt"));
                    if (legacyFile.n())
                    {
                        path = aT.g(um.w(), "OAuthSettings.txt");
                        deleteAfterRead = true;
                    }
                }
            }
            else
            {
                piZ location = new piZ(bjj);
                // When the location exists and `t()` is false for it, "OAuthSettings.txt" is added
                // to it with `aT.g`. `bjj` is updated too, so that saving and locking use that
                // same file.
                if (location.n() && !location.t())
                {
                    bjj = aT.g(bjj, "OAuthSettings.txt");
                    path = bjj;
                }
            }
            piZ settingsFile = new piZ(path);
            // A missing file is not an error: the properties keep their current values.
            if (!settingsFile.n())
            {
                return;
            }
            StreamReader reader = null;
            try
            {
                try
                {
                    reader = new StreamReader(path);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string trimmed = line.Trim();
                        // Only the first "=" splits a line, so a value may itself contain "=". For
                        // example "_persist_oauthexpiresin=3600" sets that property to "3600".
                        // Lines without "=" are skipped.
                        int separator = trimmed.IndexOf("=");
                        if (separator != -1)
                        {
                            string name = pSY.k(trimmed, 0, separator);
                            string value = pSY.g(trimmed, separator + 1);
                            base.A.u(name, value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read failures are swallowed unless `x` is set, in which case they surface as
                    // an OauthException carrying the original message.
                    if (x)
                    {
                        throw Sip.A("OauthException", "An error was encountered when reading the OAuthSettings: [{0}]", new object[] { aT.iz(ex) });
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                // Only the file read in place of the default location is deleted, and a failed
                // delete is ignored.
                if (deleteAfterRead)
                {
                    try
                    {
                        settingsFile.i();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Writes the persisted token values to `bjj`, one name=value line each, in the format that
        /// `LoadOAuthSettings` parses. Blank values are left out, so they are absent after the next
        /// load.
        /// </summary>
        private void SaveOAuthSettings()
        {
            if (aT.qE(bjj))
            {
                return;
            }
            piZ settingsFile = new piZ(bjj);
            piZ directory = new piZ(settingsFile.l());
            // Creates the parent folder when needed. Any existing file is deleted, so the file
            // ends up holding only the lines built below.
            if (!directory.n())
            {
                directory.Q();
            }
            if (settingsFile.n())
            {
                settingsFile.i();
            }
            try
            {
                pSB builder = new pSB();
                string newLine = Environment.NewLine;
                if (!aT.qE(GetProperty("_persist_token_timestamp")))
                {
                    builder.qG("_persist_token_timestamp").qG("=").qG(GetProperty("_persist_token_timestamp")).qG(newLine);
                }
                if (!aT.qE(GetProperty("_persist_oauthexpiresin")))
                {
                    builder.qG("_persist_oauthexpiresin").qG("=").qG(GetProperty("_persist_oauthexpiresin")).qG(newLine);
                }
                if (!aT.qE(GetProperty("_persist_oauthaccesstoken")))
                {
                    builder.qG("_persist_oauthaccesstoken").qG("=").qG(GetProperty("_persist_oauthaccesstoken")).qG(newLine);
                }
                if (!aT.qE(GetProperty("_persist_oauthrefreshtoken")))
                {
                    builder.qG("_persist_oauthrefreshtoken").qG("=").qG(GetProperty("_persist_oauthrefreshtoken")).qG(newLine);
                }
                if (!aT.qE(GetProperty("_persist_oauthaccesstokensecret")))
                {
                    builder.qG("_persist_oauthaccesstokensecret").qG("=").qG(GetProperty("_persist_oauthaccesstokensecret")).qG(newLine);
                }
                if (!aT.qE(GetProperty("_persist_oauthserverurl")))
                {
                    builder.qG("_persist_oauthserverurl").qG("=").qG(GetProperty("_persist_oauthserverurl")).qG(newLine);
                }
                if (!aT.qE(GetProperty("_persist_companyid")))
                {
                    builder.qG("_persist_companyid").qG("=").qG(GetProperty("_persist_companyid")).qG(newLine);
                }
                if (!aT.qE(GetProperty("_persist_instanceurl")))
                {
                    builder.qG("_persist_instanceurl").qG("=").qG(GetProperty("_persist_instanceurl")).qG(newLine);
                }
                aT.F(builder.ToString(), bjj);
            }
            catch (Exception ex)
            {
                // As with reading, write errors are swallowed unless `x` is set.
                if (x)
                {
                    throw Sip.A("OauthException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", new object[] { aT.iz(ex) });
                }
            }
        }

        /// <summary>
        /// Sets up the token. It returns at once when a configured token property already has a
        /// value. Otherwise, inside a process-wide lock on `i`, it loads the settings and rates the
        /// token; when the token is not current it obtains a new one, under a cross-process lock
        /// file if a settings path exists. It then copies the persisted values into the live
        /// properties.
        /// </summary>
        public void d()
        {
            if (HasDirectTokenProperty())
            {
                return;
            }
            lock (i)
            {
                // Loads before checking the mode, so persisted values reach the properties even
                // when initiation is off.
                LoadOAuthSettings();
                if (GetInitiateMode() == 0)
                {
                    return;
                }
                string clientId = GetProperty("oauthclientid");
                string clientSecret = GetProperty("oauthclientsecret");
                bool allowPrompt = !aT.qE(GetProperty(""));
                bool skipClientCheck = pTX.cwj.i((ScQ)20);
                // Continues when both the client id and the secret are non-empty, or when
                // `skipClientCheck` or `allowPrompt` holds. Otherwise it returns quietly if a
                // token property list is configured, and throws if not.
                if (!((clientId.Length > 0 && clientSecret.Length > 0) || skipClientCheck || allowPrompt))
                {
                    if (HasTokenPropertyList())
                    {
                        return;
                    }
                    throw Sip.A("OauthException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
                }
                SiD.hq state = GetTokenState();
                // State 0 means the token is current (see `GetTokenState`), and in that case no
                // token request is made.
                if (state != (SiD.hq)0)
                {
                    if (bjj.Length > 0)
                    {
                        // `aT.n` returns "" while the lock cannot be taken. The loop below polls
                        // until a non-empty lock name comes back, and that name is released in
                        // `finally`.
                        string lockFile = aT.n(null, bjj);
                        try
                        {
                            long start = pik.F();
                            // Timeout is `AE()` times 1000, raised to at least the lease time. The
                            // lease time defaults to 1000 and is never below 1000. For example,
                            // `AE()` = 0 gives a timeout of 1000, while `AE()` = 5 with the
                            // default lease gives 5000.
                            long timeout = base.A.AE() * 1000;
                            int leaseTime = aT.Q(GetProperty("OAuthTokenLeaseTime"), 1000);
                            if (leaseTime < 1000)
                            {
                                leaseTime = 1000;
                            }
                            if (timeout < leaseTime)
                            {
                                timeout = leaseTime;
                            }
                            // A lock whose `aT.H` value is older than `start - timeout` is treated
                            // as abandoned and deleted before waiting begins.
                            if (aT.H(bjj + ".lock") < start - timeout)
                            {
                                aT.P(bjj + ".lock");
                            }
                            while (lockFile.Equals(""))
                            {
                                aT.J(D, 50, true);
                                // After the timeout, a lock with an `aT.H` value later than
                                // `start` is taken as renewed by its holder, so the wait restarts.
                                // Otherwise the lock is deleted and acquisition is tried again.
                                if (pik.F() > start + timeout)
                                {
                                    if (aT.H(bjj + ".lock") > start)
                                    {
                                        start = pik.F();
                                    }
                                    else
                                    {
                                        aT.P(bjj + ".lock");
                                    }
                                }
                                lockFile = aT.n(null, bjj);
                            }
                            // Reloads and re-rates the token after taking the lock, because
                            // another process may have refreshed it while this one waited. This
                            // avoids a second request.
                            LoadOAuthSettings();
                            state = GetTokenState();
                            // For states 2 and 3 it waits out one lease period, polling every 50,
                            // before requesting.
                            if ((state == (SiD.hq)2 || state == (SiD.hq)3) && leaseTime > 0)
                            {
                                long waitStart = pik.F();
                                while (pik.F() - waitStart < leaseTime)
                                {
                                    aT.J(D, 50, true);
                                }
                            }
                            if (state != (SiD.hq)0)
                            {
                                ObtainToken(state, allowPrompt);
                            }
                        }
                        finally
                        {
                            aT.P(lockFile);
                        }
                    }
                    else
                    {
                        ObtainToken(state, allowPrompt);
                    }
                }
                // Only non-empty persisted values overwrite the live properties, so values the
                // caller supplied survive a blank entry. The refresh token is not copied here;
                // `GetRefreshToken` copies it when it is read.
                string accessToken = GetProperty("_persist_oauthaccesstoken");
                if (accessToken.Length > 0)
                {
                    base.A.u("oauthaccesstoken", accessToken);
                }
                string accessTokenSecret = GetProperty("_persist_oauthaccesstokensecret");
                if (accessTokenSecret.Length > 0)
                {
                    base.A.u("oauthaccesstokensecret", accessTokenSecret);
                }
                string serverUrl = GetProperty("_persist_oauthserverurl");
                if (serverUrl.Length > 0)
                {
                    base.A.u("oauthserverurl", serverUrl);
                }
                string companyId = GetProperty("_persist_companyid");
                if (companyId.Length > 0)
                {
                    base.A.u("companyid", companyId);
                }
                string instanceUrl = GetProperty("_persist_instanceurl");
                if (instanceUrl.Length > 0)
                {
                    base.A.u("instanceurl", instanceUrl);
                }
            }
        }

        /// <summary>
        /// Chooses between a new token (`RequestNewToken`) and a refresh (`RefreshAccessToken`)
        /// from the state, the initiate mode, prompt permission and whether a refresh token exists.
        /// It saves the settings afterwards even when neither was chosen.
        /// </summary>
        private void ObtainToken(SiD.hq state, bool allowPrompt)
        {
            int initiateMode = GetInitiateMode();
            string refreshToken = GetRefreshToken();
            // With no access token (state 4), a new token is requested only in mode 1. In mode 2 a
            // refresh is attempted by the last branch, and only if a refresh token exists.
            if (state == (SiD.hq)4 && initiateMode == 1)
            {
                RequestNewToken(allowPrompt);
            }
            else if (state == (SiD.hq)1 || state == (SiD.hq)2)
            {
                // For an expired or nearly expired token, the order is: prompt for a new token if
                // allowed, else refresh, else request a new one only in mode 1. In mode 2 with no
                // refresh token nothing is requested.
                if (allowPrompt)
                {
                    RequestNewToken(allowPrompt);
                }
                else if (refreshToken.Length > 0)
                {
                    RefreshAccessToken();
                }
                else if (initiateMode == 1)
                {
                    RequestNewToken(allowPrompt);
                }
            }
            else if ((state == (SiD.hq)4 || state == (SiD.hq)3) && refreshToken.Length > 0)
            {
                RefreshAccessToken();
            }
            SaveOAuthSettings();
        }

        private string GetSettingsLocation()
        {
            string location = GetProperty("OAuthSettingsLocation");
            return location;
        }

        /// <summary>
        /// The live property wins, and the persisted copy is used only when the live one is blank.
        /// </summary>
        private string GetAccessToken()
        {
            string token = GetProperty("oauthaccesstoken");
            if (token.Length <= 0)
            {
                token = GetProperty("_persist_oauthaccesstoken");
            }
            return token;
        }

        /// <summary>
        /// Copies the persisted expiry into "expiresin" when that is blank, so later reads use the
        /// live value. That is also the value the retry path overwrites with "1".
        /// </summary>
        private string GetExpiresIn()
        {
            string expiresIn = GetProperty("expiresin");
            if (expiresIn.Length <= 0)
            {
                expiresIn = GetProperty("_persist_oauthexpiresin");
                base.A.u("expiresin", expiresIn);
            }
            return expiresIn;
        }

        /// <summary>
        /// Also caches the persisted refresh token in "oauthrefreshtoken" when the live one is
        /// blank, even when the persisted one is blank too.
        /// </summary>
        private string GetRefreshToken()
        {
            string refreshToken = GetProperty("oauthrefreshtoken");
            if (refreshToken.Length <= 0)
            {
                refreshToken = GetProperty("_persist_oauthrefreshtoken");
                base.A.u("oauthrefreshtoken", refreshToken);
            }
            return refreshToken;
        }

        /// <summary>
        /// Maps "initiateoauth" to 0 (off), 1 (get and refresh) or 2 (refresh only). A value
        /// matching none of the three names is mode 1 when `um.l` accepts it and 0 otherwise. For
        /// example, the "getandrefresh" default from `Df` gives 1.
        /// </summary>
        private int GetInitiateMode()
        {
            string mode = GetProperty("initiateoauth");
            if (aT.qE(mode) || pSY.A(mode, "OFF"))
            {
                return 0;
            }
            if (pSY.A(mode, "GETANDREFRESH"))
            {
                return 1;
            }
            if (pSY.A(mode, "REFRESH"))
            {
                return 2;
            }
            if (um.l(mode))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Never returns null, so callers can test `Length` directly.
        /// </summary>
        private string GetProperty(string name)
        {
            string value = base.A.hU(name);
            return value == null ? "" : value;
        }

        private bool HasTokenPropertyList()
        {
            string names = pTX.cwj.o((ScQ)66);
            return !aT.qE(names);
        }

        /// <summary>
        /// The option value is a comma-separated list of property names. A non-empty value for any
        /// one of them means a token is supplied directly, and `d` then skips all OAuth work.
        /// </summary>
        private bool HasDirectTokenProperty()
        {
            string names = pTX.cwj.o((ScQ)66);
            if (!aT.qE(names))
            {
                string[] propertyNames = aT.p(names, true, ',');
                foreach (string propertyName in propertyNames)
                {
                    if (GetProperty(propertyName).Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Refuses to request a new token when "CheckPromptMode" (default true) is on, `AB().i()`
        /// is 0 and prompting is not allowed. It throws a ConnectionException telling the user to
        /// authenticate elsewhere first.
        /// </summary>
        private void RequestNewToken(bool allowPrompt)
        {
            bool checkPromptMode = base.A.w("CheckPromptMode", true);
            if (checkPromptMode && base.A.AB().i() == 0 && !allowPrompt)
            {
                throw Sip.A("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", new object[0]);
            }
            ExecuteTokenRequest(1);
        }

        private void RefreshAccessToken()
        {
            ExecuteTokenRequest(0);
        }

        /// <summary>
        /// Request type 1 runs the new-token script with authmode APP, and type 0 runs the refresh
        /// script with the current refresh token. The timestamp is stored before the call, so the
        /// token's age is counted from the start of the request.
        /// </summary>
        private void ExecuteTokenRequest(int requestType)
        {
            pSQ parameters = new pSQ();
            SlF<SuZ> results = null;
            base.A.xN("_persist_token_timestamp", pik.F() + "");
            switch (requestType)
            {
                case 1:
                    parameters.s("authmode", "APP");
                    results = N("GetOAuthAccessToken.rsb", parameters, 0, (SiR)2);
                    break;
                case 0:
                    parameters.s("oauthrefreshtoken", GetRefreshToken());
                    results = N("RefreshOAuthAccessToken.rsb", parameters, 0, (SiR)2);
                    break;
            }
            // Only the first result row is used. Each non-empty field is written to both the live
            // property and its `_persist_` copy, which `SaveOAuthSettings` later writes out. A
            // blank field keeps the previous value.
            if (results.s() > 0)
            {
                SuZ row = results.SM(0);
                string value = row.LI("oauthaccesstoken");
                if (!aT.qE(value))
                {
                    base.A.u("oauthaccesstoken", value);
                    base.A.u("_persist_oauthaccesstoken", value);
                }
                value = row.LI("oauthaccesstokensecret");
                if (!aT.qE(value))
                {
                    base.A.u("oauthaccesstokensecret", value);
                    base.A.u("_persist_oauthaccesstokensecret", value);
                }
                value = row.LI("oauthrefreshtoken");
                if (!aT.qE(value))
                {
                    base.A.u("oauthrefreshtoken", value);
                    base.A.u("_persist_oauthrefreshtoken", value);
                }
                value = row.LI("expiresin");
                if (!aT.qE(value))
                {
                    base.A.u("expiresin", value);
                    base.A.u("_persist_oauthexpiresin", value);
                }
                value = row.LI("companyid");
                if (!aT.qE(value))
                {
                    base.A.u("companyid", value);
                    base.A.u("_persist_companyid", value);
                }
                value = row.LI("instanceurl");
                if (!aT.qE(value))
                {
                    base.A.u("instanceurl", value);
                    base.A.u("_persist_instanceurl", value);
                }
            }
        }

        /// <summary>
        /// Rates the token: 4 means no access token, 3 means the expiry or timestamp is unknown, 0
        /// means current, 2 means past 90% of its lifetime but within one extra second of it, and 1
        /// means beyond that. An expiry of -1 always rates 0. `long.Parse` throws on a non-numeric
        /// expiry or timestamp.
        /// </summary>
        private SiD.hq GetTokenState()
        {
            if (GetAccessToken().Length <= 0)
            {
                return (SiD.hq)4;
            }
            string expiresIn = GetExpiresIn();
            string timestamp = GetProperty("_persist_token_timestamp");
            if (expiresIn.Length <= 0 || timestamp.Length <= 0)
            {
                return (SiD.hq)3;
            }
            long expiresInSeconds = long.Parse(expiresIn);
            if (expiresInSeconds == -1L)
            {
                return (SiD.hq)0;
            }
            long issuedAt = long.Parse(timestamp);
            // Age and lifetime are both in the units of `pik.F()`, with expiresin multiplied by
            // 1000. For example, expiresin 3600 gives a lifetime of 3,600,000 and a threshold of
            // 3,240,000. An age of 3,300,000 rates 2, 3,700,000 rates 1, and 1,000,000 rates 0.
            long elapsed = pik.F() - issuedAt;
            long lifetime = expiresInSeconds * 1000L;
            if (elapsed > lifetime * 0.9)
            {
                if (elapsed < lifetime + 1000L)
                {
                    return (SiD.hq)2;
                }
                return (SiD.hq)1;
            }
            return (SiD.hq)0;
        }

        /// <summary>
        /// `D` is the object the lock-file polling waits on, and `i` guards `d`. Both are static,
        /// so every instance in the process shares them.
        /// </summary>
        static SiD()
        {
            D = new object();
            i = new object();
        }
    }

    /// <summary>
    /// Orders result rows by their COLUMN_NAME value and gives that value as a row's name.
    /// </summary>
    internal class SGi : ZX<SuZ>
    {
        public override int xK(SuZ left, SuZ right)
        {
            // A null row on either side is treated as equal to the other row.
            if (left == null || right == null)
            {
                return 0;
            }
            string[] keys = new string[] { "COLUMN_NAME" };
            int result = 0;
            try
            {
                foreach (string key in keys)
                {
                    string leftValue = left.LI(key);
                    string rightValue = right.LI(key);
                    // Uses `string.CompareTo`, which is a culture-sensitive comparison. Further
                    // keys would only be checked when the earlier ones are equal.
                    result = leftValue.CompareTo(rightValue);
                    if (result != 0)
                    {
                        break;
                    }
                }
            }
            catch (FF)
            {
            }
            // If reading a value throws `FF`, the result reached so far is returned, which is 0
            // with the single key here.
            return result;
        }

        protected internal override string Dh(SuZ row)
        {
            try
            {
                return row.LI("COLUMN_NAME");
            }
            catch (FF)
            {
                // A row that cannot supply COLUMN_NAME is named with `nUi.t`.
                return nUi.t;
            }
        }
    }
}
