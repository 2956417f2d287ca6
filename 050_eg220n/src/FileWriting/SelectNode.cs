/*
 * Defines a select node built from a context, entry options and a select block, which can copy
 * itself, report itself as simple and hand its single context to a plan compiler when visited.
 */
using System.Xml.Schema;
using System.Xml.XPath;
using System.Data.Common;

namespace FileWriting {
  internal class SelectNode
		: bhX, bhP, Source, EntryOptions, bSc, Value
  {

    public SelectNode(Context d, EntryOptions e, SelectBlock g)
      : base((NamedExpression)d, e, g)
    {
    }

    protected SelectNode(SelectNode c)
      : base((bhP)c)
    {

    }


    /// <summary>
    /// Copies go through the protected copy constructor, so a copy is still a SelectNode.
    /// </summary>
    protected override bhf CreateCopy()
    {
      bhf retValue = new SelectNode(this);

      return retValue;
    }

		public override aKa Accept(aKa markVars)
		{
			PlanCompiler exp = PlanCompiler.g();

			NodeList<NamedExpression> arguments = new NodeList<NamedExpression>();
			// The argument list holds exactly one entry: this node's own context, cast from @do().
			arguments.Add(
				(Context)@do()
				);
			aKa retValue = markVars.Ey(
				exp.Z(arguments)
				);

			return retValue;
		}

		public override bool IsSimple()
		{
			// Unconditional: every SelectNode reports itself as simple.
			bool retValue = true;

			return retValue;
		}

  }
}
