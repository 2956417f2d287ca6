/*
 * Adapts the generic HFq base to the element types HWN, HeF and HeL. It creates a fresh element on
 * each request, hands out three long-lived ePU lists, and rejects five config property names
 * before base.uN sees them. It also relays two callbacks to the owner when that owner is a HiX;
 * the owner is checked once in the constructor, so the relay target is fixed for the object's
 * life.
 */
namespace rxo200P
{
    internal class HWB : HFq<HWN, HeF, HeL>
    {
        /// <summary>
        /// Created once per instance; HfC, HfM and HfL return these same objects on every call, so
        /// all callers share one list each.
        /// </summary>
        ePU bucketList = new ePU();
        ePU objectList = new ePU();
        ePU partList = new ePU();

        /// <summary>
        /// Remains null unless the owner is a HiX, and while it is null, Di and E drop their calls
        /// without any error.
        /// </summary>
        HiX eventSink = null;

        public HWB(object owner, object settings)
            : base( owner, settings, 9 ) {
            bool notSink = !( owner is HiX );
            if ( !notSink ) {
                eventSink = (HiX)owner;
            }
        }

        protected internal override HWN HfG() {
            HWN result = new HWN();
            return result;
        }
        protected internal override HeF HfE() {
            HeF result = new HeF();
            return result;
        }
        protected internal override HeL Hfq() {
            HeL result = new HeL();
            return result;
        }
        protected internal override ePU HfC() {
            ePU result = this.bucketList;
            return result;
        }
        protected internal override ePU HfM() {
            ePU result = objectList;
            return result;
        }
        protected internal override ePU HfL() {
            ePU result = partList;
            return result;
        }
        /// <summary>
        /// Any of the five listed names throws error 202 before base.uN is reached; every other
        /// name is passed through unchanged.
        /// </summary>
        protected internal override string uN(eAq property) {
            string result;
            bool allowed = !property.k("EnableTransferAcceleration")
                      && !property.k("UseTransferAcceleration")
                      && !property.k("ProductToken")
                      && !property.k("UserToken")
                      && !property.k("UseServerSideEncryption");
            if ( !allowed ) {
                throw new eAA( 202, "Unknown config property name \"" + property.W() + "\"." );
            }
            result = base.uN( property );
            return result;
        }
        public override void Di(int first, int second, bool[] flags) {
            bool hasSink = !( eventSink == null );
            if ( hasSink ) {
                eventSink.Di( first, second, flags );
            }
        }
        public override void E(int code, string value1, string value2, long length, string value3, string value4, string value5) {
            bool hasSink = !( eventSink == null );
            if ( hasSink ) {
                eventSink.C( code, value1, value2, length, value3, value4, value5 );
            }
        }
    }
}
