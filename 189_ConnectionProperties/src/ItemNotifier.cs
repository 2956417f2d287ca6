namespace ConnectionProperties
{
	/// <summary>
	/// This also uses the global-namespace SchemaInfo.
	/// </summary>
	delegate void ItemNotifier(ActionCall<global::SchemaInfo, ActionResult> call);
}
