/*
 * Builds a TLN from an optional content ID, content type, file name and TWm data. Every
 * constructor chains to the four-argument one, which applies each value only when it is non-empty
 * or non-null and then always passes "attachment" to h.
 */
namespace reo220Q
{
    internal sealed class TLT : TLN
    {
        public TLT() : this("", "", null, "")
        {
        }

        /// <summary>
        /// contentType goes into the first parameter and fileName into the second, matching the
        /// four-argument signature.
        /// </summary>
        public TLT(string fileName, string contentType) : this(contentType, fileName, null, "")
        {
        }

        public TLT(string fileName, TWm data) : this("", fileName, data, "")
        {
        }

        /// <summary>
        /// Empty strings and null data are skipped. A null string argument throws
        /// NullReferenceException at its Length check.
        /// </summary>
        public TLT(string contentType, string fileName, TWm data, string contentId)
        {
            bool skip = contentId.Length <= 0;
            if(!skip)
            {
                c(contentId);
            }
            
            skip = contentType.Length <= 0;
            if(!skip)
            {
                X(contentType);
            }
            
            skip = fileName.Length <= 0;
            if(!skip)
            {
                Ca(fileName);
            }
            
            skip = data == null;
            if(!skip)
            {
                h(data);
            }
            
            h("attachment");
        }

        public TWm o()
        {
            TWm data = La();
            return data;
        }

        public override void Ca(string fileName)
        {
            base.Ca(fileName);
            // P gets the file name only when o() already returns data; otherwise only the base
            // call runs.
            bool noData = o() == null;
            if(!noData)
            {
                this.P(fileName);
            }
            
        }

        public void X(string contentType)
        {
            this.Am(contentType);
        }

        public void h(TWm data)
        {
            bool isNull = data == null;
            if(!isNull)
            {
                // With non-null data, P gets R() before AO is called. Null data skips P but still
                // reaches AO.
                this.P(this.R());
            }
            
            this.AO(data);
        }

        public override object Clone()
        {
            // MemberwiseClone is shallow, so reference-typed fields stay shared with the original.
            object copy = this.MemberwiseClone();
            return copy;
        }
    }

}
