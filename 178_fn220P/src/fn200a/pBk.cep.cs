/*
 * Sends the bytes that FO.e returns for FileLocation, with image/jpg as the media type set through
 * mj. The request goes to v3.0/expense/receiptimages as a POST, or as a PUT to that path plus the
 * id when a receipt image id is given. The reply type is then checked by h(), and D.K() runs
 * whether or not the call fails.
 */
using System;
using evdefen.util;
using evdefen.core.meta.jqj;
using evdefen.core.data.streams;
using evdefen.core.meta.json;
using evdefen.core.host;
using evdefen.core.host.security;
using evdefen.core.host.util;
using evdefen.core.meta;
using evdefen.core.meta.data;
using evdefen.core.jdbc.common;
using evdefen.core.servlet;
using evdefen.core.sdf.co;
using evdefen.core.servlet.serveroperations;
using evdefen.core.servlet.serveroperations.util;
namespace fn200a
{
	internal class pBk : ppQ, QC
	{
		public void HW(WhO input)
		{
			mj(input, false, "image/jpg");
			string method = "POST";
			string loginId = (string) input.sO("LoginId");
			string fileLocation = (string) input.sO("FileLocation");
			string receiptImageId = (string) input.sO("ReceiptImageId");
			byte[] dataBytes = FO.e(input, fileLocation);
			string requestURL = Y + "v3.0/expense/receiptimages";
			// A receipt image id makes the target a single image and switches the method to PUT;
			// it is added only when FO.Se(receiptImageId) is false.
			if (!FO.Se(receiptImageId))
			{
					requestURL = requestURL + "/" + receiptImageId;
					method = "PUT";
			}
			// The id has to be appended before this step so the path comes before ?user=. For id
			// abc and LoginId bob the result is PUT .../receiptimages/abc?user=bob.
			if (!FO.Se(loginId))
			{
					requestURL = requestURL + "?user=" + loginId;
			}
			u.Wd(requestURL);
			D.p(dataBytes);
			try
			{
					D. v(method);
					h();
			}
			catch (Exception ex)
			{
					throw new kv("", FO.gM(ex));
			}
			finally
			{
					D.K();
			}
			n.nk("Success", "true");
			n.rg();
		}
		public string Hq()
		{
			string result = null;
			return result;
		}
	}

}
