/*
 * Runs DynamoDB Scan requests for one query and follows start keys across pages. ab creates a
 * single decoder and calls L, which runs a first scan and possibly more. Each scan goes through a
 * Kdo operation built with this object, and uj builds, sends and parses the request. Response
 * bytes reach the decoder through b, decoded characters reach the current parser through F, and
 * the first failure is stored in i and thrown once the response has been released.
 */
using System;

namespace dds200F 
{	internal class dxW : dAU, pt, jm, xb, tS 
	{	public string aP() 
		{	string result = "";
			return result;
		}
		public void ab(joK request) 
		{	
			this.T(request);
			// Kept in a field because the body of every page reuses it.
			this.consumedCapacity = this.O(request, "returnconsumedcapacity", "INDEXES", "INDEXES,TOTAL,NONE");
			this.request = request;
			this.decoder = new nc("utf-8", this);
			this.L(request);
			// The shared decoder is finished only once, after every page; a failure here becomes
			// an xq with code CloseDecoder.
			try
			{	this.decoder.T();
			}
			catch (Exception ex)
			{	throw new xq("CloseDecoder", nb.pL(ex));
			}
		}
		public void L(joK request)
		{	KAp stateStore = (KAp)this.request.Ci("statestore");
			dnv firstRow = (dnv)stateStore.wz("firstrowitem");
			string segment = request.Cj("Segment");
			bool hasSegment = nb.bF(segment) == false;
			this.RunScan(request.Cj("ExclusiveStartKey"));
			// Unless firstRow.C is set, more pages follow while parser.N is non-empty; without a
			// Segment they also stop once parser.Q is non-zero, while a segmented scan runs to the
			// end.
			if (
				firstRow.C == false )
			{	while (
					nb.bF(this.parser.N) == false && 
					( hasSegment == true || this.parser.Q == 0 ) )
				{	this.RunScan(dAU.A(this.parser.N));
				}
			}
		}
		private void RunScan(string startKey)
		{	Kdo operation = new Kdo((qr)this.request.Ci("connection"), this);
			// uj takes no arguments, so the start key reaches it through this field, which must be
			// set before the operation runs.
			this.startKey = startKey;
			KAr<nS> errors;
			try
 			{	operation.uj();
			}
			catch (Exception ex)
 			{	if (
					ex is xq )
				{	throw (xq)ex;
				}
				throw new xq("DynamoDBScan", nb.pL(ex));
			}
			// Errors the operation collected instead of throwing are checked too; only the first
			// is reported.
			errors = operation.K();
			if (
				errors.QV() > 0 )
			{	throw new xq("DynamoDBScan", nb.pL(errors.th(0)));
			}
		}
		private dxx ExecuteScan(joK request, string startKey)
		{	jpd body = new jpd();
			body.SF("{\r\n");
			dAU.v(body, "ConsistentRead", request.Cj("ConsistentRead"), false);
			dAU.s(body, null, startKey);
			dAU.v(body, "Limit", request.Cj("Limit"), false);
			dAU.s(body, "ReturnConsumedCapacity", this.consumedCapacity);
			dAU.s(body, null, request.Cj("FilterExpression"));
			dAU.s(body, null, request.Cj("ExpressionAttributeValues"));
			dAU.s(body, null, request.Cj("ExpressionAttributeNames"));
			dAU.s(body, "IndexName", request.Cj("IndexName"));
			dAU.s(body, null, request.Cj("ProjectionExpression"));
			dAU.v(body, "Segment", request.Cj("Segment"), false);
			dAU.s(body, "Select", request.Cj("Select"));
			dAU.s(body, "TableName", request.Cj("TableName"));
			dAU.v(body, "TotalSegments", request.Cj("TotalSegments"), false);
			dAU.R(body);
			body.SF("}");
			// A new parser is created for each page, so parser.N and parser.Q always describe the
			// latest response.
			string flatteningPath = request.Cj("VerticalFlatteningPath");
			if (
				nb.bF(flatteningPath) == false )
			{	this.parser = new dxn(request);
			}
			else
			{	this.parser = new dxv(request);
			}
			this.g(body, "Scan", request);
			jr response = new jr(this.cri);
			response.T(nb.pY(body.ToString(), "utf-8"));
			response.m(this);
			try
 			{	response.O();
			} finally
 			{
 				response.g();
 			}
			// Errors stored in i by the callbacks are raised here, after the response has been
			// released.
			if (
				this.i != null )
			{	throw this.i;
			}
			if (nb.bb(response.d(), "json", true) == false )
			{	throw Aj.o("500", "Invalid JSON markup. Expected json, but instead found [{0}].", response.d());
			}
			dxx result = this.parser;
			return result;
		}
		public void C(int code, string text) {}
		public void M(string name, int code, string text) {}
		public void S(int code, string text)
		{	if (
				code != 0 && 
				this.i == null )
			{	this.i = new xq("0", text);
			}
		}
		/// <summary>
		/// Only the parser is finished at the end of each response; the decoder is finished once,
		/// in ab.
		/// </summary>
		public void S(int code)
		{	if (
				code == 1 && 
				this.i == null )
			{	try
				{	this.parser.L();
				}
				catch (xq error)
				{	this.i = error;
				}
				catch (Exception ex)
				{	this.i = new xq("", "Error decoding text", ex);
				}
			}
		}
		public void V(int code, string text) {}
		public void G(string name, string value) {}
		public void k(int code, string text, string detail) {}
		public void X(string name, bool[] flags) {}
		public void b(byte[] data, string name, string value, string type, bool[] flags) {}
		public void V(string text) {}
		public void l(string method, string name, string value, string type, string detail, bool flag) {}
		public void G(int code) {}
		public void Y(string name, int code, string text) {}
		public void b(int code, byte[] buffer, int offset, int length)
		{	if (
				code == 1 && 
				this.i == null )
			{	try
				{
					this.decoder.c(buffer, offset, length);
				}
				catch (xq error)
				{	this.i = error;
				}
				catch (Exception ex)
				{	this.i = new xq("", "Error decoding text", ex);
				}
			}
		}
		/// <summary>
		/// Characters go to whichever parser belongs to the current page; after an error they are
		/// dropped.
		/// </summary>
		public void F(char[] chars, int offset, int length)
		{	if (
				this.i == null )
			{	this.parser.R(chars, offset, length);
			}
		}
		public KAr<jrn> uN()
		{	KAr<jrn> result = null;
			return result;
		}
		public void uj()
		{	this.parser = this.ExecuteScan(this.request, this.startKey);
		}
		private nc decoder = null;
		private dxx parser = null;
		public xq i = null;
		private joK request = null;
		private string startKey = null;
		private string consumedCapacity = null;
	}
}
