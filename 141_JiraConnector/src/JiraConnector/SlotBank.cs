/*
 * Groups nine ValueSlot fields and an integer counter behind per-slot string readers, a Reset that
 * calls D on every slot and zeroes the counter, and a shallow Clone. Each reader only forwards to
 * its slot's a method, so what it returns depends on ValueSlot.
 */
namespace JiraConnector
{
    internal sealed class SlotBank : System.ICloneable
    {
        private int counter = 0;
        /// <summary>
        /// The counter is zeroed between the fourth and fifth D calls, so if an earlier D throws,
        /// the counter and the later slots stay unchanged.
        /// </summary>
        public void Reset()
        {
            this.first.D(); this.second.D(); this.third.D(); this.fourth.D();
            this.counter = 0;
            this.fifth.D(); this.sixth.D(); this.seventh.D(); this.eighth.D(); this.ninth.D();
        }
        /// <summary>
        /// Nothing is cached or checked here, and every other Read method follows this same pattern
        /// for its own slot.
        /// </summary>
        public string ReadFirst()
        {
            var value = this.first.a();
            return value;
        }
        public string ReadSecond()
        {
            var value = this.second.a();
            return value;
        }
        public string ReadThird()
        {
            var value = this.third.a();
            return value;
        }
        public string ReadFourth()
        {
            var value = this.fourth.a();
            return value;
        }
        /// <summary>
        /// The counter starts at zero and Reset sets it back to zero.
        /// </summary>
        public int GetCounter()
        {
            var value = this.counter;
            return value;
        }
        public string ReadFifth()
        {
            var value = this.fifth.a();
            return value;
        }
        public string ReadSixth()
        {
            var value = this.sixth.a();
            return value;
        }
        public string ReadSeventh()
        {
            var value = this.seventh.a();
            return value;
        }
        public string ReadEighth()
        {
            var value = this.eighth.a();
            return value;
        }
        public string ReadNinth()
        {
            var value = this.ninth.a();
            return value;
        }
        /// <summary>
        /// MemberwiseClone copies every field as it stands without running field initializers, so
        /// the clone gets copies of these slot fields rather than newly created ValueSlot objects.
        /// </summary>
        public object Clone()
        {
            var value = this.MemberwiseClone();
            return value;
        }
        /// <summary>
        /// Field initializers create every slot before the constructor body runs, so no slot field
        /// starts null.
        /// </summary>
        ValueSlot first = new ValueSlot();
        ValueSlot second = new ValueSlot();
        ValueSlot third = new ValueSlot();
        ValueSlot fourth = new ValueSlot();
        ValueSlot fifth = new ValueSlot();
        ValueSlot sixth = new ValueSlot();
        ValueSlot seventh = new ValueSlot();
        ValueSlot eighth = new ValueSlot();
        ValueSlot ninth = new ValueSlot();
    }
}
