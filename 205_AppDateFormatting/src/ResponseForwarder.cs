/*
 * Turns a staged response into XML, JSON or raw bytes according to the content type string from
 * CC(), and relays callback data to an optional IResponseTarget. The constructor keeps the first
 * argument as the target when it implements that interface, builds one XML and one JSON builder,
 * then resets state through Initialize. Each Parse*Stage call sets a stage number and then
 * completes the body with the builder that matches the content type. Every Forward* method does
 * nothing when no target was supplied.
 */
using System;

namespace App.DateFormatting
{
	internal class ResponseForwarder : ResponseBase, IResponseSink, IResponseWriter
	{
		protected internal XmlFeedReader XmlBuilder;
		private JsonResponseBuilder jsonBuilder;
		private IResponseTarget target;
		/// <summary>
		/// An empty value turns off the error check in both Complete methods; Initialize sets it to
		/// empty.
		/// </summary>
		private string errorPath;
		/// <summary>
		/// Starts true; CompleteXmlResponse sets it to true and CompleteJsonResponse sets it to
		/// false, so it shows which builder handled the last body.
		/// </summary>
		protected internal bool XmlMode = true;

		public ResponseForwarder(object obj, object obj2) : base(obj, obj2)
		{
			var flag = !(obj is IResponseTarget);
			if (!flag)
			{
				target = (IResponseTarget)obj;
			}
			// Both builders must exist before Initialize runs, because Initialize resets each of
			// them.
			XmlBuilder = new XmlFeedReader(this, pv);
			jsonBuilder = new JsonResponseBuilder(this, pv);
			// A StorageException from Initialize, such as one from Fy(4), is ignored, so
			// construction still completes.
			try
			{
				Initialize();
			}
			catch (StorageException)
			{
			}
		}

		/// <summary>
		/// Disposes each builder that is not null, then lets the base class release its own state.
		/// </summary>
		public override void Dispose(bool flag)
		{
			var flag2 = XmlBuilder == null;
			if (!flag2)
			{
				XmlBuilder.Dispose();
			}
			flag2 = jsonBuilder == null;
			if (!flag2)
			{
				jsonBuilder.Dispose();
			}
			base.Dispose(flag);
		}

		/// <summary>
		/// Handles four tag names and passes any other name to the base class. For each one, when
		/// context.o() is true it returns a current value; otherwise it applies data from the
		/// context and returns an empty string.
		/// </summary>
		protected internal override string ResolveTag(QueryContext context)
		{
			var flag = !context.l("From");
			if (!flag)
			{
				flag = !context.o();
				if (!flag)
				{
					return CU() ?? "";
				}
				FI(context.U());
			}
			else
			{
				flag = !context.l("CacheContent");
				if (!flag)
				{
					flag = !context.o();
					if (!flag)
					{
						// A null result from a() becomes "" here, because string.Concat turns a
						// null object into an empty string.
						return string.Concat((object)XmlBuilder.a());
					}
					XmlBuilder.o(context.M());
				}
				else
				{
					flag = !context.l("ParseJSON");
					if (!flag)
					{
						// For this tag, nothing is returned when o() is true; when it is false the
						// current body is parsed as JSON.
						flag = context.o();
						if (!flag)
						{
							CompleteJsonResponse();
						}
					}
					else
					{
						flag = !context.l("AttachedFile");
						if (!flag)
						{
							flag = !context.o();
							if (!flag)
							{
								return Y();
							}
							((IAttachmentSink)this).a(context.x());
						}
						else
						{
							return base.ResolveTag(context);
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Resets to stage 4 with an XML content type and empty builders; Fy can throw, which the
		/// constructor absorbs.
		/// </summary>
		public virtual void Initialize()
		{
			ee(-1L);
			errorPath = "";
			Fh(ServiceContextBase.L);
			Fy(4);
			Fa("text/xml");
			XmlBuilder.o();
			jsonBuilder.Q();
		}

		public override void ParseFirstStage(string text)
		{
			ParseStage(text, 1);
		}

		public override void ParseSecondStage(string text)
		{
			ParseStage(text, 2);
		}

		public override void ParseFinalStage(string text)
		{
			ParseStage(text, 5);
		}

		/// <summary>
		/// Stage numbers used here are 1, 2 and 5.
		/// </summary>
		private void ParseStage(string text, int num)
		{
			StorageException ex = null;
			Fc(text);
			StorageException ex2;
			try
			{
				Fy(num);
			}
			catch (StorageException ex3)
			{
				ex2 = ex3;
				ex = ex2;
			}
			bool flag;
			try
			{
				// "xml" is tested first, so a type containing both words goes to XML; a type with
				// neither is forwarded as raw bytes.
				flag = CC().IndexOf("xml") < 0;
				if (!flag)
				{
					CompleteXmlResponse();
				}
				else
				{
					flag = CC().IndexOf("json") < 0;
					if (!flag)
					{
						CompleteJsonResponse();
					}
					else
					{
						ForwardBinary(Ce());
					}
				}
			}
			catch (StorageException ex4)
			{
				ex2 = ex4;
				// If Fy failed, its exception wins: a completion failure is dropped and Fy's
				// exception is thrown below. Otherwise the completion failure is rethrown at once.
				flag = !(ex == null);
				if (!flag)
				{
					throw ex2;
				}
			}
			flag = ex == null;
			if (!flag)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Reloads the XML builder from the converted bytes; if errorPath is set and G finds it,
		/// throws StorageException code 0 carrying Eu().
		/// </summary>
		protected internal void CompleteXmlResponse()
		{
			XmlMode = true;
			XmlBuilder.o();
			XmlBuilder.b(EdmValueConverter.DX(Ce()));
			var flag = errorPath.Length <= 0;
			if (!flag)
			{
				flag = !XmlBuilder.G(errorPath);
				if (!flag)
				{
					XmlBuilder.D(errorPath);
					throw new StorageException(0, XmlBuilder.Eu());
				}
			}
		}

		/// <summary>
		/// Same sequence as CompleteXmlResponse, using the JSON builder's methods.
		/// </summary>
		private void CompleteJsonResponse()
		{
			XmlMode = false;
			jsonBuilder.Q();
			jsonBuilder.M(EdmValueConverter.DX(Ce()));
			var flag = errorPath.Length <= 0;
			if (!flag)
			{
				flag = !jsonBuilder.D(errorPath);
				if (!flag)
				{
					jsonBuilder.s(errorPath);
					throw new StorageException(0, jsonBuilder.k());
				}
			}
		}

		public override void ForwardHeader(int num, string str)
		{
			// The same null-target guard repeats in every Forward method below.
			var flag = target == null;
			if (!flag)
			{
				target.L(num, str);
			}
		}

		public override void ForwardRecord(string str, int num, string str2, string str3)
		{
			var flag = target == null;
			if (!flag)
			{
				target.b(str, num, str2);
			}
		}

		public override void ForwardFlags(string str, bool[] array)
		{
			var flag = target == null;
			if (!flag)
			{
				target.E(str, array);
			}
		}

		public override void ForwardCode(int num, string str)
		{
			var flag = target == null;
			if (!flag)
			{
				target.D(num, str);
			}
		}

		public override void ForwardPair(string str, string str2)
		{
			// Also suppressed whenever p is not null, as in ForwardDetailedRecord.
			var flag = target == null || ((ServiceContextBase)this).p != null;
			if (!flag)
			{
				target.u(str, str2);
			}
		}

		public override void ForwardDetailedRecord(string str, string str2, string str3, string str4, string str5, bool flag)
		{
			var flag2 = target == null || ((ServiceContextBase)this).p != null;
			if (!flag2)
			{
				target.d(str, str2, str3, str4, str5, flag);
			}
		}

		public override void ForwardNumber(int num, string str)
		{
			var flag = target == null;
			if (!flag)
			{
				target.i(num, str);
			}
		}

		public override void ForwardTriple(string str, int num, string str2)
		{
			var flag = target == null;
			if (!flag)
			{
				target.t(str, num, str2);
			}
		}

		public virtual void ForwardBinary(byte[] array)
		{
			var flag = target == null;
			if (!flag)
			{
				target.d(array);
			}
		}

		public virtual void ForwardText(string str)
		{
			var flag = target == null;
			if (!flag)
			{
				target.L(str);
			}
		}

		public virtual void ForwardItem(string str, string str2, string str3, bool flag)
		{
			var flag2 = target == null;
			if (!flag2)
			{
				target.o(str, str2, str3, flag);
			}
		}

		public virtual void ForwardSummary(string str)
		{
			var flag = target == null;
			if (!flag)
			{
				// Reuses the item call, placing the text in the second slot with empty strings and
				// false elsewhere.
				target.o("", str, "", default(bool));
			}
		}

		public virtual void ForwardNote(string str)
		{
			var flag = target == null;
			if (!flag)
			{
				target.y(str);
			}
		}

		public virtual void ForwardList(string str, string[] array)
		{
			var flag = target == null;
			if (!flag)
			{
				target.C(str, array);
			}
		}

		public virtual void ForwardReference(string str)
		{
			var flag = target == null;
			if (!flag)
			{
				target.I(str);
			}
		}

		public virtual void ForwardTitle(string str)
		{
			var flag = target == null;
			if (!flag)
			{
				target.c(str);
			}
		}

		public virtual void ForwardLabel(string str)
		{
			var flag = target == null;
			if (!flag)
			{
				target.o(str);
			}
		}

		public virtual void ForwardAttribute(string str, string str2)
		{
			var flag = target == null;
			if (!flag)
			{
				target.J(str, str2);
			}
		}

		public virtual void ForwardEntry(string str, string str2, string str3, bool flag)
		{
			var flag2 = target == null;
			if (!flag2)
			{
				target.P(str, str2, str3, flag);
			}
		}

		public virtual void ForwardEntryName(string str)
		{
			var flag = target == null;
			if (!flag)
			{
				// Same pattern as ForwardSummary, but routed through P.
				target.P("", str, "", default(bool));
			}
		}

		public virtual void ForwardValue(string str, string str2)
		{
			var flag = target == null;
			if (!flag)
			{
				target.q(str, str2);
			}
		}
	}
}
