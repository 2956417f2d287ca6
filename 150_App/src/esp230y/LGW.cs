/*
 * Serves row cursors from batches held in memory. ug first tries to read the next batch from the
 * current reader C; when that yields nothing, it opens the next batch, decompressing it with h
 * when flagged, and calls itself again, returning null only after the last batch.
 */
namespace esp230y
{
    internal sealed class LGW : LGq
    {
        private MIh<TSparkArrowBatch> batches;
        private int batchIndex;
        private LIV schema;
        private bool compressed;

        public LGW(WG settings, MIh<TSparkArrowBatch> batches, LIV schema, bool compressed) : base(settings)
        {
            this.batches = batches;
            this.schema = schema;
            // -1 means no batch has been opened yet; the first ug call moves to index 0.
            this.batchIndex = -1;
            this.compressed = compressed;
        }

        public override LGJ ug()
        {
            LIG batch;
            byte[] data, decompressed;
            LGJ result;
            if (this.C != null && this.C.a())
            {
                batch = this.ReadBatch(this.C, this.schema);
                if (batch != null)
                {
                    this.u = new LGJ(batch);
                    result = this.u;
                    return result;
                }
            }

            if (this.batchIndex < this.batches.qv() - 1)
            {
                this.batchIndex++;
                data = this.batches.Jx(this.batchIndex).U();
                if (this.compressed)
                {
                    decompressed = this.h(data);
                    this.C = new LIh(decompressed, 0, decompressed.Length);
                }
                else
                {
                    this.C = new LIh(data, 0, data.Length);
                }

                result = this.ug();
            }
            else
            {
                result = null;
            }

            return result;
        }

        public override void ub()
        {
        }

        private LIG ReadBatch(LIh reader, LIV schema)
        {
            LIU message = reader.X();
            LIJ header = message.V();
            LIG batch;
            // Only a message whose header D() is 3 is decoded, using the schema passed to the
            // constructor; any other message returns null, and ug then moves on to the next batch.
            if (header.D() == 3)
            {
                batch = reader.a(header, message.W(), message.D(), schema);
            }
            else
            {
                batch = null;
            }

            return batch;
        }
    }
}
