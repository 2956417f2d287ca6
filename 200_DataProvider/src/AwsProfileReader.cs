/*
 * Reads an INI credentials file once, when the reader is built, into a map from section name to
 * ProfileSection. Each section keeps only a fixed set of keys, renamed through KeyMappings. A
 * credential_source of Ec2InstanceMetadata is stored as UseEC2Roles=true. Other keys and sections
 * with empty names are dropped. Load throws when the file does not exist.
 */
using System.IO;

namespace DataProvider
{
	internal class AwsProfileReader
	{
		/// <summary>
		/// Maps an INI key to the property name stored in a section; for example role_arn is stored
		/// as RoleARN.
		/// </summary>
		private static ConnectionProperties<string, string> KeyMappings;

		private readonly string filePath;

		/// <summary>
		/// Stays 0 if reading the write time raises IOException, because that error is swallowed.
		/// </summary>
		private long lastModified;

		static AwsProfileReader()
		{
			KeyMappings = new ConnectionProperties<string, string>();
			KeyMappings.Put("aws_access_key_id", "AccessKey");
			KeyMappings.Put("aws_secret_access_key", "SecretKey");
			KeyMappings.Put("aws_session_token", "SecurityToken");
			KeyMappings.Put("role_arn", "RoleARN");
			KeyMappings.Put("mfa_serial", "MfaSerialNumber");
		}

		private readonly ConnectionProperties<string, AwsProfileReader.ProfileSection> profiles = new ConnectionProperties<string, AwsProfileReader.ProfileSection>();

		public AwsProfileReader(string path)
		{
			filePath = path;
			// Parsing runs here, so a missing file makes the constructor itself throw.
			this.Load();
		}

		private void Load()
		{
			bool exists = StringUtil.FileExists(filePath);
			if (!exists)
			{
				throw new DetailedException("AWSConfigurationReader", "Can't find configuration file in " + filePath);
			}
			IniFileReader reader = IniFileReader.Load(filePath);
			try
			{
				lastModified = StringUtil.GetLastWriteTime(filePath);
			}
			catch (IOException)
			{
			}
			foreach (string sectionName in reader.GetSections())
			{
				bool hasName = !StringUtil.IsNullOrEmpty(sectionName);
				if (hasName)
				{
					AwsProfileReader.ProfileSection profile = new AwsProfileReader.ProfileSection();
					foreach (string key in reader.GetKeys(sectionName))
					{
						bool mapped = KeyMappings.ContainsKey(key);
						if (mapped)
						{
							profile.SetValue(KeyMappings.Get(key), reader.GetValue(sectionName, key));
						}
						else
						{
							// The value check ignores case, so ec2instancemetadata also sets
							// UseEC2Roles.
							bool useInstanceRole = "credential_source".Equals(key) && StringUtil.EqualsIgnoreCase("Ec2InstanceMetadata", reader.GetValue(sectionName, key));
							if (useInstanceRole)
							{
								profile.SetValue("UseEC2Roles", "true");
							}
						}
					}
					profiles.Put(sectionName, profile);
				}
			}
		}

		/// <summary>
		/// Returns the reader's own map, not a new one, so a caller's changes show up in later
		/// calls.
		/// </summary>
		public ConnectionProperties<string, AwsProfileReader.ProfileSection> GetProfiles()
		{
			
			ConnectionProperties<string, AwsProfileReader.ProfileSection> result = profiles;

			return result;
		}

		public sealed class ProfileSection
		{
			private readonly ConnectionProperties<string, string> values = new ConnectionProperties<string, string>();

			public void SetValue(string name, string value)
			{
				this.values.Put(name, value);
			}

			public string GetValue(string name)
			{
				string value = this.values.Get(name);

				return value;
			}
		}
	}
}
