/*
 * Settings holder for one request option: cache and read-only flags, name, value, category, label
 * and an overwrite flag. The constructor sets all of these; Columns stays null.
 */
namespace Compression
{
	internal class RequestOptions
	{
		public RowList<string> Columns = null;
		public bool UseCache = false;
		public bool ReadOnly = false;
    public bool Overwrite = false;
    public string Name = "";
    public string Value = "";
    public string Category = "";
    public string Label = "";

    public RequestOptions(bool useCache, bool readOnly, string name, string value, string category, string label, bool overwrite)
    {
      this.UseCache = useCache;
      this.Name = name;
      this.ReadOnly = readOnly;
      this.Value = value;
      this.Category = category;
      this.Label = label;
      this.Overwrite = overwrite;
    }
	}
}
