/*
 * Adds signature settings on top of TransformOptions and reports events to a listener.
 * ReadOptionValue answers queries for, or sets, the signature-related option names and passes any
 * other name to the base chain. Errors, warnings, log text and progress are forwarded to a
 * SignatureListener when the source object is one and are dropped otherwise. ResetState restores
 * the signature defaults and puts the chain into pass-through mode, so no element events are
 * filtered.
 */
using System;
using System.Data;
using System.Text;

namespace QueryRewriting
{
	internal sealed class SignatureBuilder : TransformOptions
	{
		private int stage;

		private int signatureRelationship;

		private bool started;

		private SignatureData signature = new SignatureData();

		private StringList names = new StringList();

		private TextBuffer basePath = new TextBuffer();

		private UploadStream stream = new UploadStream();

		private SignatureListener listener = null;

		private ObjectList items = new ObjectList();

		public SignatureBuilder(Object source, Object context) : base(source, context)
		{
			// The listener is taken only when the source implements SignatureListener; otherwise
			// every notification below does nothing.
			if (source is SignatureListener)
			{
				listener = (SignatureListener) source;
			}
			try
			{
				// An InteropException raised while resetting is swallowed so that construction
				// still completes.
				ResetState();
			}
			catch (InteropException)
			{
			}
			started = false;
		}

		protected internal override string ReadOptionValue(OptionReader reader)
		{
			string result;
			if (reader.IsOption("SignatureID"))
			{
				if (reader.IsQuery())
				{
					// Within this class GetStepCount returns the signature ID text.
					result = GetStepCount();
				}
				else
				{
					SetSignatureId(reader.GetString());
					result = "";
				}
			}
			else if (reader.IsOption("SignatureXML"))
			{
				if (reader.IsQuery())
				{
					// Within this class LastStep returns the signature XML text.
					result = LastStep();
				}
				else
				{
					SetSignatureXml(reader.GetString());
					result = "";
				}
			}
			else if (reader.IsOption("KeyInfoXML"))
			{
				if (reader.IsQuery())
				{
					result = signature.KeyInfo.InfoXml.GetText();
				}
				else
				{
					signature.KeyInfo.InfoXml.SetText(reader.GetString());
					result = "";
				}
			}
			else if (reader.IsOption("KeyName"))
			{
				if (reader.IsQuery())
				{
					result = signature.KeyInfo.KeyName.GetText();
				}
				else
				{
					signature.KeyInfo.KeyName.SetText(reader.GetString());
					result = "";
				}
			}
			else if (reader.IsOption("SignatureRelationship"))
			{
				if (reader.IsQuery())
				{
					result = signatureRelationship.ToString();
				}
				else
				{
					signatureRelationship = reader.GetInt();
					result = "";
				}
			}
			else if (reader.IsOption("SignerCertCount") && reader.IsQuery())
			{
				result = signature.KeyInfo.Certificates.GetCount().ToString();
			}
			else if (reader.IsOption("SignerCertEncoded") && reader.IsQuery())
			{
				int index = reader.GetIndex();
				// An index outside 0 to count-1 yields an empty string rather than an error.
				if (index < 0 || index >= signature.KeyInfo.Certificates.GetCount())
				{
					result = "";
				}
				else
				{
					result = signature.KeyInfo.Certificates.Get(index);
				}
			}
			else if (reader.IsOption("WSTrustXMLSig"))
			{
				if (reader.IsQuery())
				{
					// Concatenation gives "True" or "False".
					result = "" + signature.WSTrust;
				}
				else
				{
					signature.WSTrust = reader.GetBool();
					result = "";
				}
			}
			else
			{
				result = base.ReadOptionValue(reader);
			}
			return result;
		}

		public override void ReportError(int code, string message)
		{
			if (listener != null)
			{
				listener.OnError(code, message);
			}
		}

		public void NotifyWarning(string message, bool fatal)
		{
			if (listener != null)
			{
				listener.OnWarning(message, fatal);
			}
		}

		public override void EmitText(string text)
		{
			if (listener != null)
			{
				listener.OnLog(text);
			}
		}

		public override void EmitProgress(long bytes, int percent, int step, bool[] cancel)
		{
			if (listener != null)
			{
				listener.OnProgress(bytes, percent, step, cancel);
			}
		}

		public new string GetStepCount()
		{
			string result = signature.SignatureId.GetText();
			return result;
		}

		public new string LastStep()
		{
			string result = signature.SignatureXml.GetText();
			return result;
		}

		public void SetSignatureId(string value)
		{
			signature.SignatureId.SetText(value);
		}

		public void SetSignatureXml(string value)
		{
			signature.SignatureXml.SetText(value);
		}

		public override void ResetState()
		{
			// The base constructors also call ResetState virtually, so this override runs several
			// times during construction. C# field initializers run before base constructors, so
			// the fields already exist, and the null checks only matter if a field was cleared
			// later.
			base.ResetState();
			stage = 1;
			signatureRelationship = 0;
			if (signature == null)
			{
				signature = new SignatureData();
			}
			if (names == null)
			{
				names = new StringList();
			}
			if (stream == null)
			{
				stream = new UploadStream();
			}
			if (basePath == null)
			{
				basePath = new TextBuffer();
			}
			names.Clear();
			stream.Reset();
			// Pass-through mode makes IsSuppressed return false for every event, whatever rules
			// are loaded.
			SetMode(ModePassThrough);
			signature.Reset();
			signature.SetNameMapper(((AlgorithmNameMapper) this).GetNameMapper());
			basePath.SetText("/");
		}
	}
}
