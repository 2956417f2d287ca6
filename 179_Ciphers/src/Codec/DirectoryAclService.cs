using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;

namespace Codec
{
	internal sealed class DirectoryAclService : ServiceBase
	{
		private IObservableSource source;

		protected override void OnStart(string[] args)
		{
			base.OnStart(args);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
			if (!ServiceConfigException.IsRunAsService(new ZalroRex.XmlConfig(), 218, 151))
			{
				LogError(AssemblyLoader.DecodeString(127054930, 7, null), null);
				Stop();
				return;
			}

			string path = Directory.GetParent(Path.GetDirectoryName(typeof(DefaultListener).Assembly.Location)).FullName;
			DirectoryInfo directory = new DirectoryInfo(path);
			DirectorySecurity security = directory.GetAccessControl();
			bool missing = true;
			foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(NTAccount)))
			{
				if (rule.IdentityReference.Value == AssemblyLoader.DecodeSecondary('\u000F', 695922886, 1, 1)
					&& rule.AccessControlType == AccessControlType.Allow
					&& (object.Equals(rule.FileSystemRights, NumberHelper.GetString(13, 1, 1108394904))
						|| rule.FileSystemRights.ToString() == StringResolver.Decode(2, typeof(CipherEncryptor), 2007796582, null)))
				{
					missing = false;
					break;
				}
			}

			if (missing)
			{
				security.AddAccessRule(new FileSystemAccessRule(NodeWriter.DecryptString(typeof(AssemblyLocator), 5, 2032561099, '\u0085'), FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions, AccessControlType.Allow));
				directory.SetAccessControl(security);
			}

			if (source != null)
			{
				source.RemoveChangeHandler(new EventHandler<EventArgs>(OnChanged));
				source.RemoveCompleteHandler(new EventHandler<EventArgs>(OnCompleted));
			}
			source = new PageCache();
			source.AddChangeHandler(new EventHandler<EventArgs>(OnChanged));
			source.AddCompleteHandler(new EventHandler<EventArgs>(OnCompleted));
			if (!source.IsClosed())
			{
				LogError(ConstantLookup.GetString(7, 824807893, 7), null);
				Stop();
			}
		}

		private void OnChanged(object sender, EventArgs e)
		{
			ResourceLoader.LogMessage(ErrorFormatter.GetString(5, 1143084785, null, 8), 753, 707);
		}

		private void OnCompleted(object sender, EventArgs e)
		{
			ResourceLoader.LogMessage(NodeWriter.DecryptString(typeof(Block15), 6, 2032561089, '\u00FF'), 431, 413);
		}

		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			LogError(CollectionVisitor.DecodeString(1539191472, 7, 3, '\u00F7'), (Exception)e.ExceptionObject);
		}

		protected override void OnStop()
		{
			base.OnStop();
			if (source != null)
			{
				source.IsWritable();
			}
		}

		public void LogError(string str, Exception ex)
		{
			EncodingHelper.LogError(str, ex, 780, '\u0350');
		}

		public DirectoryAclService()
		{
		}

		static DirectoryAclService()
		{
			PacketCodec.RegisterResourceResolver();
		}
	}
}
