/*
 * Extends IHashSource with six parameterless factory methods, each returning a tt value.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ISessionFactory : IHashSource, tD, IDigestSource, IStreamFactory
	{
		tt CreateSession1();
		tt CreateSession2();
		tt CreateSession3();
		tt CreateSession4();
		tt CreateSession5();
		tt CreateSession6();
	}
}
