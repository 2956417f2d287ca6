/*
 * Overrides the base factory so each Create call returns a new ConcreteProduct, which callers see
 * only as a FactoryProduct.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Management;

namespace DriverCore
{
    internal sealed class ConcreteFactory : FactoryBase
    {
        public override FactoryProduct Create()
        {
            FactoryProduct product;
            // Nothing is cached, so every call builds a separate instance.
            product = new ConcreteProduct();
            return product;
        }
    }
}
