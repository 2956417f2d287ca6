namespace QueryRewriting
{
	/// <summary>
	/// Declares entering and leaving steps, each given a RequestContext.
	/// </summary>
	internal interface IVisitorAcceptor2
	{
		void AcceptVisitor(RequestContext context);

		void LeaveVisitor(RequestContext context);
	}
}
