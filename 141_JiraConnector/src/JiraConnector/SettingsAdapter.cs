/*
 * Exposes a ConnectionProperties object through IConfigStore. Reads go through MM and are parsed
 * by StringHelpers methods that take a default. ReadInt returns the default if parsing throws, and
 * WriteValue ignores any exception from El, so a failed write leaves no trace.
 */
namespace JiraConnector
{
	class SettingsAdapter : IConfigStore
	{
		public SettingsAdapter(ConnectionProperties properties)
		{
			this.properties = properties;
		}
		
		//' Public Methods' 
		public string ReadValue( string key)
		{
			return this.properties.MM(key);
		}
		public bool ReadBool( string key,  bool defaultValue)
		{
			return StringHelpers.tA(this.ReadValue(key), defaultValue);
		}
		public int ReadInt( string key,  int defaultValue)
		{
			int i;
			try
			{
				i = StringHelpers.tV(this.ReadValue(key), defaultValue);
			}
			catch (System.Exception)
			{
				i = defaultValue;
			}
			return i;
		}
		public void WriteValue( string key,  string value)
		{
			try
			{
				this.properties.El(key, value);
			}
			catch (System.Exception)
			{
			}
		}
		
		public ConnectionProperties GetSettings()
		{
			return this.properties;
		}
		
		//' Fields ' 
		private ConnectionProperties properties;
	}
}
