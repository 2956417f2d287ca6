namespace XmlDataProvider {
	/// <summary>
	/// An operation of the provider: reads its inputs from the context and pushes its output rows
	/// back into it.
	/// </summary>
	internal interface ICommand {
		void Execute(IExecutionContext context);
	}
}
