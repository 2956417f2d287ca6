/*
 * Extends the VOT list-item reader for document libraries. IN adds file size, file type, checkout
 * user and check-in comment columns. After the base mapping, fC sets filename, filesize, filetype,
 * checkincomment and checkedoutto. Every value except filetype first passes through VOT.a, which
 * handles ";#"-delimited values.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VOf : VOT, RSBOperation {
		
		protected internal override string IB () {
			string result = "";

			return result;
		}

		protected internal override string IN () {
			string result = ",File_x0020_Size,File_x0020_Type,CheckoutUser,_CheckinComment";

			return result;
		}

		public override void fC (RSBContext ctx) {
			base.fC (ctx);
			RSBItem item = ctx.GetOutputItem ();
			item.SetAttr ("filename", VOT.a (item.GetAttr ("ows_fileleafref")));
			item.SetAttr ("filesize", VOT.a (item.GetAttr ("ows_file_x0020_size")));
			item.SetAttr ("filetype", item.GetAttr ("ows_file_x0020_type"));
			item.SetAttr ("checkincomment", VOT.a (item.GetAttr ("ows_checkincomment")));
			item.SetAttr ("checkedoutto", VOT.a (item.GetAttr ("ows_checkoutuser")));
			ctx.PushItem ();
		}
	
	}

}
