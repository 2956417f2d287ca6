/*
 * Plain holder for three public strings, with no checks. The parameterless constructor leaves all
 * three null; the other sets First, Second and Third in argument order.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web;
namespace rxo220u {
     class StringTriple {
    public string First;
    public string Second;
    public string Third;
    public StringTriple() {
    }
    public StringTriple(string first, string second, string third) {
      First = first;
      Second = second;
      Third = third;
    }
}
}
