/*
 * Implements gl, gd and CZ with callbacks that ignore their input, except two. g passes
 * stream-type-1 byte buffers to decoder, and Q hands character chunks to parser. A decoding
 * failure is kept in error, as the CQ itself or wrapped in dQ.
 */
using System;

namespace ehp200V
{
	internal class SKf : gl, gd, CZ
	{
		private SB parser;

		private dx decoder;


		private CQ error;

		public void W(int iHandle, string strName)
		{
		}

		public void e(string strName, int iHandle, string strValue)
		{
		}

		public void H(int iHandle, string strName)
		{
		}

		public void H(int iHandle)
		{
		}

		public void M(int iHandle, string strName)
		{
		}

		public void O(string strName, string strValue)
		{
		}

		public void X(int iHandle, string strName, string strValue)
		{
		}

		public void b(string strEncoding, bool[] sslBuffering)
		{
		}

		public void d(string strContentTypeValue, string strTagName, string strNamespaceValue, string strDataTypeValue, string strAttributeValue, bool sslBuffering)
		{
		}

		public void g(byte[] evdeFenValue, string strTagName, string strNamespaceValue, string strDataTypeValue, bool[] sslBuffering)
		{
		}

		public void M(string ssoTokenValue)
		{
		}

		public void O(int totalStreamSize)
		{
		}

		public void i(string strName, int iHandle, string strValue)
		{
		}

		public void g(int streamType, long lDataWritten, int len, byte[] buffer)
		{
            // Once error is set, later buffers are skipped, so only the first failure is recorded.
            if (streamType == 1 && error == null)
            {
                try
                {
                    decoder.s(buffer, 0, buffer.Length);
                }
                catch (Exception ex)
                {
                    error = ((!(ex is CQ)) ? new dQ(ex) : ((CQ)ex));
                }
            }
        }

		public void Q(char[] buffer, int off, int len)
		{
			parser.j(buffer, off, len);
		}
	}
}
