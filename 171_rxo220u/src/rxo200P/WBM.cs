/*
 * Uploads a local file to a Dropbox folder. The file is read fully into memory in parts, the parts
 * are joined into one buffer, and the buffer is posted as the raw body, with the target path and
 * options carried in the Dropbox-API-Arg header. The reply is parsed with this object as callback,
 * and Hw sets Success by whether the reply has an id.
 */
namespace rxo200P {
internal class WBM : qL, WV {
    public void DD(iVj context) {
        string path = context.Lu("Path");
        if (path == null) {
            throw new HB("Execute Request", "To query this table you have to specify a file Id.");
        }
        string localFilePath = context.Lu("LocalFilePath");
        string mode = context.Lu("Mode");
        bool autorename = LF.Cf(context.Lu("Autorename"), false);
        bool mute = LF.Cf(context.Lu("Mute"), false);
        iTq file = new iTq(localFilePath);
        // The target is the Path input joined with a slash to the value file.s() returns, and mode
        // is passed through oZ and lower-cased.
        string apiArg = "{\"path\":\"" + path + "/" + file.s()
            + "\",\"mode\":\"" + LF.oZ(mode).ToLower()
            + "\",\"autorename\":" + LF.oC(autorename).ToLower()
            + ",\"mute\":" + LF.oC(mute).ToLower() + "}";
        iTX<byte[]> chunks = new iTX<byte[]>();
        iPg input = null;
        iPP content = new iPP();
        try {
            try {
                input = new iPg(file);
                int length = (int)file.B();
                // Parts are sized by integer division on 268435456 bytes. For example, a
                // 629145600-byte file gives chunkCount 2, so the first part is length/2 =
                // 314572800 bytes and the last part takes the remaining 314572800. Any file under
                // 268435456 bytes, an empty one included, is read as a single part.
                int chunkCount = length / 268435456;
                if (chunkCount == 0) {
                    chunkCount = 1;
                }
                for (int index = 0; index < chunkCount; index++) {
                    // The last part also takes the trailing bytes left over by integer division.
                    chunks.Add(new byte[index == chunkCount - 1
                        ? length - (length / chunkCount) * (chunkCount - 1)
                        : length / chunkCount]);
                    input.Lb(chunks.e(index));
                }
            } catch (System.IO.FileNotFoundException) {
                // Success is set to False before the exception is thrown, so the output row
                // records the failure.
                context.Rv("Success", "False");
                throw new HB("500", "File does not exist!");
            } catch (System.Exception) {
                context.Rv("Success", "False");
                throw new HB("500", "Error while uploading file!");
            }
        } finally {
            try {
                if (input != null) {
                    input.KH();
                }
            } catch (System.IO.IOException) {
                throw new HB("500", "Error while uploading file!");
            }
        }
        // Every part is copied into one stream, so the whole file goes out in a single request.
        for (int index = 0; index < chunks.c(); index++) {
            content.yq(chunks.e(index), 0, chunks.e(index).Length);
        }
        WBO request = new WBO(context);
        request.F((string)null, "https://content.dropboxapi.com/2/files/upload");
        request.P.Nx(this);
        request.h.W(content.Y());
        request.R.AF(true);
        request.R.ld("application/octet-stream");
        request.R.l("Dropbox-API-Arg", apiArg);
        string response = request.I("post");
        Wg parser = new Wg(context);
        parser.F((WV)this);
        parser.F(response, "/json");
    }
    public string Dx() {
        return null;
    }
    public void Hw(iVj context) {
        // A missing or empty id in the reply marks the upload as failed.
        string id = context.Ka().bP("id");
        if (LF.Sk(id)) {
            context.Rv("Success", "False");
        } else {
            context.Rv("Success", "True");
        }
        context.KP();
    }
    public void Hy(ked<iBq> items) {
    }
}
}
