/*
 * A sequential struct of three uint fields, twelve bytes in declaration order.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace App.CertificateSelection {
  [StructLayoutAttribute(LayoutKind.Sequential)]
  internal struct NativeUuidParts {
    internal uint m;
    internal uint Y;
    internal uint s;
  }
}
