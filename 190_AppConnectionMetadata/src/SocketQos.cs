/*
 * Wraps NSSystem QoS calls for a socket pair; the native handle lives in a caller-owned field that
 * CloseQosHandle releases and resets.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace App.ConnectionMetadata {
		internal sealed class SocketQos {
            public static void UpdateSocketQos(Socket socket, Socket socket2, ref nint _Handle, short value, ref int useParamsQosFlags, int value2) {
                // When both values are zero nothing is called, so _Handle and useParamsQosFlags
                // keep their prior contents.
                if (value != 0 || value2 != 0) {
                    NSSystem.UpdateQOS(socket, socket2, null, ref _Handle, value, ref useParamsQosFlags, value2);
                }
            }
            public static void CloseQosHandle(ref nint _Handle) {
                if (_Handle != IntPtr.Zero) {
                    NSSystem.QOSCloseHandle(_Handle);
                    // Zeroing the handle makes a repeated close a no-op.
                    _Handle = IntPtr.Zero;
                }
            }
        }
}
