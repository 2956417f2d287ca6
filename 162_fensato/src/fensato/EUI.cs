/*
 * Holds read-only result-shaping options: a row scan depth, four boolean flags, the names of array
 * columns to expand and the array naming scheme. EUM.w builds the object once.
 */
using evdefen.tds;

namespace fensato
{
    internal sealed class EUI
    {
        // Row scan depth
        private readonly int rowScanDepth;
        // FlattenObjects
        private readonly bool flattenObjects;
        private readonly bool secondFlag;
        private readonly bool thirdFlag;
        private readonly bool fourthFlag;
        /// <summary>
        /// Expanded column names, each already made from a base column plus a per-index suffix, as
        /// built by EUM.w.
        /// </summary>
        private readonly string[] arrayColumns;
        private readonly ETC arrayNaming;

        public EUI(int rowScanDepth, bool flattenObjects, bool secondFlag, bool thirdFlag, bool fourthFlag, string[] arrayColumns, ETC arrayNaming)
        {
            this.rowScanDepth = rowScanDepth;
            this.flattenObjects = flattenObjects;
            this.secondFlag = secondFlag;
            this.thirdFlag = thirdFlag;
            this.fourthFlag = fourthFlag;
            this.arrayColumns = arrayColumns;
            this.arrayNaming = arrayNaming;
        }

        public bool r()
        {
            bool value = this.flattenObjects;
            return value;
        }

        public bool b()
        {
            bool value = this.secondFlag;
            return value;
        }

        public bool L()
        {
            bool value = this.thirdFlag;
            return value;
        }

        public bool T()
        {
            bool value = this.fourthFlag;
            return value;
        }

        public string[] Q()
        {
            string[] value = this.arrayColumns;
            return value;
        }

        /// <summary>
        /// True when any flag is set or at least one array column name exists; a null or empty
        /// column list on its own gives false.
        /// </summary>
        public bool f()
        {
            bool value = this.r() || this.b() || this.L() || this.T() || this.Q() != null && this.Q().Length > 0;
            return value;
        }

        public ETC K()
        {
            ETC value = this.arrayNaming;
            return value;
        }
    }
}
