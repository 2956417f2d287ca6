/*
 * Adds no instance state to Buffer. Its static helpers return an assembly's full name when check
 * XOR key is 108 and null otherwise, and they remove a list item when the XOR is 56 and do nothing
 * otherwise.
 */
using Ciphers;
using System;
using System.Security;
using System.Reflection;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Collections;
namespace Ciphers
{
	internal sealed class UiHelper : Buffer
	{
		public UiHelper()
		{
		}

		[System.Security.SecuritySafeCritical]
		static UiHelper()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static string GetAssemblyName<T0>(T0 assembly, char key, char check) where T0 : Assembly
		{
			if ((check ^ key) - 108 != 0)
			{
				return null;
			}
			return assembly.FullName;
		}

		[System.Security.SecuritySafeCritical]
		internal static void RemoveItemAt<T0>(T0 list, int index, short key, short check) where T0 : ArrayList
		{
			if ((check ^ key) - 56 == 0)
			{
				// ArrayList.RemoveAt throws for an index outside the list.
				list.RemoveAt(index);
			}
		}
	}
}
