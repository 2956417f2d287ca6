/*
 * Worker that takes chunks from a shared NeX until it returns null, gets a downloader for each
 * from the owner and runs it. On failure the exception is stored in the chunk's F field, where the
 * reading side picks it up, and then rethrown, which ends this worker.
 */
namespace owo240q
{
    using System;

    internal sealed class NeW : NR
    {
        private Neu owner;
        private NeX queue;
        private string name;

        public NeW(int index, Neu owner, NeX queue)
        {
            this.owner = owner;
            this.queue = queue;
            this.name = "ChunkDownloader - " + index;
        }

        public string U()
        {
            string result = this.name;
            return result;
        }

        public void Qg(eRv context)
        {
            NBX chunk = null;
            while ((chunk = this.queue.i()) != null)
            {
                Nei downloader = this.owner.b(chunk);
                this.owner.a(chunk);
                try
                {
                    downloader.w();
                }
                catch (Exception ex)
                {
                    chunk.F = ex;
                    throw;
                }
                this.owner.X(this.name);
            }
        }
    }
}
