/*
 * Declares a sealed internal subclass of CodedException that is built from an integer code and a
 * message string.
 */
using System;
using System.Data.Common;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Security.Principal;
using System.Xml.XPath;
using System.Web;

namespace ProviderMetadata {
    internal sealed class LabeledItem : CodedException {
    
        /// <summary>
        /// Passes both arguments unchanged to the base constructor and adds no state of its own.
        /// </summary>
        public LabeledItem(int code, String message) : base(code,message) {
        
        }
    }
}
