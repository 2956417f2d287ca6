/*
 * Implements the handler interfaces, leaving every callback empty except HandleData. HandleData
 * acts only on kind 1: it gives the bytes to reader and, when a sink is set, submits reader's
 * result to that sink. A MetadataException from either step is stored in lastError instead of
 * propagating, while other exception types still escape.
 */
using System.Xml.Xsl;
using System.Data;
using System.Data.SqlTypes;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Web.UI;
using System.Web;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Transactions;

namespace DataProviderCore
{
	internal class ResponseHandler: IParentHandler, IResponseHandler
	{

		/// <summary>
		/// When this is null, HandleData still feeds the reader but forwards nothing.
		/// </summary>
		protected internal ResultSink sink; 

		private MetadataException lastError;

		private ResultReader reader;

		public void OnInfoMessage(int b, string c)
		{
		}

		public void OnWarning(string b, int c, string d)
		{
		}

		public void OnErrorMessage(int b, string c)
		{
		}

		public void OnStart(int b)
		{
		}

		public void OnDebug(int b, string c)
		{
		}

		public void OnNote(string b, string c)
		{
		}

		public void OnProgressDetail(int b, string c, string d)
		{
		}

		public void OnFlagsRead(string b, bool[] c)
		{
		}

		public void OnBlobReceived(byte[] b, string c, string d, string g, bool[] i)
		{
		}

		public void OnText(string b)
		{
		}

		public void OnRecord(string b, string c, string d, string g, string i, bool j)
		{
		}

		public void OnCount(int b)
		{
		}

		public void OnItem(string b, int c, string d)
		{
		}

		public void HandleData(int b, long c, int d, byte[] g)
		{
			bool j = (b == 1);
			if (j)
			{
				try
				{
					reader.y(g);
					j = (this.sink != null);
					if (j)
					{
						this.sink.Submit(reader.k());
					}
				}
				catch (MetadataException i)
				{
					lastError = i;
				}
			}
		}
	}
}
