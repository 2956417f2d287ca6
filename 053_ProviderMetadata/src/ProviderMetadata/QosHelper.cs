using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace ProviderMetadata
{
    internal sealed class QosHelper
    {
        /// <summary>
		/// Enables high-performance QOS for transmitting data.
		/// </summary>
		/// <param name="outSocket">The used socket.</param>
		/// <param name="inSocket">The connected socket.</param>
		/// <param name="handle">Handle to the initialized QOS subsystem.</param>
		/// <param name="serviceLevel">Requested level of QOS.</param>
		/// <param name="flowId">Identifier for QOS flow on the socket.</param>
		/// <param name="tos">Level of DiffServ to request.</param>
        public static void UpdateSocketQos(System.Net.Sockets.Socket outSocket, System.Net.Sockets.Socket inSocket, ref IntPtr handle, short serviceLevel, ref int flowId, int tos)
		{
			// When neither a service level nor a DiffServ value is asked for, the socket is left
			// untouched.
			if (serviceLevel != 0 || tos != 0)
            {
                NSSystem.UpdateQOS(outSocket, inSocket, null, ref handle, serviceLevel, ref flowId, tos);
			}
		}

		/// <summary>
		/// Closes the QOS subsystem.
		/// </summary>
		/// <param name="handle">Handle to the initialized QOS subsystem.  This handle will be set to 0.</param>
		public static void ReleaseQosHandle(ref IntPtr handle)
		{
			// Zero marks a handle that was never opened or is already released, so a second call,
			// or a call before any QOS was set up, does nothing.
			if (handle != IntPtr.Zero)
			{
                NSSystem.QOSCloseHandle(handle);
				// Clearing the handle keeps a later call from closing the same system handle
				// twice.
				handle = IntPtr.Zero;
			}
		}
    }
}
