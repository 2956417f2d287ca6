/*
 * Collects one side of a feed diff. Fetch registers credentials read from inputs named with
 * Prefix, such as feed:user, and then runs the base fetch. uZ stores a copy of every item in
 * Items, which FeedDiffOperation matches afterwards.
 */
namespace rro150C {
    using System;
    using System.Threading;
    using Wid;


    internal sealed class DiffFeedFetcher : FeedFetcher {
        public string Prefix;
        public WgE Items = new WgE();

        public override void Fetch() {
            string user, password, auth;
            ZN credentials;
            WBK engine;
            bool locked = false;
            WdK lockTarget = null;
            try {
                // Caller is locked while its prefixed inputs are read, because the other fetcher
                // of the diff may read the same context from a pool thread.
                Monitor.Enter(lockTarget = this.Caller, ref locked);
                user = this.Caller.mX(this.Prefix + "user");
                password = this.Caller.mX(this.Prefix + "password");
                auth = this.Caller.mX(this.Prefix + "auth");
                bool skip;
                // Credentials are registered only when user, password and auth are all present. An
                // unrecognised auth still registers them, with K left at its default.
                skip = user == null || password == null || auth == null;
                if (!skip) {
                    credentials = new ZN();
                    credentials.U = user;
                    credentials.i = password;
                    credentials.bgr = this.FeedUrl;
                    skip = !auth.ToLower().Equals("basic");
                    if (!skip) {
                        credentials.K = 0;
                    }
                    else {
                        skip = !auth.ToLower().Equals("digest");
                        if (!skip) {
                            credentials.K = 1;
                        }
                        else {
                            skip = !auth.ToLower().Equals("ntlm");
                            if (!skip) {
                                credentials.K = 4;
                            }
                        }
                    }
                    engine = ((WdV)this.Context).p();
                    engine.f(credentials);
                }
            }
            finally {

                bool skip = !locked;
                if (!skip) {
                    Monitor.Exit(lockTarget);
                }
            }
            
            // The download runs after the lock is released, so the two fetchers can download at
            // the same time.
            base.Fetch();
        }

        public override void uZ(WMW item) {
            // A fresh item from Context.mO receives the copy, so Items holds its own objects
            // rather than the one passed in.
            WMW copy = this.Context.mO();
            copy.CopyFrom(item);
            this.Items.Add(copy);
        }
    }
}
