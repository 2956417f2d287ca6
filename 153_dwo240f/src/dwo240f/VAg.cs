/*
 * Specialises the VOT list-item reader. IN supplies extra internal field names for the source url,
 * file size, file type and check-in comment. fC runs the base mapping and then sets webimageurl,
 * sourceurl, filesize, filetype and checkincomment from ows_ attributes. filesize and
 * checkincomment pass through VOT.a, which handles ";#"-delimited values.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAg : VOT, RSBOperation {

		protected internal override string IB () {
			string result = "";

			return result;
		}

		protected internal override string IN () {
			string result = "_SourceUrl,File_x0020_Size,File_x0020_Type,_CheckinComment";

			return result;
		}

		public override void fC (RSBContext ctx) {
			base.fC (ctx);
			RSBItem item = ctx.GetOutputItem ();
			item.SetAttr ("webimageurl", item.GetAttr ("ows_encodedabsurl"));
			item.SetAttr ("sourceurl", item.GetAttr ("ows_sourceurl"));
			item.SetAttr ("filesize", VOT.a (item.GetAttr ("ows_file_x0020_size")));
			item.SetAttr ("filetype", item.GetAttr ("ows_file_x0020_type"));
			item.SetAttr ("checkincomment", VOT.a (item.GetAttr ("ows_checkincomment")));
			ctx.PushItem ();
		}
	
	}

}
