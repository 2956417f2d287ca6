/*
 * Serves row cursors from result data fetched by link. The first ug call downloads the first link
 * itself and hands all later links to an LZ downloader that fills an LGN buffer; later calls take
 * chunks from that buffer in index order. Each body or chunk, decompressed with h when flagged,
 * becomes reader C, and ug recurses until a batch is found or no data is left. ub passes cleanup
 * on to the downloader when one exists.
 */
namespace esp230y
{
    internal sealed class LGX : LGq
    {
        private MIh<TSparkArrowResultLink> links;
        private int linkIndex;
        private LJ request;
        private LIk schema;
        private LZ downloader;
        private LGN buffer;
        private bool compressed;

        public LGX(WG settings, MIh<TSparkArrowResultLink> links, LJ request, bool compressed) : base(settings)
        {
            this.links = links;
            this.linkIndex = -1;
            this.request = request;
            this.compressed = compressed;
        }

        public override LGJ ug()
        {
            LIG batch;
            TSparkArrowResultLink first;
            LY call;
            LX client;
            byte[] body, data;
            La[] pending;
            int index;
            TSparkArrowResultLink link;
            long offset;
            string url;
            long size;
            byte[] chunk;
            LGJ result;
            if (this.C != null && this.C.a())
            {
                batch = this.ReadBatch(this.C);
                if (batch != null)
                {
                    this.u = new LGJ(batch);
                    result = this.u;
                    return result;
                }
            }

            // linkIndex is only ever -1 or 0: it marks whether the first link has been fetched,
            // since later links go through the buffer rather than through this index.
            if (this.linkIndex == -1)
            {
                this.linkIndex++;
                first = this.links.Jx(this.linkIndex);
                this.request.AX(first.E());
                call = new LY(this.request);
                client = new LX();
                // The first link's body is fetched here and feeds the first reader; only later
                // links go through the buffer.
                body = client.i(call, "get");
                if (this.compressed)
                {
                    data = this.h(body);
                    this.C = new LIh(data, 0, data.Length);
                }
                else
                {
                    this.C = new LIh(body, 0, body.Length);
                }

                if (this.links.qv() > 1)
                {
                    // Download indexes start at 0 for links[1], matching LGN's first expected
                    // index: with 4 links, links 1 to 3 get indexes 0, 1 and 2. Offset and size
                    // are narrowed from long to int.
                    pending = new La[this.links.qv() - 1];
                    index = 0;
                    while (index < pending.Length)
                    {
                        link = this.links.Jx(index + 1);
                        offset = link.M();
                        url = link.E();
                        size = link.F();
                        pending[index] = new La(index, (int)offset, (int)size, url);
                        index++;
                    }

                    this.buffer = new LGN(this.d);
                    this.downloader = new LZ(this.buffer, this.d);
                    this.downloader.h(pending);
                }

                result = this.ug();
            }
            else
            {
                // buffer is null when there was only one link, so reading ends once the first
                // reader is used up.
                if (this.buffer != null)
                {
                    chunk = this.NextChunk();
                    if (chunk != null)
                    {
                        if (this.compressed)
                        {
                            data = this.h(chunk);
                            this.C = new LIh(data, 0, data.Length);
                        }
                        else
                        {
                            this.C = new LIh(chunk, 0, chunk.Length);
                        }

                        result = this.ug();
                        return result;
                    }
                }

                result = null;
            }

            return result;
        }

        private byte[] NextChunk()
        {
            while (true)
            {
                // done is read before h, so a true value means every A call, including the final
                // one, finished before h looked; reading it afterwards could end early if the last
                // chunk landed in between.
                bool done = this.buffer.X();
                byte[] chunk = this.buffer.h();
                if (chunk == null)
                {
                    if (done)
                    {
                        return null;
                    }
                    else
                    {
                        // Nothing is ready yet, so the downloader's M is called before trying
                        // again.
                        this.downloader.M();
                    }
                }
                else
                {
                    return chunk;
                }
            }
        }

        public override void ub()
        {
            if (this.downloader != null)
            {
                this.downloader.L();
            }
        }

        private LIG ReadBatch(LIh reader)
        {
            LIU message = reader.X();
            LIJ header = null;
            if (message != null)
            {
                header = message.V();
                // A message whose header D() is 1 is read into schema, which is kept from the
                // first one only, and the following message is read in its place.
                if (header.D() == 1)
                {
                    if (this.schema == null)
                    {
                        this.schema = reader.E(header);
                    }

                    message = reader.X();
                }
            }

            if (message != null)
            {
                header = message.V();
                if (header.D() == 3)
                {
                    return reader.X(header, message.W(), message.D(), this.schema);
                }
            }

            return null;
        }
    }
}
