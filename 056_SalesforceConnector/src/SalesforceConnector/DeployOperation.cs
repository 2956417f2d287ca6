/*
 * Deploys a zip package from the FullPath attribute as a Salesforce metadata deployment and polls
 * until the job leaves its pending states. Execute reads and Base64-encodes the zip and sends a
 * deploy request. It then repeats checkDeployStatus calls for the returned job id through
 * MetadataDeployStatusOperation. ReceiveRecord collects each response row into results, which
 * Execute scans and clears after every call. The first row whose status is not pending, inprogress
 * or canceling is written out as a single row of job fields, ending the operation.
 */
using System;
using System.Threading;

namespace SalesforceConnector
{
	internal class DeployOperation : IOperation, IQueryProgress
	{
		private ResultList results = new ResultList();
		/// <summary>
		/// Set at the start of Execute. ReadZipFile reads the FullPath attribute through it, so it
		/// can only be called after this assignment.
		/// </summary>
		internal IExecutionContext Context = null;

		public void Execute(IExecutionContext context)
		{
			this.Context = context;
			String zipContent = null;
			IOptionBag options = context.CreateOptions();
			SafeStringUtil.CopyAttributes(
				context.GetAttributes(),
				options,
				false);
			SessionConfigurator.ApplyConnectionSettings(
				context,
				options);
			// Wait in milliseconds between status checks, doubled after each wait: 1000, 2000,
			// 4000 and so on.
			Int32 delay = 1000;
			if (SafeStringUtil.IsNullOrEmpty(options.Get("FullPath"))) {
				throw ErrorMessages.CreateException(
					"",
					SafeStringUtil.Format("The attribute {0} is required by {1}.", "FullPath", "Deploy"));
			}
			try {
				zipContent = ReadZipFile();
			} catch (Exception ex) {
				throw ErrorMessages.CreateException("", SafeStringUtil.GetMessage(ex));
			}
			do {
				// With no id yet, the request is the deploy call itself. Once a row supplies an
				// id, every later pass asks for that job's status instead.
				if (SafeStringUtil.IsNullOrEmpty(options.Get("id"))) {
					QueryTextBuilder builder = new QueryTextBuilder();
					builder.Append("<deploy xmlns=\"http://soap.sforce.com/2006/04/metadata\"><ZipFile>").Append(zipContent).Append("</ZipFile>");
					builder.Append("<DeployOptions>");
					builder.Append("<allowMissingFiles>").Append(SalesforceCommand.GetBoolText(options, "allowMissingFiles", false)).Append("</allowMissingFiles>");
					builder.Append("<autoUpdatePackage>").Append(SalesforceCommand.GetBoolText(options, "autoUpdatePackage", false)).Append("</autoUpdatePackage>");
					builder.Append("<checkOnly>").Append(SalesforceCommand.GetBoolText(options, "checkOnly", false)).Append("</checkOnly>");
					builder.Append("<ignoreWarnings>").Append(SalesforceCommand.GetBoolText(options, "ignoreWarnings", false)).Append("</ignoreWarnings>");
					builder.Append("<performRetrieve>").Append(SalesforceCommand.GetBoolText(options, "performRetrieve", false)).Append("</performRetrieve>");
					builder.Append("<purgeOnDelete>").Append(SalesforceCommand.GetBoolText(options, "purgeOnDelete", false)).Append("</purgeOnDelete>");
					builder.Append("<runAllTests>").Append(SalesforceCommand.GetBoolText(options, "runAllTests", false)).Append("</runAllTests>");
					if (!(SafeStringUtil.IsNullOrEmpty(options.Get("RunTests")))) {
						builder.Append("<runTests>").Append(options.Get("runTests")).Append("</runTests>");
					}
					// Every deploy option defaults to false except rollbackOnError, which defaults
					// to true.
					builder.Append("<rollbackOnError>").Append(SalesforceCommand.GetBoolText(options, "rollbackOnError", true)).Append("</rollbackOnError>");
					builder.Append("<singlePackage>").Append(SalesforceCommand.GetBoolText(options, "singlePackage", false)).Append("</singlePackage>");
					if (!(SafeStringUtil.IsNullOrEmpty(options.Get("testLevel")))) {
						builder.Append("<testLevel>").Append(options.Get("testLevel")).Append("</testLevel>");
					}
					builder.Append("</DeployOptions></deploy>");
					options.Set("query", builder.ToString());
					options.Set("repeatelementpath", "/Envelope/Body/deployResponse/result");
				} else {
					options.Set("repeatelementpath", "/Envelope/Body/checkDeployStatusResponse/result");
					options.Set("query", "<checkDeployStatus xmlns=\"http://soap.sforce.com/2006/04/metadata\"><asyncProcessId>" + options.Get("id") + "</asyncProcessId><includeDetails>true</includeDetails></checkDeployStatus>");
				}
				context.Run(
					(IOperation) (new MetadataDeployStatusOperation()),
					options,
					(IQueryProgress) (this));
				for (Int32 index = 0; index < results.Size(); index++) {
					IResultRow row = (IResultRow) (results.GetAt(index));
					if (!(SafeStringUtil.IsNullOrEmpty(row.GetValue("id")))) {
						// A row with an id but an empty status is treated as unfinished, so the
						// job keeps being polled.
						if (!(SafeStringUtil.IsNullOrEmpty(row.GetValue("status")))) {
							if (!((SafeStringUtil.EqualsIgnoreCase(row.GetValue("status"), "pending")) || (SafeStringUtil.EqualsIgnoreCase(row.GetValue("status"), "inprogress")) || (SafeStringUtil.EqualsIgnoreCase(row.GetValue("status"), "canceling")))) {
								context.GetOutputOptions().SetEnabled(false);
								context.SetOutput("JobId", row.GetValue("id"));
								context.SetOutput("Success", row.GetValue("success"));
								context.SetOutput("Status", row.GetValue("status"));
								context.SetOutput("IgnoreWarnings", row.GetValue("ignoreWarnings"));
								context.SetOutput("numberComponentErrors", row.GetValue("numberComponentErrors"));
								context.SetOutput("numberComponentsDeployed", row.GetValue("numberComponentsDeployed"));
								context.SetOutput("numberComponentsTotal", row.GetValue("numberComponentsTotal"));
								context.SetOutput("numberTestErrors", row.GetValue("numberTestErrors"));
								context.SetOutput("numberTestsCompleted", row.GetValue("numberTestsCompleted"));
								context.SetOutput("numberTestsTotal", row.GetValue("numberTestsTotal"));
								context.EmitRow();
								return;
							}
						}
						// The wait only happens when the attribute read here is empty. Any
						// exception from it is swallowed so polling continues.
						try {
							if (SafeStringUtil.IsNullOrEmpty(context.GetAttribute(""))) {
								Thread.Sleep(delay);
								delay *= 2;
							}
						} catch (Exception) {
							// Ignored exception
						}
						options.Set("id", row.GetValue("id"));
					}
				}
				// Results are cleared before the next pass. The loop ends without output only if
				// no row has yet supplied an id; otherwise it continues until a finished status
				// returns.
				this.results.Clear();
			} while (!(SafeStringUtil.IsNullOrEmpty(options.Get("id"))));
		}

		/// <summary>
		/// Copies every byte the ZipReader yields into a buffer and returns the whole content as
		/// one Base64 string for the ZipFile element. A missing path or a path that is not a file
		/// fails with an error naming the path.
		/// </summary>
		private String ReadZipFile()
		{
			FileReader file = new FileReader(
				this.Context.GetAttribute("FullPath"));
			if (!((file.Exists()) && (file.IsFile()))) {
				throw ErrorMessages.CreateException(
					"",
					"Cannot find the zip file to deploy. Looking for " + file.GetPath());
			}
			ZipReader reader = new ZipReader(file);
			ByteBuffer3 buffer = new ByteBuffer3();
			try {
				Int32 value;
				while ((value = reader.ReadByte()) != -1) {
					buffer.WriteByte(value);
				}
			} finally {
				reader.Close();
				buffer.Close();
			}
			String encoded = SafeStringUtil.EncodeBase64(buffer.ToArray());
			return encoded;
		}

		public void ReceiveRecord(IOptionBag record)
		{
			IResultRow row = ((IResultSource) (record)).GetRow();
			this.results.Add((Object) (row));
		}

		public String GetEndpointPath()
		{
			String path = null;

			return path;
		}
	}
}
