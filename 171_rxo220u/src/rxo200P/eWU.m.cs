/*
 * Collects image files from an Excel package's xl/media folder in two parallel lists, where the
 * name and the content at the same index belong together. m reads one entry from a package only if
 * its file name is new and the package reports that the path exists. h writes every collected file
 * back under "xl/media/" in insertion order.
 */
using System;
namespace rxo200P
{
    /// <summary>
    /// 記錄EXCEL(.xlsx)檔中/xl/media/資料夾下的檔案.<br></br>
    /// 以陣列方式儲存檔名與內容.<br></br>
    /// </summary>
    internal sealed class eWU
    {
        private ePU fileNames;
        private ePU fileContents;

        /// 
        /// 建構式
        /// 
        public eWU()
        {
            fileNames = new ePU(0);
            fileContents = new ePU(0);
        }

        /// 
        /// 判斷檔案是否在集合內
        /// 
        public bool B(string name)
        {
            bool result = -1 != IndexOf(name);
            return result;
        }

        /// 
        /// 讀取一個檔案並放入集合內.
        /// 
        public void m(eWN package, string path)
        {
            // The name starts after the last '/'; when the path has no '/' the index passed is 0.
            string name = eAg.lT(path, path.LastIndexOf("/") + 1);
            // Duplicates are judged by file name alone, so a second path ending in the same name
            // is ignored.
            if (this.B(name))
            {
                return;
            }
            if (!package.r(path))
            {
                return;
            }
            // Content is read through an eeH over the package entry's F, using xP, xq and then J;
            // xE is called on the reader after both lists are updated.
            eeH reader = new eeH(package.Y(path).F);
            reader.xP(path);
            reader.xq();
            // Each call adds content and name together, so both lists stay the same length.
            this.fileContents.Add((object)reader.J());
            this.fileNames.Add((object)name);
            reader.xE();
        }

        /// 
        /// 將檔案寫回.
        /// 
        public void h(eWN package)
        {
            for (int i = 0; i < this.fileNames.I(); i++)
            {
                package.m(string.Concat((object)"xl/media/", this.fileNames.g(i)), (byte[])this.fileContents.g(i));
            }
        }

        /// 
        /// 取得檔名在集合中的索引,找不到時回傳-1.
        /// 
        private int IndexOf(string name)
        {
            if (this.fileNames.I() <= 0)
            {
                return -1;
            }
            for (int i = 0; i < this.fileNames.I(); i++)
            {
                if (name.Equals((string)this.fileNames.g(i)))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
