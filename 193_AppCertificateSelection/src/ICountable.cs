using System.Net.Sockets;
using System.Windows.Forms;

namespace App.CertificateSelection {
  /// <summary>
  /// Declares a single parameterless method returning an int.
  /// </summary>
  interface ICountable {
    int cj();
  }
}
