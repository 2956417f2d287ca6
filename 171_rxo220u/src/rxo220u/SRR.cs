using System;
using System.Collections.Generic;

namespace rxo220u
{
	/// <summary>
	/// Reads the AWS configuration file
	/// https://docs.aws.amazon.com/cpp/sdk/guide_setup.html
	/// </summary>
	internal class SRR
	{
		private static clp<string, string> attributeNames;

		private readonly string configurationPath;
		private readonly clp<string, SA> configurations = new clp<string, SA>();
		private long lastModified;

		static SRR()
		{
			attributeNames = new clp<string, string>();
			attributeNames.HJ("aws_access_key_id", "AccessKey");
			attributeNames.HJ("aws_secret_access_key", "SecretKey");
			attributeNames.HJ("aws_session_token", "SecurityToken");
			attributeNames.HJ("role_arn", "RoleARN");
			attributeNames.HJ("mfa_serial", "MfaSerialNumber");
		}

		public SRR(string path)
		{
			this.configurationPath = path;
			Load();
		}

		private void Load()
		{
			if (!pO.h(configurationPath))
			{
				throw new Af("AWSConfigurationReader", "Can't find configuration file in " + configurationPath);
			}

			pk file = pk.b(configurationPath);
			try
			{
				lastModified = pO.j(configurationPath);
			}
			catch (System.IO.IOException)
			{
				// ignore
			}

			/* Retrieve each configuration section and store it in the local 'configurations' list */
			System.Collections.IEnumerator itSections = file.i().GetEnumerator();
			while (itSections.MoveNext())
			{
				String section = (String)itSections.Current;
				if (pO.YF(section))
				{
					continue;
				}
				SA config = new SA();

				/* Retrieve all attributes from that section for building the configuration object */
				System.Collections.IEnumerator itAttributes = file.i(section).GetEnumerator();
				while (itAttributes.MoveNext())
				{
					String attribute = (String)itAttributes.Current;
					if (attributeNames.ContainsKey(attribute))
					{
						config.i(attributeNames.m(attribute), file.x(section, attribute));
					}
					else if ("credential_source".Equals(attribute) && pO.QN("Ec2InstanceMetadata", file.x(section, attribute)))
					{
						config.i("UseEC2Roles", "true");
					}
				}
				this.configurations.HJ(section, config);
			}

		}

		/// <summary>
		/// Gets the AWS Configuration profiles in the given configuration file.
		/// </summary>
		public clp<string, SA> h()
		{
			return this.configurations;
		}

		public sealed class SA
		{
			readonly clp<string, string> values = new clp<string, string>();

			public void i(string key, string value)
			{
				this.values.HJ(key, value);
			}

			public string i(string key)
			{
				string value = this.values.m(key);
				return value;
			}
		}
	}
}
