/*
 * Sealed QbSdkException subtype whose only constructor forwards an integer and a string to the
 * base.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;
namespace QbXmlRequests
{
        internal sealed class CodedRecord : QbSdkException
        {
            public CodedRecord(int nPage, string sItem) : base(nPage, sItem) {   }
		}
}
