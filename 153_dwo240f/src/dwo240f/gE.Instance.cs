/*
 * Declares part of gE, a gJ subclass that exposes a shared static instance.
 */
using System.Data.SqlTypes;
using System.Data.Odbc;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Xml.Serialization;

using MelmeTro;

namespace dwo240f
{
	internal sealed partial class gE : gJ 
	{
		public gE() {}
		/// <summary>
		/// Created during type initialization; the field isn't readonly, so callers can replace it.
		/// </summary>
		public static gE gt = new gE();
	}
}
