/*
 * Builds an spsUploadDocument call from the Library, File, FileContent and Name inputs and hands
 * it to BEZ through input.IM. Before that it sets the connection's _subsite from the library and
 * picks which stream, if any, goes in as FileUploadStream.
 */
using System;
using System.IO;

namespace drarozo {

	class BKI : yB {
		public void Xv(AyI input) {
			String library = input.kj("Library");
			Kw cn = (Kw)input.kd("connection");
			cn.tO("_subsite", BEu.D(library));
			String file = input.kj("File");
			string fileContent = input.kj("FileContent");
			object fileStream = BEu.N(input, "File");
			// Only an AOw value from BEu.N is kept as the upload stream.
			bool cond = !(fileStream is AOw);
			if (!cond) {
				input.Ij("FileUploadStream", fileStream);
			}
			cond = lT.ks(file);
			if (!cond) {
				cn.Q(Zl.Y, "UploadDocument");
			}
			// The call is refused unless File, FileContent or a stream:content value is present.
			cond = !lT.ks(fileContent) || !lT.ks(file) || input.kd("stream:content") != null;
			if (!cond) {
				throw new Jy("500", "One of File, FileContent or Content must be specified.");
			}
			// stream:content is used only when FileContent is missing, and it replaces any stream
			// stored above.
			cond = !lT.ks(fileContent) || input.kd("stream:content") == null;
		    if (!cond) {
                input.Ij("FileUploadStream", input.kd("stream:content"));
            }
	        BGA uploadArgs = GMK.U();
	        uploadArgs.YY("File", file);
	        uploadArgs.YY("FileContent", fileContent);
	        uploadArgs.YY("Library", library);
	        // The library value goes in twice, under Library and under list.
	        uploadArgs.YY("list", library);
	        uploadArgs.YY("Name", input.kj("Name"));
	        uploadArgs.YY("operationname", "spsUploadDocument");
	        input.IM(new BEZ(), uploadArgs);
		}
		public String qf() {
			String s = null;
			return s;
		}
	}

}
