/*
 * Wraps another WMc and expands its listing: iE, OO and Ov pass straight through, while iq feeds
 * entries whose Y() is false back into the wrapped iq when subdirectories are enabled and returns
 * only entries whose Y() is true.
 */
using rxo200P;

namespace rxo200P {
    sealed class WTR : WMc {
        private readonly WMc writer;
        private ked<WPB> gicLocations;
        private readonly bool includeSubdirectories;
        private readonly int retrievalDepth;

        public WTR(WMc writer, WPX xmlGetMetaConnInfo) {
            this.writer = writer;

            this.includeSubdirectories = LF.Cf(xmlGetMetaConnInfo.U("IncludeSubdirectories"), false);
            this.retrievalDepth = LF.Ch(xmlGetMetaConnInfo.U("DirectoryRetrievalDepth"), -1);
        }

        public void iE(WPB writeTable) { 
            //Use the wrapped delegate.
            this.writer.iE(writeTable);
        }

        public WPB[] iq(WPB readTable) {
            // A new collection per call, so results from an earlier iq never carry into this one.
            this.gicLocations = new ked<WPB>();

            this.r(this.writer.iq(readTable), 0);

            WPB[] resultSet = gicLocations.F(typeof(WPB));

            return resultSet;
        }

        public void OO() {
            //Use the wrapped delegate.
            this.writer.OO();
        }

        public void Ov() {
            //Use the wrapped delegate.
            this.writer.Ov();
        }

        private void r(WPB[] locations, int depth) {
            foreach (WPB location in locations){
                if(location.Y()){
                    this.gicLocations.Add(location);
                }else if (this.includeSubdirectories && (this.retrievalDepth == -1 || depth < this.retrievalDepth)){
                    // Entries from the first listing sit at depth 0; with retrievalDepth 1 their
                    // sub-listings are read at depth 1, where 1 < 1 fails, so nothing deeper is
                    // read. A retrievalDepth of -1 removes the limit. Entries with Y() false that
                    // aren't expanded are dropped.
                    this.r(this.writer.iq(location), depth + 1);
                }
            }
        }
    }
}
