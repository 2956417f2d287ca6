namespace ConnectionProperties
{
	/// <summary>
	/// This declares no members beyond GetCondition and GetReference. Everything else comes from
	/// the listed base interfaces.
	/// </summary>
	interface IDocumentItem : IChildNode, IParent, ValueFlags, IValueNode
	{
		Condition GetCondition();

		NodeRef2 GetReference();
    }
}
