namespace ConnectionProperties
{
	interface IReferenceComparer
	{
		bool SameRef(FilterBuilder left, FilterBuilder right);
    }
}
