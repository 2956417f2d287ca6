using System;
using Microsoft.Win32;

namespace ZalroRex.Utils
{
	/// <summary>
	/// Where the Windows service "EvdeFen APIServer" is registered.
	/// </summary>
	internal static class ServiceInstaller
	{
		const string SERVICE_KEY = @"SYSTEM\CurrentControlSet\Services\EvdeFen APIServer";

		/// <summary>
		/// The executable the registered service runs, without quotes or arguments; null when no
		/// such service is registered.
		/// </summary>
		public static string GetRegisteredServiceLocation()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SERVICE_KEY))
			{
				string imagePath = key == null ? null : key.GetValue("ImagePath") as string;
				if (String.IsNullOrEmpty(imagePath))
					return null;
				imagePath = imagePath.Trim();
				if (imagePath.StartsWith("\""))
					return imagePath.Substring(1, imagePath.IndexOf('"', 1) - 1);
				int exe = imagePath.IndexOf(".exe", StringComparison.InvariantCultureIgnoreCase);
				return exe < 0 ? imagePath : imagePath.Substring(0, exe + 4);
			}
		}
	}
}
