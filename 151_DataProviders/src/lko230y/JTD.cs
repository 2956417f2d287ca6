/*
 * Uploads a blob to Azure Blob storage as a list of blocks. Dx turns each data chunk from the base
 * class into a JZJ job on the Fhn pool, gives it a fresh block id and records that id in blockIds
 * in chunk order. xZ later sends the Put Block List request that commits those ids and then
 * empties the list, so Dx must run before xZ for each blob. DD queues a JZx job that deletes the
 * blob. The listener methods forward job start, finish and failure to esu, split by job kind.
 */
using System;

namespace lko230y
{
    internal sealed class JTD : JTc, Jl, JTV
    {
        /// <summary>
        /// Counts issued block ids. It starts at 1 in the constructor and is never reset, so ids
        /// keep growing across commits.
        /// </summary>
        private int blockCounter;

        private JTU settings;

        /// <summary>
        /// Block ids in the order the chunks were queued, which is the order the commit lists them,
        /// not the order the uploads finish.
        /// </summary>
        private FUD<string> blockIds = new FUD<string>();

        public override void Dx()
        {
            Fhn fhn = (Fhn)X;
            FUD<OU> chunks = base.l();

            for (int i = 0; i < chunks.YV(); i++)
            {
                // The id is made here, before the job runs, so the commit order follows chunk
                // order even when the pool finishes uploads out of order.
                string blockId = this.NextBlockId();
                fhn.U(new JZJ(chunks.Lx(i), settings, e, blockId));
                blockIds.Add(blockId);
            }
        }

        /// <summary>
        /// Builds the next id: the counter value as text, left-padded with zeros to ten digits
        /// after the "block" text the builder starts with, then passed through aE.Bm. Counter 1
        /// gives "1", nine zeros are added, and "block0000000001" goes to aE.Bm. The padding keeps
        /// every id the same length for numbers of up to ten digits.
        /// </summary>
        private string NextBlockId()
        {
            string number = aE.FT(this.blockCounter++);
            JJE builder = new JJE("block");

            for (int i = number.Length; i < 10; i++)
                builder.CM("0");

            builder.CM(number);
            string blockId = aE.Bm(builder.ToString());
            return blockId;
        }

        public void xZ(JTw b)
        {
            Exception failure = null;
            JJ request = null;

            try
            {
                request = this.BuildCommitRequest(b);
                Jw client = new Jw();

                // Up to three attempts reuse the same request. An Om failure is logged when a
                // logger exists and is tried again; any other exception ends the loop at once.
                // After three Om failures the last one is kept.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        client.G(request, "PUT");
                        // Clears an error left by an earlier attempt, so a later success is not
                        // reported as a failure.
                        failure = null;
                        break;
                    }
                    catch (Om retryError)
                    {
                        if (e != null && e.OH() != null)
                            e.OH().EJ(3, "[AzureBlobCloudClient] ", "retry commit, error: " + aE.Ji(retryError));

                        failure = retryError;
                    }
                    catch (Exception error)
                    {
                        failure = error;
                        break;
                    }
                }
            }
            finally
            {
                if (request != null)
                    request.P();

                // Runs even on failure, so the next blob starts from an empty id list.
                blockIds.Clear();
            }

            // Wraps whatever failure remains in a YO that carries its text.
            if (failure != null)
                throw new YO("[AzureBlobCloudClient]", "Failed to put blocks, error: " + aE.Ji(failure), failure);
        }

        /// <summary>
        /// Builds the signed Put Block List request: the URL is host/container/path with
        /// comp=blocklist, the XML body has one Latest element per recorded id, and a SharedKey
        /// Authorization header is added.
        /// </summary>
        private JJ BuildCommitRequest(JTw b)
        {
            JRG options = FUx.R();
            iG.X(options, e);
            string account = settings.f;
            string host = JZB.R(account);
            string container = settings.s;
            string blobName = b.R();
            string blobPath = JTm.m(b.F(), blobName);
            string url = new JJE().CM("").CM(host).CM("/")
                .CM(container)
                .CM("/")
                .CM(blobPath)
                .CM("?")
                .CM("blocklisttype=all&comp=blocklist").ToString();

            JJE body = new JJE();
            body.CM("<?xml version=\"1.0\" encoding=\"utf-8\"?>").CM("<BlockList>");

            for (int i = 0; i < blockIds.YV(); i++)
                body.CM("<Latest>").CM(blockIds.Lx(i)).CM("</Latest>");

            body.CM("</BlockList>");
            JD request = new JD(options, e.OH());
            byte[] payload = aE.JF(body.ToString(), "utf-8");
            string date = JZB.R();

            // Shared-key string to sign: the verb, then one line each for content encoding,
            // language, length, MD5, type, date, the four conditional headers and range, then
            // x-ms-date and the resource with its query parameters. The length, the "text/plain"
            // type and the date here must equal the headers set below, or the signature will not
            // match.
            string stringToSign = new JJE()
                .CM("PUT").CM("\n")
                .CM("\n")
                .CM("\n")
                .CM(payload.Length + "\n")
                .CM("\n")
                .CM("text/plain\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("x-ms-date:").CM(date).CM("\n")
                .CM("" + "/")
                .CM(account)
                .CM("/")
                .CM(container)
                .CM("/")
                .CM(blobPath)
                .CM("\n")
                .CM("blocklisttype:all\ncomp:blocklist").ToString();

            byte[] key = aE.JR(settings.E);
            request.adg(url);
            string authorization = JZB.R(account, key, stringToSign);
            request.FR(authorization);
            request.Fa("text/plain");
            request.B("Content-Length", string.Empty + payload.Length);
            request.B("x-ms-date", date);
            request.B("x-ms-version", "2015-02-21");
            JTm.I(request, b.B());
            request.Jn(true);
            JJ result = new JJ(request, true);
            result.X(payload);
            return result;
        }

        /// <summary>
        /// Queues a single job that sends DELETE for the blob.
        /// </summary>
        public override void DD()
        {
            Fhn fhn = (Fhn)X;
            fhn.U(new JZx(settings, e));
        }

        public void EN(Fnn b)
        {
        }

        public void EY(Fnn b)
        {
        }

        public void Ep(Fnn b)
        {
        }

        /// <summary>
        /// JTl jobs (the block uploads) report to DZ and JTT jobs (the delete) report to gE. Other
        /// job kinds and a null esu are ignored. Eb and Z use the same split.
        /// </summary>
        public void Ep(Fnn b, JT d)
        {
            if (esu != null)
            {
                if (d is JTl)
                {
                    esu.DZ();
                }
                else if (d is JTT)
                {
                    esu.gE();
                }
            }
        }

        public void Eb(Fnn b, JT d)
        {
            if (esu != null)
            {
                if (d is JTl)
                    esu.gf();
                else if (d is JTT)
                    esu.gs();
            }
        }

        public void Z(Fnn b, JT d, Exception f)
        {
            if (esu != null)
            {
                if (d is JTl)
                    esu.Ds(f);
                else if (d is JTT)
                    esu.Di(f);
            }
        }

        protected internal JTD(JTU b, wJ d) : base(d)
        {
            // Pool size comes from the "MaxThreads" option through aE.Fn, with 5 as the fallback.
            int f = aE.Fn(d.OM("MaxThreads"), 5);
            X = new Fhn(this, f);
            settings = b;
            this.blockCounter = 1;
        }
    }
}
