/*
 * Link to outside documentation: a description, a URL and vendor extensions, with a hash code
 * built from all three.
 */
namespace fn220P
{
    internal class ExternalDocs
    {
        private string description;

        private string url;

        private kuf<string, object> vendorExtensions = new kuf<string, object>();

        public ExternalDocs()
        {
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public void SetUrl(string value)
        {
            url = value;
        }

        /// <summary>
        /// Multiplies by 31 at each step and counts null fields as 0. With description and URL both
        /// null the result is 29791 plus the map's hash, and in an unchecked context any overflow
        /// wraps.
        /// </summary>
        public override int GetHashCode()
        {
            int prime = 31;
            int hash = 1;
            hash = prime * hash + (description == null ? 0 : description.GetHashCode());
            hash = prime * hash + (url == null ? 0 : url.GetHashCode());
            hash = prime * hash + (vendorExtensions == null ? 0 : vendorExtensions.GetHashCode());
            int result = hash;
            return result;
        }
    }
}
