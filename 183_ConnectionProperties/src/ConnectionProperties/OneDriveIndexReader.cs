/*
 * Reads and changes resources through the base reader, adding one integer setting,
 * OneDriveResourceIndex, that starts at -1 and is reached through ApplyConfig. Rewind uses the
 * stored index to pick an existing record when it is in range; otherwise it builds a new record
 * from the path. Each public method passes its first argument to E before doing its own steps.
 */
#pragma warning disable 1591
namespace ConnectionProperties {
    internal sealed class OneDriveIndexReader : SyncReaderBase {

        private ChunkHandler chunkHandler;

        private int OneDriveResourceIndexValueField;

        public OneDriveIndexReader(object ah, object ao, ChunkHandler aq) : base(ah, ao) {
            this.chunkHandler = aq;
            this.OneDriveResourceIndexValueField = -1;
        }

        /// <summary>
        /// If the entry is name only, this returns the current index as text, for example "-1";
        /// otherwise it stores the entry's integer and returns an empty string. Any other key goes
        /// to the base class.
        /// </summary>
        protected internal override string ApplyConfig(SettingEntry ah) {
            string ao;
            if ((ah.MatchesKey("OneDriveResourceIndex") == true)) {
                if ((ah.IsNameOnly() == true)) {
                    ao = (this.OneDriveResourceIndexValueField + "");
                }
                else {
                    this.OneDriveResourceIndexValueField = ah.GetInteger();
                    ao = "";
                }
            }
            else {
                ao = base.ApplyConfig(ah);
            }
            return ao;
        }

        public void Detach(string ah) {
            this.E(ah);
            this.T();
        }

        public void Rewind(string ah) {
            ResourceRecord aq = new ResourceRecord();
            ResourceRecord ao;
            // The index is used only while U() is true and the index is at least 0 and below xk().
            // For example, an index of 2 with xk() equal to 2 takes the else branch.
            if (((this.U() == true) 
                        && ((this.OneDriveResourceIndexValueField >= 0) 
                        && (this.OneDriveResourceIndexValueField < this.xk())))) {
                ao = this.GK(this.OneDriveResourceIndexValueField);
                this.N(ao.H());
                this.j(ao.M());
            }
            else {
                this.E("", ah, "", aq);
                this.w().Clear();
                // After Clear and Add, the collection holds exactly this one record.
                this.w().Add(aq);
            }
            try {
                this.E(ah);
                this.i();
            }
            finally {
                this.N("");
                this.j("");
            }
        }

        public bool TryOpen(string ah) {
            ResourceRecord ao = new ResourceRecord();
            try {
                this.E("", ah, "", ao);
                return true;
            }
            catch (PgpException ) {
                return false;
            }
        }

        public void DrainAll(string ah) {
            this.E(ah);
            int ao;
            // The body runs at least once and repeats while GetError() measures longer than zero.
            do  {
                this.xo();
                ao = this.MeasureLength(this.GetError());
            }
            while ((ao > 0));
        }

        public void Bind(string ah, string ao) {
            this.E(ah);
            this.U(ao);
        }

        public void Release(string ah) {
            this.Detach(ah);
        }

        public void Assign(string ah, string ao) {
            ResourceRecord aq = new ResourceRecord();
            this.E("", ah, "", aq);
            aq.sj(ao);
            this.w().Clear();
            this.w().Add(aq);
            this.E(ah);
            this.xx();
        }

        public void Select(string ah, string ao) {
            this.E(ah);
            this.U(true);
            this.w(ao);
        }

        public void Transfer(string ah, string ao) {
            ResourceRecord aq = new ResourceRecord();
            ResourceRecord at = new ResourceRecord();
            ByteBuffer2 az = new ByteBuffer2();
            ByteBuffer2 ba = new ByteBuffer2();
            // The second argument is split into two buffers. The first part is resolved into at,
            // and the second part is passed to R.
            PathSplitter.N(ao, az, ba, true);
            this.E("", ah, "", aq);
            this.E("", az.a(), "", at);
            this.E(ah);
            this.j(aq.M());
            this.R(at.M(), ba.a());
        }
    }
}
