namespace ConnectionProperties
{
	delegate void ItemListener(ServiceCall<NamedItem, ViewInfo> call);
}
