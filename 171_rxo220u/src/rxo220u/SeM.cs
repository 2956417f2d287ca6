/*
 * Maps storage connection types to URI prefixes and to lowercase display names, using one shared
 * instance, and classifies a URI string into a type. d matches the URI against the prefixes. It
 * turns an s3 match into the S3-compatible type when the settings carry a base URL, and otherwise
 * falls back to the stream or file type. l uses d to check a URI against an expected type, and
 * builds its error text from i (type to name) and Y (type to prefix).
 */
using System;
using static rxo220u.pO;

namespace rxo220u {

	internal class SeM {
		/// <summary>
		/// The keys are all lowercase, so GetTypeByName lowercases its input and lookups ignore
		/// case. No type appears under two names, so the reverse scan in i finds at most one match.
		/// </summary>
		private readonly clp<string, Sec> namesToTypes = new clp<string, Sec>();
		/// <summary>
		/// Every prefix is a distinct scheme plus "://", so at most one prefix can start a given
		/// URI, and iteration order in d cannot change its result. S3_COMPATIBLE_NATIVE_CONNECTION
		/// and STREAM_INSTANCE have no entry here, so Y returns "" for them.
		/// </summary>
		private readonly clp<Sec, string> prefixes = new clp<Sec, string>();

		private SeM()
		{
			InitializePrefixes();
			InitializeNames();
		}

		public static string Y(Sec type)
		{
			string prefix = GetInstance().GetPrefix(type);
			return prefix;
		}

		public static Sec j(string name)
		{
			Sec type = GetInstance().GetTypeByName(name);
			return type;
		}

		public static Sec d(string value, Xl settings)
		{
			Sec result = Sec.NONE;
			if (!YF(value))
			{
				string lower = value.ToLower();
				cuV types = pO.jX(GetInstance().prefixes);
				while (types.Ft())
				{
					Sec type = (Sec)types.FB();
					if (lower.StartsWith(GetInstance().prefixes.m(type)))
					{
						result = type;
						break;
					}
				}
				if (result == Sec.AMAZON_SIMPLE_STORAGE_SERVICE_NATIVE_CONNECTION)
				{
					if (settings != null)
					{
						string baseUrl = Qf(settings.DJ("StorageBaseURL"), settings.DJ("CustomURL"));
						if (!YF(baseUrl))
						{
							result = Sec.S3_COMPATIBLE_NATIVE_CONNECTION;
							string[] amazonHosts = new []{ "s3.dualstack.", "s3-accesspoint.", "s3-website-", "s3-website.", "s3-fips-", "s3-fips.", "s3-"};
							foreach (string host in amazonHosts)
							{
								if (fY(baseUrl, host, true))
								{
									result = Sec.AMAZON_SIMPLE_STORAGE_SERVICE_NATIVE_CONNECTION;
									break;
								}
							}
						}
					}
				}
				else if (result == Sec.NONE)
				{
					if (lower.StartsWith("{") && lower.EndsWith("}"))
					{
						result = Sec.STREAM_INSTANCE;
					}
					else if (!(lower.Contains("://") && !lower.StartsWith("file://")))
					{
						result = Sec.FILE_INSTANCE;
					}
				}
			}
			return result;
		} // d

		public static void l(Sec type, string value)
		{
			if (type == Sec.FILE_INSTANCE || type == Sec.NONE)
			{
				return;
			}
			Sec actual = SeM.d(value, (Xl) null);
			if (actual != type)
			{
				string code = "500";
				string message = "URI for connection type {0} must start with the prefix: {1}";
				bool flag = false;
				object[] args = new object[2];
				args[0] = pO.WD(i(type));
				args[1] = Y(type);
				throw new Af(code, pO.fe(message, flag, args));
			}
		} // l

		/// <summary>
		/// A type with no name, such as STREAM_INSTANCE, gives "".
		/// </summary>
		public static string i(Sec type)
		{
			clp<string, Sec> names = GetInstance().namesToTypes;
			cuV keys = pO.jX(names);
			while (keys.Ft())
			{
				string name = keys.FB().ToString();
				Sec candidate = names.m(name);
				if (type == candidate)
				{
					return name;
				}
			}
			return "";
		} // i

		private string GetPrefix(Sec type)
		{
			string prefix;
			if (type == Sec.NONE)
			{
				prefix = "";
			}
			else if (prefixes.ContainsKey(type))
			{
				prefix = prefixes.m(type);
			}
			else
			{
				prefix = "";
			}
			return prefix;
		}

		private Sec GetTypeByName(string name)
		{
			Sec type = Sec.NONE;
			if (!YF(name))
			{
				if (namesToTypes.ContainsKey(name.ToLower()))
				{
					type = namesToTypes.m(name.ToLower());
				}
				else
				{
					type = Sec.NONE;
				}
			}
			return type;
		} // GetTypeByName

		private void InitializePrefixes()
		{
			prefixes.HJ(Sec.HTTPS_INSTANCE, "https://");
			prefixes.HJ(Sec.HTTP_INSTANCE, "http://");
			prefixes.HJ(Sec.FTPS_INSTANCE, "ftps://");
			prefixes.HJ(Sec.FTP_INSTANCE, "ftp://");
			prefixes.HJ(Sec.G_DRIVE_NATIVE_CONNECTION, "gdrive://");
			prefixes.HJ(Sec.BOX_NATIVE_CONNECTION, "box://");
			prefixes.HJ(Sec.SP_NATIVE_CONNECTION, "sp://");
			prefixes.HJ(Sec.OD4B_SOURCE, "sprest://");
			prefixes.HJ(Sec.AMAZON_SIMPLE_STORAGE_SERVICE_NATIVE_CONNECTION, "s3://");
			prefixes.HJ(Sec.DROPBOX_NATIVE_CONNECTION, "dropbox://");
			prefixes.HJ(Sec.AZURE_BLOB_STORAGE_NATIVE_CONNECTION, "azureblob://");
			prefixes.HJ(Sec.SFTP_INSTANCE, "sftp://");
			prefixes.HJ(Sec.AZUREDATALAKE_GEN2_SSL_INSTANCE, "abfss://");
			prefixes.HJ(Sec.AZUREDATALAKE_GEN2_INSTANCE, "abfs://");
			prefixes.HJ(Sec.AZUREDATALAKE_INSTANCE, "adl://");
			prefixes.HJ(Sec.WASABI_NATIVE_CONNECTION, "wasabi://");
			prefixes.HJ(Sec.ONEDRIVE_NATIVE_CONNECTION, "onedrive://");
			prefixes.HJ(Sec.GOOGLE_STORAGE_NATIVE_CONNECTION, "gs://");
			prefixes.HJ(Sec.ORACLE_NATIVE_CONNECTION, "os://");
			prefixes.HJ(Sec.IBM_OBJECT_STORAGE, "ibmobjectstorage://");
			prefixes.HJ(Sec.WEBHDFS_INSTANCE, "webhdfs://");
			prefixes.HJ(Sec.WEBHDFS_SECURE_INSTANCE, "webhdfss://");
			prefixes.HJ(Sec.AZUREFILESTORAGE_NATIVE_CONNECTION, "azurefile://");
			prefixes.HJ(Sec.FILE_INSTANCE, "file://");
		} // InitializePrefixes

		private void InitializeNames()
		{
			namesToTypes.HJ("local", Sec.FILE_INSTANCE);
			namesToTypes.HJ("amazon s3", Sec.AMAZON_SIMPLE_STORAGE_SERVICE_NATIVE_CONNECTION);
			namesToTypes.HJ("azure blob storage", Sec.AZURE_BLOB_STORAGE_NATIVE_CONNECTION);
			namesToTypes.HJ("azure data lake storage gen1", Sec.AZUREDATALAKE_INSTANCE);
			namesToTypes.HJ("azure data lake storage gen2", Sec.AZUREDATALAKE_GEN2_INSTANCE);
			namesToTypes.HJ("azure data lake storage gen2 ssl", Sec.AZUREDATALAKE_GEN2_SSL_INSTANCE);
			namesToTypes.HJ("azure files", Sec.AZUREFILESTORAGE_NATIVE_CONNECTION);
			namesToTypes.HJ("box", Sec.BOX_NATIVE_CONNECTION);
			namesToTypes.HJ("dropbox", Sec.DROPBOX_NATIVE_CONNECTION);
			namesToTypes.HJ("ftp", Sec.FTP_INSTANCE);
			namesToTypes.HJ("ftps", Sec.FTPS_INSTANCE);
			namesToTypes.HJ("google cloud storage", Sec.GOOGLE_STORAGE_NATIVE_CONNECTION);
			namesToTypes.HJ("google drive", Sec.G_DRIVE_NATIVE_CONNECTION);
			namesToTypes.HJ("hdfs", Sec.WEBHDFS_INSTANCE);
			namesToTypes.HJ("hdfs secure", Sec.WEBHDFS_SECURE_INSTANCE);
			namesToTypes.HJ("http", Sec.HTTP_INSTANCE);
			namesToTypes.HJ("https", Sec.HTTPS_INSTANCE);
			namesToTypes.HJ("ibm object storage source", Sec.IBM_OBJECT_STORAGE);
			namesToTypes.HJ("onedrive", Sec.ONEDRIVE_NATIVE_CONNECTION);
			namesToTypes.HJ("oracle cloud storage", Sec.ORACLE_NATIVE_CONNECTION);
			namesToTypes.HJ("sftp", Sec.SFTP_INSTANCE);
			namesToTypes.HJ("sharepoint rest", Sec.OD4B_SOURCE);
			namesToTypes.HJ("sharepoint soap", Sec.SP_NATIVE_CONNECTION);
			namesToTypes.HJ("wasabi", Sec.WASABI_NATIVE_CONNECTION);
		} // InitializeNames

		private static SeM GetInstance()
		{
			SeM current = instance;
			return current;
		}

		/// <summary>
		/// Built once when the type initializes. Its constructor fills both maps before any static
		/// method can read them.
		/// </summary>
		private static SeM instance = new SeM();
	} // SeM
}
