/*
 * Wraps a base component with path-based operations: most public methods pass the path to U and
 * then call one base operation. It also keeps a resource index, read and written through the
 * "OneDriveResourceIndex" setting in Gc, which Y(string) uses to choose an entry. Methods that
 * build a dOO do so through a("", path, "", info) before the operation runs.
 */
using System;
using PLC.Web;
using PLC.Threading;
namespace dds240O
{
    internal sealed class dgX : dgH
    {
        private dgB owner;
        private int resourceIndex;
        public dgX(object first, object second, dgB ownerComponent) : base(first, second)
        {
            owner = ownerComponent;
            // -1 means no selection; Y treats any negative index as none.
            this.resourceIndex = -1;
        }
        protected internal override string Gc(IWP setting)
        {
            string value;
            // Only this one setting is handled here; all others go to the base class.
            bool notIndex = !setting.F("OneDriveResourceIndex");
            if (!notIndex)
            {
                notIndex = !setting.a();
                if (!notIndex)
                {
                    // A -1 index comes back as "-1".
                    value = "" + this.resourceIndex;
                } else
                {
                    // Stores the value from s() and returns an empty string.
                    this.resourceIndex = setting.s();
                    value = "";
                }
            } else
            {
                value = base.Gc(setting);
            }
            return value;
        }
        public void x(string path)
        {
            U(path);
            bY();
        }
        public void Y(string path)
        {
            try
            {
                dOO info = new dOO();
                dOO resource;
                // The index must be non-negative and below bF(): with bF() returning 3, index 2
                // selects an entry and 3 falls back to path lookup.
                bool noSelection = !Z() || this.resourceIndex < 0 || !(this.resourceIndex < bF());
                if (!noSelection)
                {
                    resource = this.LC(this.resourceIndex);
                    this.k(resource.i());
                    m(resource.T());
                } else
                {
                    a("", path, "", info);
                    // Leaves the looked-up entry as the only item in R().
                    this.R().Clear();
                    this.R().Add((Object) info);
                }
            } finally
            {
            }
            try
            {
                U(path);
                bn();
            } finally
            {
                // Clears the values set above even if U or bn throws, so they do not carry into
                // later calls.
                this.k("");
                m("");
            }
        }
        public bool a(string path)
        {
            dOO info = new dOO();
            try
            {
                a("", path, "", info);
                return true;
            } catch (WIk)
            {
            }
            return false;
        }
        public void F(string path)
        {
            U(path);
            bool more;
            do
            {
                bv();
                // Repeats bv until U on k() returns zero or less.
                more = ((Ozk)this).U(this.k()) > 0;
            }
            while (more);
        }
        public void v(string path, string target)
        {
            U(path);
            this.Lg(target);
        }
        public void v(string path)
        {
            // Same as x.
            x(path);
        }
        public void w(string path, string content)
        {
            dOO info = new dOO();
            a("", path, "", info);
            info.xc(content);
            this.R().Clear();
            this.R().Add((Object) info);
            U(path);
            bo();
        }
        public void Y(string path, string target)
        {
            U(path);
            w(true);
            this.Ld(target);
        }
        public void R(string path, string target)
        {
            dOO sourceInfo = new dOO();
            dOO targetInfo = new dOO();
            WLk targetFolder = new WLk();
            WLk targetName = new WLk();
            // Splits target into folder and name; the folder is looked up like the source path,
            // and n gets its T() plus the bare name.
            OzX.F(target, targetFolder, targetName, true);
            a("", path, "", sourceInfo);
            a("", targetFolder.R(), "", targetInfo);
            U(path);
            m(sourceInfo.T());
            this.n(targetInfo.T(), targetName.R());
        }
    }
}
