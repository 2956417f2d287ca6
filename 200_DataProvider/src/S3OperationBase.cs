/*
 * Specializes operation setup for the storage service. It swaps the shared error paths to the
 * /Error layout and installs its own factory, authenticator and result-path services. It derives
 * the ServiceProvider and Buckets settings, plus Bucket and Object for inserts and deletes.
 */
using System;

namespace DataProvider
{
	internal class S3OperationBase : OperationBase
	{
		public override void Initialize(RequestContext a)
		{
			string f;
			
			// Set before base.Initialize because the base copies these static paths into settings.
			// They stay changed for every OperationBase afterwards.
			OperationBase.errorMessagePaths = new string[]{"/Error/Message"};
			OperationBase.errorCodePaths = new string[]{"/Error/Code"};
			
			OperationBase.errorCodeFallbackPaths = new string[]{"/Error/Code"};
			OperationBase.conflictCodes = new string[]{"409"};
			
			base.Initialize(a);
			
			// An empty CustomURL sets ServiceProvider to "0", one containing the rejected endpoint
			// substring throws, and any other sets "255".
			if (StringUtil.IsNullOrEmpty(settings.GetValue("CustomURL")))
			{
				settings.SetValue("ServiceProvider", "0");
			}
			else if (StringUtil.Contains(settings.GetValue("CustomURL"), ".wasabisys", true))
			{
				throw new DetailedException("", "Wasabi endpoints are not supported!");
			}
			else
			{
				settings.SetValue("ServiceProvider", "255");
			}
			
			f = connection.GetConnectionOption("Buckets");
			settings.SetValue("Buckets", f);
			if (null != query)
			{
				ApplyTargetProperties();
			}
		}
		
		public override void CreateServices()
		{
			operationFactory = new BucketLocationRequestHandler();
			authenticator = new S3ServiceConfigurator();
			resultSetter = new S3ObjectPath();
		}
		
		private void ApplyTargetProperties()
		{
			// Inserts take Bucket and Object from the column list, deletes from the WHERE
			// condition; other statements leave them unset.
			if (query.GetKind() == CommandKind.INSERT && query.GetNode().GetColumns() != null)
			{
				settings.SetValue("Bucket", ConnectionHelper.GetConditionColumnName(query.GetNode().GetColumns(), "Bucket"));
				settings.SetValue("Object", ConnectionHelper.GetConditionColumnName(query.GetNode().GetColumns(), "Object"));
			}
			else if (query.GetKind() == CommandKind.DELETE && query.GetNode().GetCondition() != null)
			{
				settings.SetValue("Bucket", ConnectionHelper.FindColumnExpression(query.GetNode().GetCondition(), "Bucket"));
				settings.SetValue("Object", ConnectionHelper.FindColumnExpression(query.GetNode().GetCondition(), "Object"));
			}
		}
	}
}
