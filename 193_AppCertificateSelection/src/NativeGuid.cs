/*
 * A sequential struct holding a NativeUuidParts followed by a uint, laid out in declaration order.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace App.CertificateSelection {
  [StructLayoutAttribute(LayoutKind.Sequential)]
  internal struct NativeGuid {
    internal NativeUuidParts o;
    internal uint e;
  }
}
