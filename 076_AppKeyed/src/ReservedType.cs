using System.ServiceProcess;
using System.Configuration.Install;

namespace App.Keyed
{
	/// <summary>
	/// Has no members beyond a default constructor.
	/// </summary>
	internal class ReservedType
	{

		public ReservedType()
		{
		}
	}
}
