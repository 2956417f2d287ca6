/*
 * Static lookup table from file extension to MIME content type. The static constructor runs once,
 * before the type is first used, and fills contentTypes by passing each extension with its type to
 * KeyedStore.e; the class has no instance members.
 */
using System.Diagnostics.CodeAnalysis;
using System.Data.Common;

namespace Archiving {
  /// <summary>
  /// A lookup describing the MIME Content Types of 
  /// common files.
  /// </summary>
  internal class MimeTypes {
    /// <summary>
    /// Keys are written in lowercase without a leading dot, such as pdf rather than .PDF.
    /// </summary>
    private static KeyedStore<string, string> contentTypes;
    static MimeTypes() {
      contentTypes = new KeyedStore<string, string>();
      // Entries are in rough alphabetical order, with digit-led extensions and ai placed at the
      // end.
      contentTypes.e("aac", "audio/aac");
      contentTypes.e("abw", "application/x-abiword");
      contentTypes.e("apng", "image/apng");
      contentTypes.e("arc", "application/x-freearc");
      contentTypes.e("avif", "image/avif");
      contentTypes.e("avi", "video/x-msvideo");
      contentTypes.e("azw", "application/vnd.amazon.ebook");
      // bin maps to the generic application/octet-stream binary type.
      contentTypes.e("bin", "application/octet-stream");
      contentTypes.e("bmp", "image/bmp");
      contentTypes.e("bz", "application/x-bzip");
      contentTypes.e("bz2", "application/x-bzip2");
      contentTypes.e("cda", "application/x-cdf");
      contentTypes.e("csh", "application/x-csh");
      contentTypes.e("css", "text/css");
      contentTypes.e("csv", "text/csv");
      contentTypes.e("doc", "application/msword");
      // docx, xlsx and pptx use the long Office Open XML types, while doc, xls and ppt use older
      // vendor types.
      contentTypes.e("docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
      contentTypes.e("eot", "application/vnd.ms-fontobject");
      contentTypes.e("epub", "application/epub+zip");
      // gz maps to application/gzip, while bz and bz2 map to separate bzip types.
      contentTypes.e("gz", "application/gzip");
      contentTypes.e("gif", "image/gif");
      // Several extensions share one type: htm and html both give text/html, as jpeg and jpg give
      // image/jpeg.
      contentTypes.e("htm", "text/html");
      contentTypes.e("html", "text/html");
      contentTypes.e("ico", "image/vnd.microsoft.icon");
      contentTypes.e("ics", "text/calendar");
      contentTypes.e("jar", "application/java-archive");
      contentTypes.e("jpeg", "image/jpeg");
      contentTypes.e("jpg", "image/jpeg");
      contentTypes.e("js", "text/javascript");
      contentTypes.e("json", "application/json");
      contentTypes.e("jsonld", "application/ld+json");
      // The value for mid and midi holds two types separated by a comma and a space, not a single
      // type.
      contentTypes.e("mid", "audio/midi, audio/x-midi");
      contentTypes.e("midi", "audio/midi, audio/x-midi");
      // mjs uses the same text/javascript type as js.
      contentTypes.e("mjs", "text/javascript");
      contentTypes.e("mp3", "audio/mpeg");
      contentTypes.e("mp4", "video/mp4");
      contentTypes.e("mpeg", "video/mpeg");
      contentTypes.e("mpkg", "application/vnd.apple.installer+xml");
      contentTypes.e("odp", "application/vnd.oasis.opendocument.presentation");
      contentTypes.e("ods", "application/vnd.oasis.opendocument.spreadsheet");
      contentTypes.e("odt", "application/vnd.oasis.opendocument.text");
      contentTypes.e("oga", "audio/ogg");
      contentTypes.e("ogv", "video/ogg");
      contentTypes.e("ogx", "application/ogg");
      contentTypes.e("opus", "audio/opus");
      contentTypes.e("otf", "font/otf");
      contentTypes.e("png", "image/png");
      contentTypes.e("pdf", "application/pdf");
      contentTypes.e("php", "application/x-httpd-php");
      contentTypes.e("ppt", "application/vnd.ms-powerpoint");
      contentTypes.e("pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
      contentTypes.e("rar", "application/vnd.rar");
      contentTypes.e("rtf", "application/rtf");
      contentTypes.e("sh", "application/x-sh");
      contentTypes.e("svg", "image/svg+xml");
      contentTypes.e("tar", "application/x-tar");
      // tif and tiff are both listed so either spelling maps to image/tiff.
      contentTypes.e("tif", "image/tiff");
      contentTypes.e("tiff", "image/tiff");
      // ts maps to the MPEG transport stream type video/mp2t.
      contentTypes.e("ts", "video/mp2t");
      contentTypes.e("ttf", "font/ttf");
      contentTypes.e("txt", "text/plain");
      contentTypes.e("vsd", "application/vnd.visio");
      contentTypes.e("wav", "audio/wav");
      contentTypes.e("weba", "audio/webm");
      contentTypes.e("webm", "video/webm");
      contentTypes.e("webp", "image/webp");
      contentTypes.e("woff", "font/woff");
      contentTypes.e("woff2", "font/woff2");
      contentTypes.e("xhtml", "application/xhtml+xml");
      contentTypes.e("xls", "application/vnd.ms-excel");
      contentTypes.e("xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
      contentTypes.e("xml", "application/xml");
      contentTypes.e("xul", "application/vnd.mozilla.xul+xml");
      // zip, 7z, rar, tar and arc each have their own archive type.
      contentTypes.e("zip", "application/zip");
      contentTypes.e("3gp", "video/3gpp");
      contentTypes.e("3g2", "video/3gpp2");
      contentTypes.e("7z", "application/x-7z-compressed");
      contentTypes.e("ai", "application/postscript");
    }
  }
}
