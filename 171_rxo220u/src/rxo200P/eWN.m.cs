/*
 * Wraps one eHW archive object for reading and writing an Excel package. The constructor creates
 * it and calls d(true). Callers then attach an input stream with B, look up, read or add named
 * entries, and close the input with n(). Flags such as WriteToFile, WriteToProgressEvent and
 * CloseStreamAfterCompress reach the archive as "key=value" strings through its ekT interface, and
 * are read back by passing the key alone.
 */
using System.IO;

namespace rxo200P
{
    /// <summary>
    /// EXCEL檔的壓縮封裝.<br></br>
    /// </summary>
    internal sealed class eWN : eWd, eWc
    {
        /// <summary>
        /// Created in the constructor and used by every method, so there is no null check before
        /// use.
        /// </summary>
        private eHW archive = null;

        /// 
        /// 建構式
        /// 
        public eWN() : base()
        {
            archive = new eHW(this, new object());
            archive.d(true);
        }

        /// 
        /// 設定輸入串流.
        /// 
        public void B(ePN stream)
        {
            archive.J(stream);
        }

        /// 
        /// 關閉輸入串流.
        /// <br></br>
        /// 如果沒有輸入串流,這裡就不會關閉.
        /// 
        public void n()
        {
            ePN stream = archive.k();
            if (stream != null)
            {
                try
                {
                    stream.Sq();
                }
                catch (IOException ex)
                {
                    // An IOException from closing is rethrown as eAA with code 501, with the
                    // original exception's text appended to the message.
                    throw new eAA(501, "Close input stream error:" + ex);
                }
            }
        }

        /// 
        /// 設定壓縮後是否關閉串流.
        /// 
        public void s(bool close)
        {
            if (close)
            {
                ((ekT)this.archive).t("CloseStreamAfterCompress=true");
            }
            else
            {
                ((ekT)this.archive).t("CloseStreamAfterCompress=false");
            }
        }

        /// 
        /// 取得壓縮後是否關閉串流的設定
        /// 
        public string J()
        {
            // Passing the key without "=value" reads the setting back, so this returns whatever
            // the archive reports for CloseStreamAfterCompress.
            string result = ((ekT)this.archive).t("CloseStreamAfterCompress");
            return result;
        }

        public void I()
        {
            this.archive.xu();
        }

        public void Q(string path)
        {
            this.archive.xE(path);
            this.archive.xN();
        }

        public void n(string path)
        {
            ((ekT)this.archive).t("WriteToFile=true");
            // Unlike Q, this only sets WriteToFile and calls xE with the path; xN is not called.
            archive.xE(path);
        }

        public eee Y(string path)
        {
            ((ekT)this.archive).t("WriteToProgressEvent=true");
            // Reading goes through a new eeN bound to the archive after the progress-event flag is
            // switched on; t() switches it off again before calling xK.
            eeN entry = new eeN(archive);
            entry.xP(path);
            eee result = entry;
            return result;
        }

        /// 
        /// 將檔名、內容加入.
        /// 
        public void m(string name, byte[] content)
        {
            this.archive.xv();
            // After xv(), the entry to fill is taken from the last index of X(), which is X().I()
            // - 1, and then given its name and bytes.
            HLA entry = (HLA)this.archive.X().g(this.archive.X().I() - 1);
            entry.U(name);
            entry.xc(content);
        }

        public void t()
        {
            ((ekT)this.archive).t("WriteToProgressEvent=false");
            this.archive.xK();
        }

        public void m(string name)
        {
            this.archive.c(name);
        }

        /// 
        /// 新增檔名內容.
        /// 
        public void X(string name, byte[] content)
        {
            ((ekT)this.archive).t("WriteToFile=true");
            this.archive.c(name);
            // emy is cleared before xv(), and the entry is then read from index 0 of X() rather
            // than the last index as in m(name, content); o() runs only after the name and content
            // are set.
            this.archive.emy.Clear();
            archive.xv();
            HLA entry = (HLA)this.archive.X().g(0);
            entry.U(name);
            entry.xc(content);
            this.archive.o();
        }

        /// 
        /// 判斷檔案是否存在.
        /// 
        public bool r(string name)
        {
            bool result = this.archive.m(name);
            return result;
        }

        public void qy(int row, bool[] flags)
        {
        }

        public void xR(int row)
        {
        }

        public void HC(string name, int target, int source, string sheet, bool[] flags)
        {
        }

        public void qw(string[] values, bool[] flags)
        {
        }

        public void qa(int row, string[] values)
        {
        }

        public void wL(byte[] data, string name, long size, int index)
        {
        }
    }
}
