using System;

namespace QueryEngine
{
    /**
     * An RSS feed to be processed.
     */
    internal sealed class FeedCache : IStatementVisitor
    {
        /**
         * Writes the items of a feed to a cache file.
         *@param  ctxt      context
         *@param  items     feed items, the first one holds the feed header
         *@param  fileName  name of the cache file
         */
        public static void CacheFeed(ExecutionContext ctxt, NodeList items, string fileName)
        {
            if (items == null || items.n() == 0)
            {
                return;
            }

            if (fileName == null)
            {
                throw new ConnectionException("rsb:cache", "A file name should be specified to use feed caching.");
            }

            ResultRecord header = (ResultRecord)items.i(0);
            string cachedDate = System.DateTime.Now.ToString("r");
            IStreamStore fileService = (IStreamStore)ctxt.wC("file.service");
            ByteStreamBase outputStream = null;
            FeedWriter writer = null;

            try
            {
                try
                {
                    header.sg("rsb:cached_date", cachedDate ?? "");
                    outputStream = (ByteStreamBase)fileService.Js(fileName, "wf", true);
                    writer = new FeedWriter();
                    writer.dpe = header;
                    writer.F = outputStream;

                    for (int i = 1; i < items.n(); i++)
                    {
                        writer.uJ(null, (ResultRecord)items.i(i));
                    }
                }
                catch (System.IO.IOException ex)
                {
                    throw new ConnectionException("rsb:cache", "Failed to cache the feed due to the following error. " + CryptoException.e(ex));
                }
                catch (ConnectionException ex)
                {
                    if (writer != null)
                    {
                        writer.NP(null, ex);
                    }
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.QK(null);
                }

                if (outputStream != null)
                {
                    try
                    {
                        outputStream.hK();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /**
         * State of the feed call.
         * <p> The following are the indicator constants.</p>
         * <p> <tt>{@link #StateMerging}</tt></p> 
         * <p> <tt>{@link #StateIdle}</tt> </p>
         * <p> <tt>{@link #StateSkipped}</tt> </p>
         * <p> <tt>{@link #StateFiltering}</tt> </p>
         */
        public int State = StateIdle;
        /**
         * Last modified date of the cache file.
         */
        public string LastModified = null;
        /**
         * Name of the cache file.
         */
        public string FileName = null;
        /**
         * Current feed item.
         */
        public ResultRecord CurrentItem = null;
        /**
         * Cache mode.
         * <p> The following are the indicator constants.</p>
         * <p> <tt>{@link #ModeCached}</tt> </p>
         * <p> <tt>{@link #ModeNone}</tt> </p>
         */
        public int CacheMode = ModeNone;
        /**
         * Items read from the feed while they are merged with the cached feed.
         */
        private NodeList mergeSource = new NodeList();
        /**
         * Source the feed is read from.
         */
        private FeedSource source = null;
        /**
         * Items of the feed.
         */
        private NodeList items = new NodeList();
        /**
         * Whether items are also compared by their links.
         */
        public bool UseLinkKey = false;
        /** 
         * Whether the current query is appended to the feed URI.
         */
        public bool UseFeedKey = false;
        /**
         * Offset in the feed.
         */
        public int Offset = 0;
        /**
         * The URI of the RSS file.
         */
        private string feedUri = "";

        /** 
         * Constructs an RSS feed.
         *
         *@param spec path to the RSS file
         *@param uri the URI of the RSS file
         */
        public FeedCache(string spec, string uri)
            : base()
        {

            feedUri = uri;
            source = PathResolver.r(spec, uri);
        }

        /**
         * Constructs an RSS feed.
         * @param ctxt context
         * @param spec path to the RSS file
         *@param uri the URI of the RSS file
         *
         */
        public FeedCache(ExecutionContext ctxt, string spec, string uri)
            : base()
        {

            feedUri = uri;
            source = PathResolver.U(ctxt, spec, uri);
        }
        /**
           * Constructs an RSS feed.
           * @param ctxt context
           * @param uri the URI of the RSS file
           * @param inputStream statements that produce the feed
           */
        public FeedCache(ExecutionContext ctxt, string uri, IStatementBuilder inputStream)
            : base()
        {
            source = new ParsedOperation(inputStream);

        }

        /**
           * Determines whether two RSS items are the same. The guids are compared
           * when both items have one, otherwise the links are compared if allowed.
           * @param  previous  item to be compared
           * @param  endValue  another item to be compared
           * @param  guid      whether links may be compared
           *
           *@return                true if the items are the same
           */
        private bool IsSameItem(ResultRecord previous, ResultRecord endValue, bool guid)
        {

            string id1 = previous.sN("rss:guid", false);
            string id2 = endValue.sN("rss:guid", false);
            string blog1 = previous.sN("rss:link", false);
            string blog2 = endValue.sN("rss:link", false);

            if (id1 == null || id2 == null)
            {
                if (blog1 != null && blog2 != null && guid)
                {
                    if (blog1.Equals(blog2))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (id1.Equals(id2))
                {
                    return true;
                }
            }
            return false;
        }

        /** 
         *  Adds an RSS item to the RSS feed.
         *@param  ctxt  context
         *@param  rss   item to add
         */
        public void VisitStatement(ExecutionContext ctxt, ResultRecord rss)
        {
            ResultRecord r = ResultRecord.p(rss, false);
            items.t(r);
        }

        /**
         * Returns the RSS items as a collection
         *
         *@return NodeList of RSS items
         */
        public NodeList GetItems()
        {
            return this.items;
        }
        /**
         * Computes the RSS feed.
         *@param  ctxt  context
         */
        public void ProcessDefault(ExecutionContext ctxt)
        {
            this.Process(ctxt, new ResultRecord());
        }
        /**
         * Computes the RSS feed. Reads the feed, merges it with the cached feed if
         * necessary and caches the result.
         *@param  ctxt  context
         *@param  sectorTimesport  feed header
         */
        public void Process(ExecutionContext ctxt, ResultRecord sectorTimesport)
        {

            if (this.State == StateMerging || this.State == StateIdle || this.State == StateFiltering)
            {

                ResultRecord prev = new ResultRecord();
                ctxt.wx(prev);
                ctxt.wU(sectorTimesport);
                try
                {

                    if (!UseFeedKey)
                    {
                        ctxt.wq(new ResultRecord());
                    }

                    ctxt.wV(this);

                    this.source.ReadFeed(ctxt, false);

                    if (this.State == StateFiltering && this.items.n() <= 0)
                    {
                        LoadCached(ctxt);
                    }
                    else
                    {
                        items.H(sectorTimesport, 0);
                    }

                }
                finally
                {
                    ctxt.q();
                    ctxt.WD();
                    ctxt.z();
                    if (!UseFeedKey)
                        ctxt.V();

                }

                
            }
            else if (this.State == StateSkipped)
            {
                LoadCached(ctxt);
            }

            NodeList cachedItems = null;

            if (this.State == StateMerging)
            {
                //move the read items to a separate collection and load the cached feed
                this.mergeSource = this.items;

                items = new NodeList();

                LoadCached(ctxt);

                cachedItems = this.items;

                this.items = new NodeList();

                this.items.H(this.mergeSource.i(0), 0);

                //create an empty RSS item
                ResultRecord emptyRSS = new ResultRecord();
                emptyRSS.sg("rss:treatas", "");

                if (cachedItems.n() > 0)
                {
                    cachedItems.Remove(0);
                }

                cachedItems.H(emptyRSS, 0);


                //keep the items that are not in the cached feed
                for (int i = 1; i < this.mergeSource.n(); i++)
                {
                    ResultRecord thisRSS = (ResultRecord)this.mergeSource.i(i);

                    bool alreadyCached = false;

                    for (int j = i; j < cachedItems.n(); j++)
                    {
                        if (IsSameItem(thisRSS, (ResultRecord)cachedItems.i(j), UseLinkKey))
                        {
                            alreadyCached = true;
                            break;
                        }
                    }

                    if (!alreadyCached)
                    {
                        for (int j = i - 1; j >= 1 && j < cachedItems.n(); j--)
                        {
                            if (IsSameItem(thisRSS, (ResultRecord)cachedItems.i(j), UseLinkKey))
                            {
                                alreadyCached = true;
                                break;
                            }
                        }
                    }


                    if (!alreadyCached)
                    {
                        this.items.Add(thisRSS);

                        ResultRecord marker = new ResultRecord();

                        bool hasKey = false;

                        if (thisRSS.W("rss:guid") != null)
                        {
                            marker.sK("rss:guid", thisRSS.W("rss:guid"));

                            hasKey = true;

                        }

                        if (thisRSS.W("rss:link") != null && UseLinkKey)
                        {
                            marker.sK("rss:link", thisRSS.W("rss:link"));
                            hasKey = true;
                        }

                        if (hasKey)
                        {
                            //remember the item in the cached feed
                            cachedItems.Add(marker);
                        }
                    }
                }

            }

            if (FileName != null)
            {

                if (this.State == StateIdle || this.State == StateFiltering)
                {
                    CacheFeed(ctxt, items, FileName);
                }
                else if (this.State == StateMerging)
                {
                    CacheFeed(ctxt, cachedItems, FileName);
                }

            }


        }

        /**
         * Generates the URI of the RSS file based on the query
         *@param  uriStr  URI of the RSS file
         *@param  query   query
         *@return         complete URI
         */
        private string BuildUri(string uriStr, ResultRecord query)
        {

            string complete = uriStr;

            string otherQuery = PathResolver.G(query);

            if (!otherQuery.Equals(""))
            {
                complete = complete + "?" + otherQuery;
            }
            return complete;
        }

        /**
         * Return the ith RSS item.
         *@param  i  index
         *@return    item
         */
        public ResultRecord GetItem(int i)
        {
            try
            {
                return (ResultRecord)this.items.i(i);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /**
         * Return the number of RSS items.
         *@return    number of RSS items
         */
        public int GetCount()
        {
            return this.items.n();
        }

        private void LoadCached(ExecutionContext ctxt)
        {

            ConfigFile lastDateChecker;
            ResultRecord prev, rightNow;

            if (UseFeedKey)
            {
                PathResolver.yy(this.BuildUri(this.feedUri, ctxt.k()));
            }
            else
            {
                PathResolver.yy(this.feedUri);
            }


            if (this.CacheMode == ModeCached)
            {
                if (FileName == null)
                {
                    throw new ConnectionException("rsb:cache", "A file name should be specified to use feed caching.");
                }
                lastDateChecker = new ConfigFile(FileName);
                if (lastDateChecker.p())
                {
                    this.LastModified = new System.DateTime(lastDateChecker.a()).ToString("r");

                    try
                    {
                        prev = ctxt.W();
                        rightNow = new ResultRecord();
                        ctxt.wU(rightNow);
                        ctxt.wx(prev);
                        ctxt.wV(this);

                        string containerDignity = FileName;

                        if (containerDignity.IndexOf("://") != -1)
                        {
                            containerDignity = "file://" + containerDignity;
                        }

                        FileFeedSource fileCall = new FileFeedSource(containerDignity, true);
                        fileCall.ReadFeed(ctxt, false);
                        this.items.o(0, rightNow);
                    }
                    finally
                    {
                        ctxt.z();
                        ctxt.WD();
                        ctxt.q();

                    }
                }
            }
        }

        /**
         * Cache the feed in a file.
         */
        public static int ModeCached = 1;

        public static int StateIdle = 1;

        public static int StateSkipped = 2;

        public static int StateFiltering = 3;
        /**
         * Aggregation method
         */
        public static int StateMerging = 0;
        /**
         * Do not cache at all
         */
        public static int ModeNone = 0;
    }
}
