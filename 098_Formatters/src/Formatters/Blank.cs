/*
 * Declares an empty internal class whose parameterless constructor does nothing, so its instances
 * carry no state or behavior.
 */
using System.Windows.Forms;

using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic.CompilerServices;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Net.Mime;
using System.Xml.Serialization;
using EvdeFen.ODBCm;
namespace Formatters
{
    internal class Blank
    {
        public Blank()
        {
        }
    }
}
