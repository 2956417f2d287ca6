/*
 * Declares a sealed exception type whose only behaviour is passing two strings to the QbException
 * base constructor.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.CodeDom.Compiler;
using System.Windows.Forms;
namespace QuickBooksAdapter
{
	internal sealed class StringPair : QbException
	{
		/// <summary>
		/// Both arguments reach the base constructor unchanged and in order, with no null or empty
		/// check here.
		/// </summary>
		public StringPair(string first, string second) : base(first, second)
		{
		}
	}
}
