namespace DataProvider {
    internal class MimeTypes {
        /// <summary>
        /// A static constructor runs once, before the type is first used, so the table is complete
        /// before any code in the class can read it.
        /// </summary>
        static MimeTypes() {
            mimeTypes = new ConnectionProperties<string, string>();
            // Text
            mimeTypes.I("txt", "text/plain");
            mimeTypes.I("csv", "text/csv");
            // Some types have more than one extension: htm and html, js and mjs, jpeg and jpg, tif
            // and tiff each share a value.
            mimeTypes.I("htm", "text/html");
            mimeTypes.I("html", "text/html");
            mimeTypes.I("css", "text/css");
            mimeTypes.I("js", "text/javascript");
            mimeTypes.I("mjs", "text/javascript");
            // The Text group also holds office documents, scripts and formats such as epub, json,
            // pdf and jar, so a group heading does not predict the type prefix of each value.
            mimeTypes.I("doc", "application/msword");
            mimeTypes.I("docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            mimeTypes.I("odp", "application/vnd.oasis.opendocument.presentation");
            mimeTypes.I("ods", "application/vnd.oasis.opendocument.spreadsheet");
            mimeTypes.I("odt", "application/vnd.oasis.opendocument.text");
            mimeTypes.I("ppt", "application/vnd.ms-powerpoint");
            mimeTypes.I("pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
            mimeTypes.I("vsd", "application/vnd.visio");
            mimeTypes.I("xhtml", "application/xhtml+xml");
            mimeTypes.I("xls", "application/vnd.ms-excel");
            mimeTypes.I("xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            mimeTypes.I("xml", "application/xml");
            mimeTypes.I("rtf", "application/rtf");
            mimeTypes.I("abw", "application/x-abiword");
            mimeTypes.I("azw", "application/vnd.amazon.ebook");
            mimeTypes.I("epub", "application/epub+zip");
            mimeTypes.I("ics", "text/calendar");
            mimeTypes.I("jsonld", "application/ld+json");
            mimeTypes.I("json", "application/json");
            mimeTypes.I("pdf", "application/pdf");
            mimeTypes.I("sh", "application/x-sh");
            mimeTypes.I("csh", "application/x-csh");
            mimeTypes.I("php", "application/x-httpd-php");
            mimeTypes.I("jar", "application/java-archive");
            mimeTypes.I("mpkg", "application/vnd.apple.installer+xml");
            mimeTypes.I("xul", "application/vnd.mozilla.xul+xml");
            // Archives
            mimeTypes.I("zip", "application/zip");
            mimeTypes.I("rar", "application/vnd.rar");
            mimeTypes.I("7z", "application/x-7z-compressed");
            mimeTypes.I("tar", "application/x-tar");
            mimeTypes.I("arc", "application/x-freearc");
            mimeTypes.I("bz", "application/x-bzip");
            mimeTypes.I("bz2", "application/x-bzip2");
            mimeTypes.I("gz", "application/gzip");
            // Binaries
            mimeTypes.I("bin", "application/octet-stream");
            // Audio
            mimeTypes.I("aac", "audio/aac");
            // cda sits under Audio but maps to an application type.
            mimeTypes.I("cda", "application/x-cdf");
            // The midi and mid values each hold two MIME types in one string, separated by a comma
            // and a space.
            mimeTypes.I("midi", "audio/midi, audio/x-midi");
            mimeTypes.I("mid", "audio/midi, audio/x-midi");
            mimeTypes.I("mp3", "audio/mpeg");
            mimeTypes.I("oga", "audio/ogg");
            mimeTypes.I("weba", "audio/webm");
            mimeTypes.I("opus", "audio/opus");
            mimeTypes.I("wav", "audio/wav");
            // Video
            mimeTypes.I("avi", "video/x-msvideo");
            mimeTypes.I("mp4", "video/mp4");
            mimeTypes.I("mpeg", "video/mpeg");
            mimeTypes.I("ogv", "video/ogg");
            // ogx maps to application/ogg, not to a video type.
            mimeTypes.I("ogx", "application/ogg");
            mimeTypes.I("ts", "video/mp2t");
            mimeTypes.I("3gp", "video/3gpp");
            mimeTypes.I("3g2", "video/3gpp2");
            mimeTypes.I("webm", "video/webm");
            // Images
            mimeTypes.I("apng", "image/apng");
            mimeTypes.I("avif", "image/avif");
            mimeTypes.I("bmp", "image/bmp");
            mimeTypes.I("gif", "image/gif");
            mimeTypes.I("ico", "image/vnd.microsoft.icon");
            mimeTypes.I("jpeg", "image/jpeg");
            mimeTypes.I("jpg", "image/jpeg");
            mimeTypes.I("png", "image/png");
            mimeTypes.I("svg", "image/svg+xml");
            mimeTypes.I("tif", "image/tiff");
            mimeTypes.I("tiff", "image/tiff");
            mimeTypes.I("webp", "image/webp");
            // Fonts
            mimeTypes.I("eot", "application/vnd.ms-fontobject");
            mimeTypes.I("otf", "font/otf");
            mimeTypes.I("ttf", "font/ttf");
            mimeTypes.I("woff", "font/woff");
            mimeTypes.I("woff2", "font/woff2");
            // Misc
            mimeTypes.I("ai", "application/postscript");
        }
        /// <summary>
        /// Private and static, written only by the static constructor above.
        /// </summary>
        static ConnectionProperties<string, string> mimeTypes;
    }
}
