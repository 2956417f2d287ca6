/*
 * Lists local directories and streams a file's bytes to the status listener. iq builds one WPB per
 * directory entry. iE takes a stream from the connection info or opens the file itself, then
 * pushes it to the listener in chunks until input ends or OO sets abort. Ov closes the stream only
 * when iE opened it.
 */
using System;
using rxo200P;

namespace rxo200P {
    class WTc : WMc{
        private readonly WPg statusListener;
        private readonly WPX xmlGetMetaConnInfo;
        private WMT inputStream = null;
        /// <summary>
        /// Set by OO and checked before each chunk read, so a read already under way still
        /// completes.
        /// </summary>
        private bool abort = false;

        public WTc(WPX xmlGetMetaConnInfo, WPg statusListener){
            this.xmlGetMetaConnInfo = xmlGetMetaConnInfo;
            this.statusListener = statusListener;
        }

        public WPB[] iq(WPB readTable) {
            try{
                string fullpath = readTable.X();
                // The path is made to end with iTq.X() so entry names can be appended directly.
                if(!fullpath.EndsWith(iTq.X())){
                    fullpath = fullpath + iTq.X();
                }

                isg nsFile = new isg(null);

                isy[] fileList = nsFile.yD(fullpath, "*", "all");
                // A null listing yields an empty array rather than an error.
                if (fileList == null) return new WPB[0];

                WPB[] resultList = new WPB[fileList.Length];
                int resultIndex = 0;
                foreach (isy file in fileList) {
                    string fileName = file.K;
                    bool isDirectory = LF.CY(file.g, "dir");
                    if (isDirectory) {
                        fileName = fileName + iTq.X();
                    }
                    // Directories get iTq.X() appended to their path and false as the fourth
                    // argument; files keep their name and get true.
                    resultList[resultIndex++] = new WPB(xmlGetMetaConnInfo.Y(), fullpath + fileName, file.K, !isDirectory, file.S);
                }
                return resultList;
            }catch(System.Exception e){
                throw WPA.d(e);
            }
        }

        public void iE(WPB writeTable) {
            try {
                if(xmlGetMetaConnInfo.t() != null) {
                    inputStream = xmlGetMetaConnInfo.t();
                }else{
                    string filepath = writeTable.X();
                    WPA.W(filepath);

                    // With RowScanDepth at 1000, the size passed to WMX.k is 1000*2048 =
                    // 2,048,000.
                    int buffsize = LF.Ch(xmlGetMetaConnInfo.U("RowScanDepth"), 1000);
                    inputStream = WMX.k(filepath, false, buffsize*2048);
                }

                if (inputStream.Oq()) {
                    inputStream.GG(0, WMg.W);
                }

                sendFileToMemBuffers();
            }catch(System.Exception x){
                throw WPA.d(x);
            }
        }

        public void OO() {
            abort = true;

            statusListener.F();
        }

        public void Ov() {
            statusListener.r();

            // If the connection info supplies the stream, it belongs to the
            // istream connector and will be closed there.  Otherwise the file
            // was opened into a buffer here, and that buffer will still be
            // open at this point.  Close it here.
            if (xmlGetMetaConnInfo.t() == null && inputStream != null) {
                try {
                    inputStream.Pa();
                } catch (System.Exception) {
                }
            }
        }

        public static int[] d() {
            int[] result = new int[]{13, 17};
            return result;
        }

        private void sendFileToMemBuffers() {
            int len = 10240;
            byte[] b = new byte[len];
            int bytesRead;
            long ptr = 0;

            // b is reused for every read of up to 10240 bytes, and only its first bytesRead bytes
            // are valid each time. ptr is the running total: a 25,000-byte file read in full
            // chunks reports 10240, 20480 and 25000.
            while (!abort && (bytesRead = inputStream.aa(b, 0, len)) > 0) {
                ptr += bytesRead;
                statusListener.r(1, ptr, 0, b, 0, bytesRead);
            }

            // Runs once after the loop, whether it ended because input ran out or because of
            // abort.
            statusListener.b(1);
        }
    }
}
