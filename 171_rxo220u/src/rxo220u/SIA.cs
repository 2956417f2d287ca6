/*
 * Wraps another storage handler and passes every operation to it unchanged except listing, which
 * it expands recursively. Fv resets the shared entries list, reads the IncludeSubdirectories and
 * DirectoryRetrievalDepth settings, then hands the inner listing to Collect. Collect walks that
 * listing depth-first, adding each item and listing it again through the inner handler when j() is
 * false, subdirectories are enabled and the depth limit allows.
 */
namespace rxo220u
{
    internal sealed class SIA : SMQ, IX
    {
        private readonly SMQ inner;

        private readonly Seh context;

        private SIl entries;

        private bool includeSubdirectories;

        private int maxDepth;

        public SIA(SMQ inner, Seh context)
        {
            this.inner = inner;
            this.context = context;
        }

        public void Fr(SeS resource)
        {
            this.inner.Fr(resource);
        }

        public void Bk()
        {
            this.inner.Bk();
        }

        public SIl Fv(SeS resource)
        {
            this.entries = Sen.h();
            this.includeSubdirectories = pO.QH(this.context.K("IncludeSubdirectories"), false);
            this.maxDepth = pO.Qw(this.context.K("DirectoryRetrievalDepth"), -1);
            this.Collect(this.inner.Fv(resource), 0);
            return this.entries;
        }

        public bool Fu(SeS resource)
        {
            return this.inner.Fu(resource);
        }

        public void NP(SeS source, SeS destination)
        {
            this.inner.NP(source, destination);
        }

        public void NQ(SeS source, SeS destination)
        {
            this.inner.NQ(source, destination);
        }

        public void Ng(SeS resource, cIZ content)
        {
            this.inner.Ng(resource, content);
        }

        public void yI()
        {
            this.inner.yI();
        }

        private void Collect(JQl<SeS> items, int depth)
        {
            foreach (SeS item in items)
            {
                this.entries.Add(item);
                // A maxDepth of -1 turns the depth limit off. With maxDepth 1, items at depth 0
                // are expanded, and their children at depth 1 are added but not expanded.
                if (item.j() || !this.includeSubdirectories || this.maxDepth != -1 && depth >= this.maxDepth)
                {
                    continue;
                }
                this.Collect(this.inner.Fv(item), depth + 1);
            }
        }
    }
}
