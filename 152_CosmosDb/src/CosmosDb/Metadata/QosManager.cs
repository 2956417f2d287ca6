/*
 * Applies socket QoS settings through NSSystem and releases the QoS handle, resetting it so a
 * repeated close does nothing.
 */
using nsoftware.Sys.Internal.Public;
namespace CosmosDb.Metadata
{
	internal sealed class QosManager
	{
		public static void UpdateQos(System.Net.Sockets.Socket localSocket, System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int flags)
		{
			// With zero traffic type and zero flags there is nothing to request, so qosHandle and
			// flowId are left unchanged.
			bool noQos = trafficType == 0 && flags == 0;
			if(!noQos)
			{
				NSSystem.UpdateQOS(localSocket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
			}
		}

		public static void CloseQosHandle(ref nint qosHandle)
		{
			bool hasHandle = qosHandle != default(nint);
			if(hasHandle)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes later calls skip the close.
				qosHandle = default(nint);
			}
		}

	}
}
