/*
 * Loads an INI-style credentials file once, at construction, into a store of ProfileSection
 * objects keyed by section name. Load walks each section's entries and keeps only the keys listed
 * in SettingNames, under their mapped setting names. A credential_source entry that StringUtil.Nu
 * matches against Ec2InstanceMetadata becomes UseEC2Roles=true, and every other key is dropped.
 */
namespace Archiving
{
	using System;
	using System.IO;
	using System.Management;

	internal class ProfileReader
	{
		/// <summary>
		/// A map of credential variable names in the profile file to their
		/// config setting names.
		/// </summary>
		private static KeyedStore<string, string> SettingNames;

		private readonly string filePath;
		/// <summary>
		/// Stays at its default of 0 when StringUtil.RY throws IOException, because Load swallows
		/// that error and goes on reading the file.
		/// </summary>
		private long fileTimestamp;

		static ProfileReader()
		{
			SettingNames = new KeyedStore<string, string>();
			SettingNames.e("aws_access_key_id", "AccessKey");
			SettingNames.e("aws_secret_access_key", "SecretKey");
			SettingNames.e("aws_session_token", "SecurityToken");
			SettingNames.e("role_arn", "RoleARN");
			SettingNames.e("mfa_serial", "MfaSerialNumber");
		}

		private readonly KeyedStore<string, ProfileSection> profiles = new KeyedStore<string, ProfileSection>();

		public ProfileReader(string g)
		{
			filePath = g;
			Load();
		}

		private void Load()
		{
			// When StringUtil.TW returns false for the path, the constructor throws before any INI
			// parsing starts.
			if (!StringUtil.TW(this.filePath))
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("Can't find configuration file in " + this.filePath).Build());
			}

			IniFile iniFile = IniFile.OpenFile(this.filePath);
			try
			{
				this.fileTimestamp = StringUtil.RY(this.filePath);
			}
			catch (IOException)
			{
			}
			foreach (string a in iniFile.SectionNames())
			{
				// Sections for which StringUtil.lS is true are skipped and get no entry in
				// profiles.
				if (StringUtil.lS(a))
				{
					continue;
				}

				ProfileSection fd = new ProfileSection();
				foreach (string text in iniFile.FindAllEntries(a))
				{
					if (SettingNames.ContainsKey(text))
					{
						fd.AddSetting(SettingNames.e(text), iniFile.GetValue(a, text));
					}
					else if ("credential_source".Equals(text) && StringUtil.Nu("Ec2InstanceMetadata", iniFile.GetValue(a, text)))
					{
						fd.AddSetting("UseEC2Roles", "true");
					}
				}
				this.profiles.e(a, fd);
			}
		}

		public KeyedStore<string, ProfileSection> GetProfiles()
		{
			return this.profiles;
		}

		public sealed class ProfileSection
		{
			private readonly KeyedStore<string, string> settings = new KeyedStore<string, string>();

			public void AddSetting(string a, string g)
			{
				this.settings.e(a, g);
			}

			public string GetSetting(string a)
			{
				string result = this.settings.e(a);
				return result;
			}
		}
	}
}
