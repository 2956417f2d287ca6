/*
 * Fetches one side of a join and keeps a copy of each record it receives in Items. Fetch registers
 * that side's prefixed credentials with the shared request batch while holding a lock on the
 * context, then leaves the actual fetch to the base work item outside the lock.
 */
using System;
using System.Threading;
namespace App.Reporting
{
internal sealed class JoinSideFetcher:FeedWorkItem
{
    public ValueList Items=new ValueList();
    private string inputPrefix;
    
    internal JoinSideFetcher(IRequestContext d,string e,string f)
    {
        this.Connection=(this.Input=d);
        FeedUrl=e;
        inputPrefix=f;
    }
    
    /// <summary>
    /// A FeedException during the copy is ignored, and the copy, possibly only partly filled, is
    /// still added.
    /// </summary>
    public override void ProcessRecord(FeedItem eu)
    {
        FeedItem sx;
        sx=Connection.CreateItem();
        try
        {
            sx.CopyFrom(eu);
        }
        catch (FeedException)
        {
        }
        Items.Add(sx);
    }
    
    public override void Fetch()
    {
        // Locked because both sides share one context and may run on different threads.
        // Credentials are added only when user, password and auth are all given; basic maps to
        // scheme 0, digest to 1, and other values leave the default.
        Monitor.Enter(this.Input);
        try
        {
            string sr;
            sr=Input.GetInput(inputPrefix+"user");
            string nx;
            nx=Input.GetInput(inputPrefix+"password");
            string lr;
            lr=Input.GetInput(inputPrefix+"auth");
            if (sr!=null && nx!=null && lr!=null)
            {
                AuthenticationSettings f;
                f=new AuthenticationSettings();
                f.User=sr;
                f.Password=nx;
                f.Url=FeedUrl;
                if (lr.Equals("basic"))
                {
                    f.Scheme=0;
                }
                else if (lr.Equals("digest"))
                {
                    f.Scheme=1;
                }
                FeedRequestBatch de;
                de=((IFeedHost)(object)Connection).GetRequestBatch();
                de.AddCredentials(f);
            }
        }
        finally
        {
            Monitor.Exit(this.Input);
        }
        base.Fetch();
    }
}
}
