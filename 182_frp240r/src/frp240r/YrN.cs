/*
 * Adapts YHz, with 3 as its third argument, to an owner of type YcY, adding a rename operation and
 * an OverwriteOnRename setting held in ezb. ResetSettings sets ezb to true and resets eza and l.
 * It runs from the constructor and again after each ZG. Ap reads and writes OverwriteOnRename
 * itself, refuses six other names with error 202, and passes the rest to the base. x builds a
 * rename request whose Overwrite header depends on ezb.
 */
namespace frp240r
{
    internal sealed partial class YrN : YHz<uHu, uHH, uHK>
    {
        public YrN(object owner, object context)
            : base(owner, context, 3)
        {
            w = new YSV();
            this.b = new YSV();
            m = new YSV();
            eza = new YrP();
            this.l = new YrW();
            ezc = null;
            if (owner is YcY)
            {
                ezc = (YcY)owner;
            }

            ResetSettings();
        }

        private void ResetSettings()
        {
            ezb = true;
            eza.rKe();
            this.l.u();
        }

        protected internal override uHu rKo()
        {
            uHu result = new uHu();
            return result;
        }

        protected internal override uHH rKS()
        {
            uHH result = new uHH();
            return result;
        }

        protected internal override uHK rKw()
        {
            uHK result = new uHK();
            return result;
        }

        protected internal override YSV rKN()
        {
            YSV list = w;
            return list;
        }

        protected internal override YSV rKH()
        {
            YSV list = this.b;
            return list;
        }

        protected internal override YSV rKD()
        {
            YSV list = m;
            return list;
        }

        public override void ZG()
        {
            base.ZG();
            ResetSettings();
        }

        protected internal override string Ap(VXM property)
        {
            string result;
            // Handled before the refusal check, so this name never reaches the base.
            if (property.Y("OverwriteOnRename"))
            {
                if (property.Y())
                {
                    // A read returns bool text such as "True"; a write stores property.c() and
                    // returns "".
                    result = "" + ezb.ToString();
                    return result;
                }

                ezb = property.c();
                result = "";
                return result;
            }

            // StorageClass is refused here in addition to the five names the Ycl and YcP classes
            // refuse.
            if (property.Y("EnableTransferAcceleration") || property.Y("UseTransferAcceleration") || property.Y("StorageClass") || property.Y("ProductToken") || property.Y("UserToken") || property.Y("UseServerSideEncryption"))
            {
                throw new uXP(202, "Unknown config property name \"" + property.u() + "\".");
            }

            result = base.Ap(property);
            return result;
        }

        public void x(string sourcePath, string destinationPath)
        {
            // prefix is always false from here, so the prefix header is never sent through x.
            RenameObject(sourcePath, destinationPath, false);
        }

        private void RenameObject(string sourcePath, string destinationPath, bool prefix)
        {
            // PB runs before any header is added. M then fills url from ejg and the source path,
            // the Destination header carries the target path, and q receives the URL, 8 and an
            // empty string.
            PB();
            uMP url = new uMP();
            M(base.ejg.t(), sourcePath, url);
            h("Destination", destinationPath);
            // ezb starts as true, so Overwrite is sent unless OverwriteOnRename was set to false.
            if (ezb)
            {
                h("Overwrite", "true");
            }

            if (prefix)
            {
                h("X-Wasabi-Prefix", "true");
            }

            q(url.t(), 8, "");
        }

        public override void FX(int first, int second, bool[] flags)
        {
            if (ezc != null)
            {
                ezc.FX(first, second, flags);
            }
        }

        public override void Q(int number, string first, string second, long length, string third, string fourth, string fifth)
        {
            if (ezc != null)
            {
                ezc.J(number, first, second, length, third, fourth, fifth);
            }
        }
    }
}
