/*
 * Tracks a resource index for a sync session and offers connect, commit, validate and drain
 * operations over a base session. The index starts at -1 and is only changed by ID, which stores
 * it for the "OneDriveResourceIndex" key. CommitPending reads that index when it is in range, and
 * otherwise builds a fresh item. Most operations call base.y(name) before their own follow-up
 * call.
 */
using NetSuiteConnector;
namespace NetSuiteConnector
{
    internal sealed class ResourceIndexSession : SyncSessionBase
    {
        private SyncContext context;
        private int resourceIndex;
        public ResourceIndexSession(object owner, object settings, SyncContext syncContext) : base(owner, settings)
        {
            context = syncContext;
            // -1 means no index yet; the range check in CommitPending rejects it.
            resourceIndex = -1;
        }
        protected override internal string ID(SyncSource source)
        {
            string result;
            // For this key, either the index is stored from b() and an empty string returned, or
            // the current index is returned as text; any other key goes to the base.
            if (source.d("OneDriveResourceIndex"))
                if (!source.J())
                    result = string.Concat(resourceIndex);
                else
                {
                    resourceIndex = source.b();
                    result = "";
                }
            else
                result = base.ID(source);
            return result;
        }
        public void Disconnect(string name)
        {
            base.y(name);
            this.kC();
        }
        public void CommitPending(string name)
        {
            SyncItem item = new SyncItem();
            // With Sy() at 3, indexes 0 to 2 are used and 3 or -1 falls to the else branch.
            if (this.ki() && resourceIndex >= 0 && resourceIndex < Sy())
            {
                var existing = ow(resourceIndex);
                this.H(existing.e());
                this.u(existing.M());
            }
            else
            {
                p("", name, "", item);
                kw().Clear();
                // The new item becomes the only entry of kw().
                kw().Add(item);
            }
            try
            {
                base.y(name);
                this.kN();
            }
            finally
            {
                // Runs even when y or kN throws, so the values set from the existing entry do not
                // persist.
                this.H("");
                this.u("");
            }
        }
        public bool TryValidate(string name)
        {
            var item = new SyncItem();
            bool valid;
            try
            {
                p("", name, "", item);
                valid = true;
            }
            catch (EdiException)
            {
                valid = false;
            }
            return valid;
        }
        public void DrainAll(string name)
        {
            base.y(name);
            // kp runs at least once and repeats while T(ke()) is positive.
            do
                this.kp();
            while (this.T(this.ke()) > 0);
        }
        public void DisconnectWith(string name, string value)
        {
            base.y(name);
            this.oQ(value);
        }
        public void Close(string name)
        {
            this.Disconnect(name);
        }
        public void CommitWith(string name, string value)
        {
            var item = new SyncItem();
            this.p("", name, "", item);
            // The value is set after p fills the item and before it replaces the list contents.
            item.r(value);
            this.kw().Clear();
            this.kw().Add(item);
            base.y(name);
            this.kO();
        }
        public void OpenWith(string name, string value)
        {
            base.y(name);
            this.e(true);
            this.oN(value);
        }
        public void SplitAndSync(string name, string combined)
        {
            var firstItem = new SyncItem();
            var secondItem = new SyncItem();
            var firstPart = new Slot();
            var secondPart = new Slot();
            // Fills both slots from combined; the first slot then names the second item.
            SyncHelper.i(combined, firstPart, secondPart, true);
            p("", name, "", firstItem);
            p("", firstPart.r(), "", secondItem);
            base.y(name);
            this.u(firstItem.M());
            base.V(secondItem.M(), secondPart.r());
        }
    }
}
