/*
 * Uploads a document through the spsUploadDocument operation and then applies any metadata to it.
 * The a method points the connection's _subsite at the library, builds the inputs and runs OG with
 * this object as receiver. Only ff assigns documentId, and it also writes the result row, so the
 * metadata step at the end of a runs only when documentId has been filled in. The metadata pairs
 * come either from one delimited name/value pair or from indexed inputs.
 */
using System;
using System.Web;
using System.IO;
using rsb;
using rsbb;
using System.Management;
using beta;
using rsb0;
using rso2;
namespace draleRex
{
	internal class Cyi : Rt, EQ
	{
		private RSM context;
		private string documentId = "";
		/// <summary>
		/// Controls whether ff copies the ID and document detail fields into the row, in addition
		/// to result.
		/// </summary>
		private bool returnId = false;

		public void ff(RnJ row)
		{
			RSn result = ((RnE)row).N();
			context.KG("result", result.k("result"));
			documentId = result.k("ID");
			if (returnId)
			{
				context.KG("ID", documentId);
				context.KG("_dlc_DocId", result.k("_dlc_DocId"));
				context.KG("_dlc_DocIdUrl", result.k("_dlc_DocIdUrl"));
				context.KG("vti_author", result.k("vti_author"));
				context.KG("vti_etag", result.k("vti_etag"));
				context.KG("FileRef", result.k("FileRef"));
			}
			context.ja();
		}

		public string y()
		{
			return null;
		}

		public void a(RSM context)
		{
			this.context = context;
			string library = context.cQ("Library");
			PV connection = (PV)context.jK("connection");
			connection.Wj("_subsite", CnE.N(library));
			RnJ inputs = nh.b();
			int nameCount = context.cP("MetadataName");
			int valueCount = context.cP("MetadataValue");
			returnId = LE.J(context.cQ("ReturnID"), false);
			// ReturnID=True is sent whenever at least one MetadataName exists, whatever the
			// ReturnID input says. The caller's ReturnID only governs what ff copies out.
			if (nameCount > 0)
			{
				inputs.fM("ReturnID", "True");
			}
			string file = context.cQ("File");
			string fileContent = context.cQ("FileContent");
			// At least one of File or FileContent must be present; both are passed on even when
			// one of them is empty.
			if (LE.yp(fileContent) && LE.yp(file))
			{
				throw new KP("500", "One of File or FileContent must be specified.");
			}
			inputs.fM("File", file);
			inputs.fM("FileContent", fileContent);
			inputs.fM("Library", library);
			inputs.fM("list", library);
			inputs.fM("Name", context.cQ("Name"));
			inputs.fM("operationname", "spsUploadDocument");
			((RSP)context).OG(new CnS(), inputs, this);
			if (!LE.yp(documentId) && nameCount != 0)
			{
				// For example, two MetadataName values with one MetadataValue are rejected before
				// anything is applied.
				if (nameCount != valueCount)
				{
					throw Cxt.d("SharePoint Exception", "Each MetadataName must have a corresponding MetadataValue.", new object[0]);
				}
				RhF<string, string> metadata = new RhF<string, string>();
				// A single name and value are split through CnE.r; two names with three values is
				// an error. If a KP is thrown in this block, the raw single name and value are
				// used as one pair instead.
				if (nameCount == 1)
				{
					try
					{
						string[] names = CnE.r(context, context.cQ("MetadataName"));
						string[] values = CnE.r(context, context.cQ("MetadataValue"));
						if (names.Length != values.Length)
						{
							throw Cxt.d("SharePoint Exception", "Each MetadataName must have a corresponding MetadataValue.", new object[0]);
						}
						for (int i = 0; i < names.Length; i++)
						{
							metadata.d(names[i], values[i]);
						}
					}
					catch (KP)
					{
						metadata.d(context.cQ("MetadataName"), context.cQ("MetadataValue"));
					}
				}
				else
				{
					// With several indexed inputs, each name is paired with the value at the same
					// index.
					for (int i = 0; i < nameCount; i++)
					{
						metadata.d(context.Kh("MetadataName", i), context.Kh("MetadataValue", i));
					}
				}
				CnE.o(context, library, metadata, documentId);
			}
		}

		public Cyi()
		{
		}
	}
}
