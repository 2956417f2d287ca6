/*
 * Stores the file name it was built with; cl returns null when KK.aG(v_xpath) holds, otherwise
 * C(i) for the first i below S() where jNR.J(v_xpath, o(i)) is true, else null, and cj is true
 * only when the stored name is non-null and equals the argument.
 */
using System;

namespace dwo230R
{
    sealed class QdW : QTx, QTp
    {
        private string fileName = null;

        public QdW(string fileName)
        {
            this.fileName = fileName;
            this.H(true);
            this.U("ResolveXPathOnSet=False");
        }

        public string cl(string v_xpath)
        {
            if (KK.aG(v_xpath))
            {
                return null;
            }

            int count = S();
            for(int i=0; i < count; i++)
            {
                if(jNR.J(v_xpath, o(i)))
                {
                    return C(i);
                }
            }

            return null;
        }

        public bool cj(string fileName)
        {
            bool isImmutable = (this.fileName != null && this.fileName.Equals(fileName));
            return isImmutable;
        }
    }
}
