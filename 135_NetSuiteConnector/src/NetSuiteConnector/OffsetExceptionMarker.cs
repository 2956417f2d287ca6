/*
 * Empty marker object, stored in the state store after an offset-out-of-bounds error so that later
 * SuiteQL page requests stop.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Security;
using System.Data.Odbc;
namespace NetSuiteConnector
{
    internal sealed class OffsetExceptionMarker : GeneratorBase
    {
        public void mU() {
            return;
        }
    }
}
