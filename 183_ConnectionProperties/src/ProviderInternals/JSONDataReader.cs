/*
 * Data reader that differs from its base only in the parser it creates, a JsonResponseParser given
 * this reader.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Transactions;
using EvdeFen.ADO;
using System.Xml.Serialization;
using System.Web;

namespace ProviderInternals {
    internal sealed class JsonDataReader : DataReaderBase {
        public JsonDataReader(object c)
            : base(null, c)
        {
        }
        /// <summary>
        /// Each call returns a new parser, built with false and this reader.
        /// </summary>
        protected internal override ResponseParser CreateParser() {
            return new JsonResponseParser(false, this);
        }
    }
}
