/*
 * Holds one error report: code, severity, location, descriptions, category, namespace, detail and
 * a recoverable flag. Defaults are "Communication", "ebms", severity 0 and recoverable true. The
 * four-argument constructor fills code, severity, location and short description. ToString builds
 * a one-line summary from the code, the severity name and the two descriptions.
 */
using System;

namespace ConnectionProperties
{

	sealed class ErrorDetail : CertificateItemBase
	{
		private System.String errorCode = "";
		private System.String description = "";
		private System.String shortDescription = "";
		private System.String location = "";
		private System.String category = "Communication";
		private System.String errorNamespace = "ebms";
		private System.String detail = "";
		private int severity = 0;
		private bool recoverable = true;


		public ErrorDetail()
		{
		}

		/// <summary>
		/// Fields not passed here keep their declared defaults, so description and detail start
		/// empty.
		/// </summary>
		public ErrorDetail(System.String errorCode, int severity, System.String location, System.String shortDescription)
		{
			this.errorCode = errorCode;
			this.severity = severity;
			this.location = location;
			this.shortDescription = shortDescription;
		}

		public void SetCategory(System.String codeContext)
		{
			category = codeContext;
		}
		
		public string GetErrorCode()
		{
			string result = this.errorCode;
			return result;
		}

		public void SetErrorCode(string value)
		{
			this.errorCode = value;
		}

		public string GetDescription()
		{
			string result = this.description;
			return result;
		}

		public void SetDescription(string value)
		{
			this.description = value;
		}

		public void SetLocation(System.String value)
		{
			location = value;
		}

		public void SetNamespace(System.String codeContext)
		{
			errorNamespace = codeContext;
		}

		public System.String GetDetail()
		{
			System.String result = detail;
			return result;
		}

		public void SetDetail(System.String value)
		{
			detail = value;
		}

		public int GetSeverity()
		{
			int severity = this.severity;
			return severity;
		}

		public void SetSeverity(int severity)
		{
			this.severity = severity;
		}

		public string GetShortDescription()
		{
			string value = this.shortDescription;
			return value;
		}

		public void SetShortDescription(string value)
		{
			this.shortDescription = value;
		}
		
		public void SetRecoverable(bool recoverable)
		{
			this.recoverable = recoverable;
		}

		/// <summary>
		/// Code and severity name are always present; each description part is added only when
		/// StringUtil.Gp returns false for it. For code "E1" with both parts skipped, the result is
		/// "errorCode: E1, severity: " followed by SeverityName(severity). Category, location,
		/// namespace, detail and the recoverable flag never appear.
		/// </summary>
		public override System.String ToString()
		{
			System.String text = "errorCode: ";
			text += GetErrorCode();
			text += ", severity: ";
			text += EdiComponent.SeverityName(GetSeverity());
			if (!StringUtil.Gp(this.GetShortDescription()))
			{
				text += ", ShortDescription: ";
				text += this.GetShortDescription();
			}
			if (!StringUtil.Gp(GetDescription()))
			{
				text += ", Description: ";
				text += GetDescription();
			}
			System.String result = text;
			return result;
		}
	}
}
