namespace QueryRewriting
{
    using System;
    
    /// <summary>
    /// Parsed S3 Url Representation
    /// </summary>
    internal sealed class S3Location
    {
        
        /// <summary>
        /// S3 bucket id.
        /// </summary>
        private readonly string bucket;

        /// <summary>
        /// S3 key
        /// </summary>
        private readonly string key;

        /// <summary>
        /// Create a representation of given url
        /// </summary>
        private S3Location(string bucket, string key)
        {
            this.bucket = bucket;
            this.key = key;
        }

        /// <summary>
        /// Parse given url and get S3 representation
        /// </summary>
        public static S3Location Parse(string url)
        {
            // The prefix is searched anywhere in the text, not only at the start, and the match is
            // likely case-insensitive given how both strings are normalized.
            string text = StringUtil.Gf(url);
            int num = -1;
            int index = 0;
            while (index < S3Prefixes.Length)
            {
                int position = text.IndexOf(StringUtil.Gf(S3Prefixes[index]));
                if (position != -1)
                {
                    num = position + S3Prefixes[index].Length;
                    break;
                }

                index++;
            }

            bool init = num == -1;
            if (init)
            {
                throw new CodedException("S3Url", "Invalid S3 Url: " + url);
            }

            // Slicing uses the original url, so the bucket and key keep their case.
            string text2 = StringSlice.h(url, num);
            num = text2.IndexOf('/');
            init = num == -1;
            S3Location result;
            if (init)
            {
                result = new S3Location(text2, "");
            }
            else
            {
                result = new S3Location(StringSlice.s(text2, 0, num), StringSlice.h(text2, num + 1));
            }

            return result;
        }

        /// <summary>
        /// Get bucket name.
        /// </summary>
        public string GetBucket()
        {
            string result = this.bucket;
            return result;
        }

        /// <summary>
        /// Get key.
        /// </summary>
        public string GetKey()
        {
            string result = this.key;
            return result;
        }

        /// <summary>
        /// Check whether given string starts with any of the given prefixes and continues past it.
        /// </summary>
        public static bool StartsWithAnyPrefix(string url, string[] prefixes)
        {
            int i = 0;
            bool result;
            while (i < prefixes.Length)
            {
                string prefix = StringUtil.Gf(url);
                string text = StringUtil.Gf(prefixes[i]);
                // The prefix alone does not count; something must follow it.
                if (prefix.StartsWith(text) && prefix.Length > text.Length)
                {
                    result = true;
                    return result;
                }

                i++;
            }

            result = false;
            return result;
        }

        public static readonly string[] S3Prefixes = new string[]
        {
            "s3://"
        };
    }
}
