/*
 * Appends data to a remote file with two POSTs per chunk. The first POST does not follow redirects
 * and reads the location header, and the second POST sends the bytes to that location. Input comes
 * from a fileinputstream object in the context, else the stream given to the constructor, else a
 * local file named by the options, else the options' text value sent as one chunk.
 */
namespace rxo200P {
internal class WBR : qL {
    private iyZ input;
    private WMO options = new WMO();
    public WBR() {
    }
    public WBR(iyZ input) {
        this.input = input;
    }
    public void DD(iVj context) {
        // ChunkSize is in megabytes and defaults to 64, which gives 67108864 bytes per read.
        int chunkSize = LF.Ch(context.Lu("ChunkSize"), 64) * 1024 * 1024;
        options.g(context, (WMW.dh)31);
        options.I(new string[] { "user.name" }, new string[] { options.n() });
        iyZ stream = (iyZ)context.bf("fileinputstream");
        if (stream != null) {
            input = stream;
        }
        if (input == null && options.o() != null) {
            try {
                input = new iPg(options.o());
            } catch (System.IO.FileNotFoundException) {
                throw new HB("", "File not found: " + options.o());
            }
        }
        bool success = false;
        if (input != null) {
            try {
                while (true) {
                    // A fresh buffer is used on each pass. A short read is copied into an
                    // exact-length array, so no trailing zeros are sent.
                    byte[] buffer = new byte[chunkSize];
                    int read = input.yE(buffer, 0, chunkSize);
                    if (read <= 0) {
                        input.KH();
                        break;
                    }
                    if (read != chunkSize) {
                        Oy trimmed = new Oy();
                        trimmed.o(buffer, 0, read);
                        buffer = trimmed.HD();
                    }
                    // success reflects only the last chunk's redirect, and a stream with no data
                    // leaves it false.
                    success = AppendChunk(context, options, buffer);
                }
            } catch (System.IO.IOException e) {
                throw new HB("", "Error reading input: " + e.Message);
            }
        } else {
            byte[] data = LF.ji(options.W());
            success = AppendChunk(context, options, data);
        }
        context.Ka().bq("*");
        context.Rv("Success", LF.oC(success));
        context.KP();
    }
    private bool AppendChunk(iVj context, WMO operation, byte[] data) {
        WMk request = new WMk(context);
        request.F("", operation.J());
        request.R.lo(false);
        try {
            request.X("post");
        } catch (HB) {
            // An HB carrying status 307 is the expected redirect and is ignored; any other status
            // is rethrown.
            if (request.h.A() != 307) {
                throw;
            }
        }
        iPF headers = request.h.U();
        bool redirected = headers.ContainsKey("location");
        if (redirected) {
            string location = (string)headers.t("location");
            request = new WMk(context);
            request.F("", location);
            request.h.W(data);
            request.X("post");
        }
        // Returns false when no location header came back, in which case no data is sent.
        return redirected;
    }
    public string Dx() {
        return "";
    }
}
}
