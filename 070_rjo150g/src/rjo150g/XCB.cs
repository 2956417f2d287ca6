namespace rjo150g {
    using System;
    using System.IO;

    /** 
     * Returns the directory name from the path represented by the attribute value.
     * <rsb:info title='[rss:attr | dirname()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The directory name.'/></rsb:info>
     **/
    internal class XCB : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The directory name.'/></rsb:info>";
            return doc;
        }
        /**
         * Returns the resulting formatted string.
         *
         * @param  input         The original value.  
         * @param  parameters    Additional parameters specified for this format.
         * @return            The formatted string.
         **/
        public override String Lh(String input, System.String[] parameters) {
            String value = input;
            String[] args = parameters;
            // Null or empty paths give an empty result without touching the file system.
            if (Xor.Xk(value)) {
                return "";
            }
            try {
                return Xor.XJ(value);
            } catch (Exception) {
                // Fallback splits at the last slash of either kind; a path with no slash is
                // returned whole.
                int index = Math.Max(value.LastIndexOf("\\"), value.LastIndexOf("/"));
                String dir = value;
                if (index >= 0) {
                    dir = Xry.P(value, 0, index);
                }
                // A bare relative marker yields an empty directory name.
                if (dir.Equals("..") || dir.Equals(".")) {
                    return "";
                }
                return dir;
            }
        }
    }

    /**
     * Returns the directory name from the path represented by the attribute value.
     **/
    internal class XCl : XCB {
    }

}
