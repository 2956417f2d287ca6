/*
 * Runs one DynamoDB Query: ab builds the JSON body from request values, sends it, and the response
 * pushes data back through the callback methods. Bytes arriving in b with code 1 go to the nc
 * decoder, decoded characters come back in F and go to the parser chosen by
 * VerticalFlatteningPath, and S(1) finishes the decoder and then the parser. The callbacks store
 * the first failure in csh instead of throwing, and ab throws it after the response is released.
 */
using System;

namespace dds200F 
{	internal class dxA : dAU, pt, jm, xb 
	{	public string aP() 
		{	string result = "";
			return result;
		}
		public void ab(joK request) 
		{	
			this.T(request);
			// Falls back to INDEXES; the third argument lists the accepted values INDEXES, TOTAL
			// and NONE.
			string consumedCapacity = this.O(request, "returnconsumedcapacity", "INDEXES", "INDEXES,TOTAL,NONE");
			jpd body = new jpd();
			body.SF("{\r\n");
			dAU.v(body, "ConsistentRead", request.Cj("ConsistentRead"), false);
			dAU.s(body, null, request.Cj("ExclusiveStartKey"));
			dAU.v(body, "Limit", request.Cj("Limit"), false);
			dAU.s(body, null, request.Cj("ExpressionAttributeValues"));
			dAU.s(body, null, request.Cj("ExpressionAttributeNames"));
			dAU.s(body, "IndexName", request.Cj("IndexName"));
			dAU.s(body, null, request.Cj("KeyConditionExpression"));
			dAU.s(body, null, request.Cj("ProjectionExpression"));
			dAU.s(body, "ReturnConsumedCapacity", consumedCapacity);
			dAU.s(body, "ScanIndexForward", request.Cj("ScanIndexForward"));
			dAU.v(body, "Segment", request.Cj("Segment"), false);
			dAU.s(body, "Select", request.Cj("Select"));
			dAU.s(body, "TableName", request.Cj("TableName"));
			dAU.v(body, "TotalSegments", request.Cj("TotalSegments"), false);
			dAU.R(body);
			body.SF("}");
			this.T(request, "Executing a query at " + this.cri.dd(), "", base.F);
			// A non-empty VerticalFlatteningPath selects dxn, otherwise dxv; the parser must exist
			// before the response starts calling F.
			string flatteningPath = request.Cj("VerticalFlatteningPath");
			if (
				nb.bF(flatteningPath) == false )
			{	this.parser = new dxn(request);
			}
			else
			{	this.parser = new dxv(request);
			}
			this.g(body, "Query", request);
			jr response = new jr(this.cri);
			// The decoder hands decoded characters back to this object's F, so it is created
			// before the response is read.
			this.decoder = new nc("utf-8", this);
			response.T(nb.pY(body.ToString(), "utf-8"));
			response.m(this);
			try
 			{	response.O();
			} finally
 			{
 				// g runs even when O throws, so the response is released on every path.
 				response.g();
 			}
			// Errors caught inside the callbacks are raised only here, after the whole response
			// has been read.
			if (
				this.csh != null )
			{	throw this.csh;
			}
			if (nb.bb(response.d(), "json", true) == false )
			{	throw Aj.o("500", "Invalid JSON markup. Expected json, but instead found [{0}].", response.d());
			}
		}
		public void C(int code, string text) {}
		public void M(string name, int code, string text) {}
		/// <summary>
		/// Only the first non-zero code is recorded; later errors never replace csh.
		/// </summary>
		public void S(int code, string text)
		{	if (
				code != 0 && 
				this.csh == null )
			{	this.csh = new xq("0", text);
			}
		}
		/// <summary>
		/// On code 1 with no earlier error, decoder.T runs before parser.L; a non-xq failure is
		/// wrapped as Error decoding text.
		/// </summary>
		public void S(int code)
		{	if (
				code == 1 && 
				this.csh == null )
			{	try
				{	this.decoder.T();
					this.parser.L();
				}
				catch (xq error)
				{	this.csh = error;
				}
				catch (Exception ex)
				{	this.csh = new xq("", "Error decoding text", ex);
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
		/// <summary>
		/// Only chunks with code 1 are decoded, and none once csh is set.
		/// </summary>
		public void b(int code, byte[] buffer, int offset, int length)
		{	if (
				code == 1 && 
				this.csh == null )
			{	try
				{	this.decoder.c(buffer, offset, length);
				}
				catch (xq error)
				{	this.csh = error;
				}
				catch (Exception ex)
				{	this.csh = new xq("", "Error decoding text", ex);
				}
			}
		}
		/// <summary>
		/// Characters are dropped after the first error, so the parser never sees input that
		/// follows a failure.
		/// </summary>
		public void F(char[] chars, int offset, int length)
		{	if (
				this.csh == null )
			{	this.parser.R(chars, offset, length);
			}
		}

		private nc decoder = null;
		private dxx parser = null;
		public xq csh = null;
	}
}
