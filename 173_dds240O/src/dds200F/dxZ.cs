/*
 * Reads a profile-based configuration file at construction and keeps, for each named profile, a Yr
 * holding only recognized settings under internal names such as AccessKey and RoleARN. A
 * credential_source of Ec2InstanceMetadata becomes UseEC2Roles=true, and every other unlisted key
 * is dropped. W returns the resulting map of profile name to Yr.
 */
using System.IO;
using dds200F;

namespace dds200F 
{	internal class dxZ 
	{	private static jKi<string, string> keyNames;
		private readonly string path;
		private long lastModified;
		static dxZ()
		{	keyNames = new jKi<string, string>();
			keyNames.H("aws_access_key_id", "AccessKey");
			keyNames.H("aws_secret_access_key", "SecretKey");
			keyNames.H("aws_session_token", "SecurityToken");
			keyNames.H("role_arn", "RoleARN");
			keyNames.H("mfa_serial", "MfaSerialNumber");
		}
		private readonly jKi<string, Yr> profiles = new jKi<string, Yr>();
		public dxZ(string path) {
			this.path = path;
			Load();
		}
		private void Load() {
			// Fails before any parsing when nb.I rejects the path.
			if (!nb.I(path)) {
				throw new xq("AWSConfigurationReader", "Can't find configuration file in " + path);
			}
			Wf config = Wf.U(path);
			// lastModified is best effort; an IOException leaves it at its earlier value, 0 on the
			// first load.
			try {
				lastModified = nb.p(path);
			}
			catch (IOException) {
			}
			foreach (string profileName in config.R()) {
				// Profiles with a blank name are skipped.
				if (nb.bF(profileName)) continue;
				Yr item = new Yr();
				foreach (string key in config.x(profileName)) {
					if (keyNames.ContainsKey(key)) {
						item.B(keyNames.O(key), config.Eu(profileName, key));
					}
					else if ("credential_source".Equals(key) &&
						nb.Ms("Ec2InstanceMetadata", config.Eu(profileName, key))) {
						item.B("UseEC2Roles", "true");
					}
				}
				profiles.H(profileName, item);
			}
		}
		public jKi<string, Yr> W() {
			// Returns the internal map itself, so callers see and can change the stored profiles.
			return this.profiles;
		}
		public sealed class Yr {
			private readonly jKi<string, string> values = new jKi<string, string>();
			public void B(string key, string value) {
				values.H(key, value);
			}
			public string g(string key) {
				return values.O(key);
			}
		}
	}
}
