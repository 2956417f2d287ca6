/*
 * Sequence of Clause items with an owner, adding nothing beyond the SequenceBase constructor.
 */
using System.Data.Odbc;
using System.Data.Common;
using System.Transactions;

namespace Archiving {
	internal class NodeList : SequenceBase {
		public NodeList(Fix owner, BufferList<Clause> items) : base(owner, items) {}
    }
}
