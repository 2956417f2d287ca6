namespace ConnectionProperties
{
	delegate void ItemAction(ActionCall<NamedItem, ActionResult> call);
}
