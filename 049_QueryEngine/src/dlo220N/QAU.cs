/*
 * A sealed QAS subclass that adds no members of its own.
 */
using Microsoft.VisualBasic;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security;
using System.Security.Authentication;

namespace dlo220N
{
	internal sealed class QAU : QAS
	{
        /// <summary>
        /// Passes name and owner unchanged to the QAS constructor.
        /// </summary>
        public QAU(string name, QMM owner) : base(name, owner)
        {
        }
	}
}
