namespace rxo200P {
    // Validates the CRC-32 checksum stored at the end of the data.
    internal sealed class HsW : Hsi {
        static HsW() {
            // HHP reads f bytes, the first four of which hold the CRC.
            f = 8;
        }

        protected internal override void HHP() {
            var trailer = B(f);
            // Masking keeps the stored value as an unsigned 32-bit number, so a CRC with the top
            // bit set still equals the long that Sj returns.
            long storedCrc = t(trailer, 0, 4) & 0xFFFFFFFFL;
            long secondValue = t(trailer, 4, 4) & 0xFFFFFFFFL;
            if (storedCrc != w.Sj())
                throw new eAA(127, "The CRC-32 checksum is incorrect.");
        }

        public override void Sq() {
            // hbb makes Sq run once; it is set only after the check passes.
            if (!hbb) {
                if (k != 0) {// If CRC is not 0 (aka not disabled)
                    if (w != null) {
                        if ((long)(uint)k != w.Sj()) // Unsigned comparison
                            throw new eAA(127, "The CRC checksum is incorrect.");
                    }
                }

                if (hbd)
                    L.Sq();
                hbb = true;
            }
        }
    }
}
