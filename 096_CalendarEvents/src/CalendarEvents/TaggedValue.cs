/*
 * Declares a sealed subclass of DriveException that adds no members of its own and only passes on
 * a code and a message.
 */
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.Schema;
using Microsoft.VisualBasic;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using Microsoft.Win32;
using System.Management;

namespace CalendarEvents
{
	internal sealed class TaggedValue : DriveException
	{
		/// <summary>
		/// Both arguments go unchanged to the base constructor, and nothing is checked or stored
		/// here.
		/// </summary>
		public TaggedValue(int code,string message) : base(code,message)
		{
		}
	}
}
