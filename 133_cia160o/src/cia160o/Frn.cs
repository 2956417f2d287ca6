/*
 * Collects every written byte in an FXX buffer and, when closed, can write the collected bytes to
 * its path through the file.service service, converting an Fcv from that service into an
 * IOException. It also holds the path and a separate reference string, which callers read and set
 * through T, w, j and x.
 */
using System.IO;
namespace cia160o {
using rsb = global::cia160o;
internal sealed class Frn : Fri {
 private FXX buffer = null;

 private int length = 0;

 private string name = "";

 private string type = null;

 private string reference = null;

 private bool writeToFile = true;

 private Fee context = null;

 private string path = null;


 public Frn(string filePath, Fee owner) {
   writeToFile = false;
   buffer = new FXX();
   context = owner;
   path = filePath;
 }

 public string T() {
   string result = path;
   return result;
 }

 public string j() {
   string result = reference;
   return result;
 }

 public void w(string value) {
   path = value;
 }

 public void x(string value) {
   reference = value;
 }

 /// <summary>
 /// The file is written only when writeToFile is set and a path is known; otherwise closing just
 /// reads the buffer.
 /// </summary>
 public override void cy() {
   byte[] data = buffer.h();
   if (writeToFile) {
     if (path != null) {
       FFM files = (FFM)context.Z("file.service");
       try {
         Fri file = (Fri)files.a(path, "wf", true);
         file.Eb(data, 0, data.Length);
         file.cy();
       } catch (Fcv error) {
         throw new IOException(error.A());
       }
     }
   }
 }

 public override void oH(byte[] data) {
   buffer.K(data);
 }

 public override void oH(int value) {
   buffer.T(value);
 }
}}
