using System.Data.Common;
using System.Transactions;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using rsrc;
using frp240r;
namespace rsrc {
}
namespace frp240r {
}
