/*
 * Groups nine StateSlot objects and one integer count. Reset calls G on every slot and zeroes
 * count, each string getter returns j of its own slot, and Clone makes a shallow copy whose slot
 * references are shared with the source.
 */
namespace Aggregates
{
    internal sealed class StateBundle : System.ICloneable
    {
        private StateSlot header = new StateSlot();
        private StateSlot footer = new StateSlot();
        private StateSlot prefix = new StateSlot();
        private StateSlot suffix = new StateSlot();

        /// <summary>
        /// count is the only field held directly rather than through a StateSlot, so Reset assigns
        /// 0 and Clone copies its value outright.
        /// </summary>
        private int count;
        private StateSlot separator = new StateSlot();
        private StateSlot template = new StateSlot();
        private StateSlot locale = new StateSlot();

        private StateSlot culture = new StateSlot();
        private StateSlot encoding = new StateSlot();

        public void Reset()
        {
            header.G();
            footer.G();
            prefix.G();
            suffix.G();
            count = 0;
            separator.G();
            template.G();
            locale.G();
            culture.G();
            encoding.G();
        }

        /// <summary>
        /// Each string getter passes straight through to j on its matching slot and adds no
        /// caching, defaulting or null handling of its own.
        /// </summary>
        public string GetHeader()
        {
            var result = header.j();
            return result;
        }

        public string GetFooter()
        {
            var result = footer.j();
            return result;
        }

        public string GetPrefix()
        {
            var result = prefix.j();
            return result;
        }

        public string GetSuffix()
        {
            var result = suffix.j();
            return result;
        }

        public int GetCount()
        {
            var result = count;
            return result;
        }

        public string GetSeparator()
        {
            var result = separator.j();
            return result;
        }

        public string GetTemplate()
        {
            var result = template.j();
            return result;
        }

        public string GetLocale()
        {
            var result = locale.j();
            return result;
        }

        public string GetCulture()
        {
            var result = culture.j();
            return result;
        }

        public string GetEncoding()
        {
            var result = encoding.j();
            return result;
        }

        /// <summary>
        /// MemberwiseClone copies count by value but copies only the slot references, so a later
        /// Reset on either object calls G on slots the other one also uses.
        /// </summary>
        public object Clone()
        {
            var result = MemberwiseClone();
            return result;
        }
    }
}
