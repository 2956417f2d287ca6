/*
 * Reads a resource named by a URI, or inline text, and streams it through the parser held in B. v
 * builds a VVO request from a copy of the input item, gets a transport from VVW by URI type, runs
 * it and closes it. Errors raised while parsing are parked in U and thrown by v once the request
 * is closed, so the first recorded error wins. y marks the read aborted, finishes B and calls
 * D.IV; VBE calls it.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	internal class VBA
	{
		public VBA()
		{
		}
		internal VBq k;
		protected internal Wu B;
		private WJ responseChecker;
		protected internal void v(RSBContext context)
		{
			kE connection = (kE)context.GetObject("connection");
			string fileLocation = context.GetInput("filelocation");
			string uri = context.GetInput("uri");
			string text = context.GetInput("text");
			bool ignoreContentType = LA.LS(context.GetInput("ignorecontenttype"), false);
			bool skipParsing = !LA.LS(context.GetInput("parsedata"), true);
			bool rethrown;
			VVg uriType;
			RSBItem item;
			VVO request;
			VVD handler;
			// LA.Gh holding for both inputs is rejected; when uri passes the check, text is
			// ignored.
			if (LA.Gh(uri) && LA.Gh(text))
			{
				throw new EM("The uri or text attribute must be specified.");
			}
			if (!LA.Gh(uri))
			{
				rethrown = false;
				try
				{
					try
					{
						uriType = VVq.K(uri, connection);
						if (uriType == VVg.my)
						{
							throw new EM("Could not resolve URI " + uri + ", check that a file exists there");
						}
						if (uriType == VVg.kc)
						{
							// For the VVg.kc type the uri is combined with the filelocation input
							// through LA.LL.
							uri = LA.LL(fileLocation, LA.G(uri));
						}
						item = context.CreateItem();
						LA.bP(context.GetInputItem(), item, false);
						item.SetAttr("URI", uri);
						IO.a(item, connection);
						VVI.x(context, item, (fk)connection);
						request = new VVO(context, item);
						if (B != null)
						{
							// Copies the result-code XPath settings under second attribute names
							// before WJ is built from the item.
							item.AppendAttr("errorcodepath", item.GetAttr("resultcodexpath"));
							item.AppendAttr("successcodepath", item.GetAttr("resultsuccesscode"));
							item.AppendAttr("errormessagepath", item.GetAttr("errormsgxpath"));
							responseChecker = new WJ(item);
							B.S(responseChecker);
							request.R(B);
						}
						else if (skipParsing)
						{
							request.R(new VBE(this));
						}
						// Only the kf and kg types get a VBq wrapper, which records response
						// headers and can forward Content-Type to B.
						if (uriType == VVg.kf || uriType == VVg.kg)
						{
							k = new VBq(request, B);
							this.k.Q(ignoreContentType);
							D = VVW.w().U(request, this.k);
						}
						else
						{
							D = VVW.w().n(request);
						}
						handler = new VVD(request.H(), request.t());
						D.Tr(handler);
						ThrowIfFailed();
					}
					catch (Exception ex)
					{
						// An error thrown after y has set aborted is swallowed; any other is
						// rethrown, wrapped in EM unless it is already an RSBException.
						rethrown = true;
						if (aborted)
						{
							rethrown = false;
						}
						else
						{
							if (ex is RSBException)
							{
								throw;
							}
							throw new EM(ex);
						}
					}
				}
				finally
				{
					CloseRequest();
					// U is thrown only when no exception is already leaving the try, so a stored
					// parse error never replaces the one being propagated.
					if (!rethrown && U != null)
					{
						throw U;
					}
				}
			}
			else
			{
				i(text);
				w();
				if (U != null)
				{
					throw U;
				}
			}
		}
		/// <summary>
		/// Runs at most once: the flag is set before finishing B, so the catch in v can tell this
		/// abort from a real failure; all errors here are swallowed.
		/// </summary>
		public void y()
		{
			if (aborted)
			{
				return;
			}
			try
			{
				aborted = true;
				w();
				if (D != null)
				{
					D.IV();
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// An RSBException from B is stored in U rather than thrown, so the caller decides when to
		/// surface it; other exceptions propagate.
		/// </summary>
		public void i(string text)
		{
			try
			{
				if (B != null)
				{
					B.x(text);
				}
			}
			catch (RSBException ex)
			{
				U = ex;
			}
		}
		public void w()
		{
			try
			{
				ThrowIfFailed();
				if (B != null)
				{
					B.m();
				}
			}
			catch (RSBException ex)
			{
				U = ex;
			}
			catch (Exception ex)
			{
				U = new EM(ex);
			}
		}
		/// <summary>
		/// Does nothing once U holds an error or no checker exists, so the first error recorded is
		/// kept.
		/// </summary>
		private void ThrowIfFailed()
		{
			if (U != null || responseChecker == null)
			{
				return;
			}
			RSBException error = responseChecker.Q();
			if (error == null)
			{
				return;
			}
			throw error;
		}
		private void CloseRequest()
		{
			if (D == null)
			{
				return;
			}
			D.Ag();
		}
		protected internal VgD D = null;
		protected internal RSBException U = null;
		private bool aborted = false;
	}
}
