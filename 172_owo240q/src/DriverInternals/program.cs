/*
 * Groups two integers in one small mutable object that can be passed around and changed in place.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Management;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web.Security;
using System.Windows.Forms;
using System.Windows;
using Microsoft.Win32;

namespace DriverInternals
{
	internal sealed class IntPair
	{
		/// <summary>
		/// Like Second, this starts at zero until assigned.
		/// </summary>
		public int First;

		public int Second;
	}
}
