/*
 * Declares an internal subclass of DND that adds no members of its own.
 */
using aF=System.Data.Common;
using System.Data.Common;
using CM=System.ComponentModel;
using System.Security.Cryptography.X509Certificates;

namespace jwo230I
{
	internal class DlT : DND
	{
	}
}
