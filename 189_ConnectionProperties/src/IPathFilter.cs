namespace ConnectionProperties
{
	interface IPathFilter
	{
		bool Accepts(ConfigFile file, string path);
    }
}
