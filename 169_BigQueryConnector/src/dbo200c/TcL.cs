/*
 * Declares an internal subclass of HD with an empty body, so every member it has is inherited from
 * HD.
 */
using dbo0118;
using dbo0118.Bridge;
using dbo0118.Dataset;
using dbo200c;
using dbo8000.ECommerce;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using dbo0118.ECommerce;
using dbo0118.Security;
using dbo0118d;
using System.Windows.Forms;
using dbo0118.Transform;
using dbo0118.Collections;

namespace dbo200c
{
	internal class TcL : HD
	{
	}
}
