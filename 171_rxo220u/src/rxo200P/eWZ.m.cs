/*
 * Holds a picture's description data: a map of eUi items keyed by each item's J(), an HFe offset,
 * an inFront flag, and a prefix and suffix placed around the offset's text. n() builds the full
 * coordinate string as prefix, then the offset's V() text, then suffix. c(key) returns the
 * matching item's s(), or an empty string when the key is absent.
 */
namespace rxo200P
{
    /// <summary>
    /// 圖片描述的相關說明.
    /// </summary>
    internal sealed class eWZ
    {
        private string name = "";
        private ejj<string, eUi> descriptions = new ejj<string, eUi>();
        private HFe offset = new HFe();

        private string prefix = "";
        private string suffix = "";
        private string title = "";

        private bool inFront = false;

        /// 
        /// 建構式
        /// 
        public eWZ(string name)
        {
            this.name = name;
        }

        /// 
        /// 取得位置是否放在前面
        /// 
        public bool t()
        {
            bool result = this.inFront;
            return result;
        }

        /// 
        /// 設定位置是否放在前面
        /// 
        public void r(bool value)
        {
            this.inFront = value;
        }

        /// 
        /// 將舊的集合資訊存入.
        /// 
        public void g(ePU items)
        {
            for (int i = 0; i < items.I(); i++)
            {
                eUi item = (eUi)items.g(i);
                // Each item is stored under the key from its own J(), so later lookups in c use
                // that same key.
                this.descriptions.c(item.J(), item);
            }
        }

        public void I(string value)
        {
            // The offset's text is set through zj and read back through V in Q().
            offset.zj(value);
        }

        public void l(string value)
        {
            prefix = value;
        }

        public void k(string value)
        {
            suffix = value;
        }

        public string Q()
        {
            string result = offset.V();
            return result;
        }

        /// 
        /// 取得完整的坐標字串.
        /// 
        public string n()
        {
            // With prefix and suffix still at their default empty strings, the result equals Q().
            string result = prefix + this.Q() + suffix;
            return result;
        }

        /// 
        /// 透過鍵值取得描述
        /// 
        public string c(string key)
        {
            string result;
            // A missing key gives an empty string, so callers cannot tell an absent key from an
            // empty description.
            if (this.descriptions.U(key))
            {
                eUi item = this.descriptions.t(key);
                result = item.s();
            }
            else
            {
                result = "";
            }
            return result;
        }
    }
}
