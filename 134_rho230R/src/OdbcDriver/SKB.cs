using System.Drawing.Design;
using System.Transactions;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Management;
namespace OdbcDriver{internal sealed class IntPair{public int First;public int Second;public IntPair(){}}}
