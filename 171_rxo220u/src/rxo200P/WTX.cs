/*
 * Adapts WTg to the WMc calls: iE downloads the object named by writeTable to the status listener,
 * iq lists the location named by readTable, and OO and Ov tell the listener before passing on to
 * the WTg instance.
 */
using System.Management;
using rxo200P;

namespace rxo200P {
    class WTX : WMc {
        private readonly WPX xmlGetMetaConnInfo;
        private readonly WPg statusListener;

        /// <summary>
        /// Replaced by each iE and iq call, so OO and Ov reach only the latest WTg; null before the
        /// first call.
        /// </summary>
        WTg objectList = null;

        internal WTX(WPX xmlGetMetaConnInfo, WPg statusListener) {
            this.xmlGetMetaConnInfo = xmlGetMetaConnInfo;
            this.statusListener = statusListener;
        }

        public void iE(WPB writeTable) {
            // Downloads the object named by writeTable and passes it to the status
            // listener.
            objectList = new WTg(xmlGetMetaConnInfo.n(), xmlGetMetaConnInfo.p());
            objectList.X(writeTable.X(), statusListener);
        }

        public WPB[] iq(WPB readTable) {
            objectList = new WTg(xmlGetMetaConnInfo.n(), xmlGetMetaConnInfo.p());
            ked<WPB> resultList = objectList.Y(readTable.X());
            WPB[] resultObjects = resultList.F(typeof(WPB));

            return resultObjects;
        }

        public void OO() {
            statusListener.F();
            if (objectList != null) {
                objectList.o();
            }
        }

        public void Ov() {
            statusListener.r();
            if (objectList != null) {
                objectList.k();
            }
        }

        public static int[] B() {
            int[] result = new int[] {5};
            return result;
        }
    }
}
