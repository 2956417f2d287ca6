/*
 * Visitor callbacks for table references, metadata expressions, column checks and conditions; an
 * IVisitor is passed to IDescriptorWriter.Accept.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IVisitor
	{
		void OnTableVisit(TableReference2 table);
		void OnMetadataVisit(ISqlExpression expression);
		void ValidateColumn(NamedExpression column);
		void OnProcedureVisit(Condition condition);
	}
}
