/*
 * Describes one coding method by name, numeric id, input and output stream counts, and property
 * bytes. The default is LZMA with one stream each way and ByteDefaults.ekh properties.
 * FromMethodId keeps those counts and properties and replaces only the id and the name, which is
 * an empty string for unlisted ids.
 */
namespace Compression
{
    internal sealed class CoderInfo
    {
        internal string MethodName;
        internal int NumInStreams;
        internal int NumOutStreams;
        internal long MethodId;
		internal byte[] Properties;
        internal CoderInfo()
        {
            MethodName = "LZMA";
            NumInStreams = 1;
            NumOutStreams = 1;
            MethodId = 0x030101L;
			Properties = ByteDefaults.ekh;
        }

        /// <summary>
        /// True only for exactly one input and one output stream.
        /// </summary>
        internal bool HasSingleStreams()
        {
            bool isLzma = (NumInStreams == 1 && NumOutStreams == 1);
            return isLzma;
        }
		
        public static CoderInfo FromMethodId(long i)
        {
            CoderInfo result = new CoderInfo();
            result.MethodId = i;
            result.MethodName = MethodNames.GetMethodName(i);
            return result;
        }
    }
}
