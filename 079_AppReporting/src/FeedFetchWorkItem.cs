/*
 * Fetches one feed and keeps a copy of each record in collectedRecords for the caller to read
 * after the fetch, as FeedDiffOperation does. Before delegating to FeedWorkItem.Fetch, it reads
 * user, password and auth under ConfigPrefix. Only when all three are present does it pass an
 * AuthenticationSettings for FeedUrl to the batch's U; an unrecognised scheme leaves N unset.
 */
using System;

namespace App.Reporting {
  internal sealed class FeedFetchWorkItem : FeedWorkItem {
    public string ConfigPrefix;
    public ObjectList2 collectedRecords = new ObjectList2();

    public override void Fetch() {
      // FeedDiffOperation gives both of its items the same Input context, and this lock keeps
      // their credential setup from interleaving when one runs on the pool.
      lock (Input) {
        string user = Input.lG(ConfigPrefix + "user");
        string password = Input.lG(ConfigPrefix + "password");
        string authScheme = Input.lG(ConfigPrefix + "auth");

        if (user != null && password != null && authScheme != null) {
          AuthenticationSettings auth = new AuthenticationSettings();
          auth.E = user;
          auth.U = password;
          auth.bfb = FeedUrl;

          if (authScheme.ToLower().Equals("basic")) {
            auth.N = 0;
          } else if (authScheme.ToLower().Equals("digest")) {
            auth.N = 1;
          } else if (authScheme.ToLower().Equals("ntlm")) {
            auth.N = 4;
          } // if

          FeedRequestBatch batch = ((IFeedHost) Connection).E();
          batch.U(auth);
        } // if
      } // lock

      base.Fetch();
    } // Fetch

    public override void ProcessRecord(FeedItem record) {
      // Each record is copied into a fresh item from Connection, so the stored entries are
      // separate from the record object the fetch passes in.
      FeedItem clone = Connection.li(); //make a copy
      clone.Mu(record);
      collectedRecords.Add(clone);
    } // ProcessRecord
  } // FeedFetchWorkItem
} // ns
