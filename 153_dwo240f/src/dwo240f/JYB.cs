/*
 * Receives client callbacks and ignores every event except two. It decodes direction-1 bytes and
 * passes the decoded characters straight to the WM output.
 */
using System;

namespace dwo240f
{
	internal class JYB : Jg, Js, VC
	{
		private WM output;
		private LD decoder;
		private MelmeTro.RSBException error;

		public void gs(int statusCode, string description)
		{
		}
		public void r(string connectionEvent, int statusCode, string description)
		{
		}
		public void gg(int statusCode, string description)
		{
		}
		public void gs(int direction)
		{
		}
		public void gD(int errorCode, string description)
		{
		}
		public void gJ(string field, string value)
		{
		}
		public void k(int logLevel, string message, string logType)
		{
		}
		public void gV(string location, bool[] accept)
		{
		}
		public void D(string name, string value, string expires, string domain, string path, bool secure)
		{
		}
		public void V(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
		}
		public void gg(string text)
		{
		}
		public void gD(int direction)
		{
		}
		public void P(string httpVersion, int statusCode, string description)
		{
		}

		public void V(int direction, long bytesTransferred, int percentDone, byte[] data)
		{
			// After the first failure, later chunks are skipped. The failure is kept as an
			// RSBException, and any other exception type is wrapped in EM.
			if (direction == 1 && error == null)
			{
				try
				{
					decoder.Q(data, 0, data.Length);
				}
				catch (System.Exception e)
				{
					error = e is MelmeTro.RSBException ? (MelmeTro.RSBException) e : new EM(e);
				}
			}
		}

		/// <summary>
		/// Receives characters produced by the decoder and writes them to output unchanged.
		/// </summary>
		public void gs(char[] buffer, int offset, int count)
		{
			output.gD(buffer, offset, count);
		}
	}
}
