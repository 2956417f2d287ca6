/*
 * Forwards QoS settings for a socket pair to NSSystem, skipping the call when e and h are both
 * zero, and closes the returned handle.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Aggregates {
internal sealed class QosHelper {
public static void ApplyQos(Socket a, Socket c, ref IntPtr d, short e, ref int g, int h) { if (!(e == 0 && h == 0)) NSSystem.UpdateQOS(a, c, null, ref d, e, ref g, h); }
/// <summary>
/// Resetting to IntPtr.Zero makes a repeated call do nothing instead of closing the same handle
/// twice.
/// </summary>
public static void ReleaseQosHandle(ref IntPtr a) { if (a != IntPtr.Zero) { NSSystem.QOSCloseHandle(a); a = IntPtr.Zero; } }
}}
