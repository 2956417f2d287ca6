using System;
using System.IO;

namespace Archiving {
	/// <summary>
	/// Class to activate or download a license.
	/// </summary>
	internal sealed class LicenseActivator : IRequestHandler {
		public string GetNullValue() {
			String retval = null;
			return retval;
		}

		/// <summary>
		/// Gets a license for the product from the licensing server.
		/// </summary>
		/// <param name="param"></param>
		public void ActivateFromForm(IConnectionContext param) {
			ActivateLicense(param.GetString("Name"), param.GetString("Email"), param.GetString("ProductKey"), param.GetString("FileLocation"));
		}

		/// <summary>
		/// Gets a trial license, or a license for the given serial, from the licensing server.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="email"></param>
		/// <param name="serial"></param>
		/// <param name="file"></param>
		public void ActivateLicense(string name, string email, string serial, string file) {
			bool trial = StringUtil.IsBlank(serial);
			if (trial) {
				if (StringUtil.IsBlank(name)) {
					throw ErrorFactory3.Create(ErrorCode.INVALID_VALUE, "The 'Name' is required.");
				}
				if (StringUtil.IsBlank(email)) {
					throw ErrorFactory3.Create(ErrorCode.INVALID_VALUE, "The 'Email' is required.");
				}
			}

			if (StringUtil.IsBlank(file)) {
				throw ErrorFactory3.Create(ErrorCode.INVALID_VALUE, "The 'FileLocation' is required.");
			}
			if (!StringUtil.PathExists(file)) {
				throw ErrorFactory3.Create(ErrorCode.INVALID_VALUE, "The location doesn't exist. '{0}'", file);
			}
			if (!StringUtil.IsDirectory(file)) {
				throw ErrorFactory3.Create(ErrorCode.INVALID_VALUE, "The FileLocation should be a directory name.");
			}

			string PRODUCT = DriverSettings.ProductCode;
			string BIN     = DriverSettings.BuildNumber;
			string ARCH    = DriverSettings.AssemblyName;
			string Lang    = DriverSettings.GetDriverProperty("Lang");

			string locale = StringUtil.IsBlank(Lang) || StringUtil.EqualsIgnoreCase("en", Lang) ? "activation.example" : "activation.example/" + Lang;
			string licType = trial ? "trial license" : "license";

			string machineID = NodeIdentity.GetMachineId();

			HtmlWriter query = new HtmlWriter();
			query.Append("").Append(locale).Append("/lic/").Append("?prod=").Append(PRODUCT).Append("&nodeid=").Append(machineID).Append("&bin=").Append(BIN).Append("&c=").Append("1").Append("&setup=").Append("true");
			if (trial) {
				query.Append("&a=").Append("itrial");
				query.Append("&exp=").Append("0");
			} else {
				query.Append("&sno=").Append(serial);
				query.Append("&is_gui=").Append("true");
				query.Append("&a=").Append("xset");
			}

			if (!(StringUtil.IsBlank(name) || StringUtil.IsBlank(email))) {
				query.Append("&name=").Append(name);
				query.Append("&email=").Append(email);
				query.Append("&canemail=").Append("0");
			}

			string reply = DownloadLicense(query.ToString(), licType);

			if (!reply.StartsWith("REGEDIT4")) {
				throw ErrorFactory3.Create(ErrorCode.INVALID_VALUE, "Invalid {0} data: {1}", licType, reply);
			}

			// Write the license file into the chosen directory.
			string writeFile = StringUtil.CombinePath(file, ARCH + ".lic");
			try {
				ProtectedFileIO.WriteProtectedFileUtf8(EncryptionKeyHolder.Default, reply, writeFile, 2, false);
			} catch (System.Exception e) {
				throw ErrorFactory3.Wrap(ErrorCode.INVALID_VALUE, e, "Unable to write {0} file: {1}", licType, StringUtil.GetExceptionMessage(e));
			}
		}

		/// <summary>
		/// Gets a license for the product from the licensing server.
		/// Will not attempt to parse out the returned license file.
		/// </summary>
		/// <param name="query"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		private String DownloadLicense(string query, string name) {
			SessionSettings2 hc = new SessionSettings2((IBufferWriter) null, this);
			try {
				// Let's encode our URL.
				hc.GetPasswordFor("EncodeURL=true");
				hc.SetRedirectPolicy(1);
				hc.SetLocale("x-skip-download: true");
				hc.SetProxyAuthEnabled(true);
				hc.AppendText(query.ToString());
			} catch (System.Exception e) {
				throw
					ErrorFactory3.Wrap(ErrorCode.INVALID_VALUE, e, "Unable to download {0} file: {1}", name, StringUtil.GetExceptionMessage(e));
			}
			byte[] content = hc.GetSessionToken();
			string replyText = StringUtil.BytesToString(content);
			String retval = replyText;
			return retval;
		}
	}
}
