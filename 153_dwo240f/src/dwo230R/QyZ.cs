/*
 * Keeps a local file path: N may extend it, C renames the file and g deletes it. localFile is the
 * shared state, because N and C both replace it. As a result, g removes whatever path the last
 * successful call left. With the FilePerBatch destination, g also clears ".csv" entries from a
 * folder derived from that path.
 */
using System;
using System.IO;
using MelmeTro;
namespace dwo230R
{
    class QyZ{
        //saved for cleanup 
        private String localFile;
        private readonly String destProperty;
        private readonly sG conn;
        
        public QyZ(String localp, String dest, sG connp) {
          localFile=localp;
          destProperty=dest;
          conn=connp;
        }

        public bool N(String val) {
            bool ret_val;
            // N acts only when localFile ends with jBZ.N() or KK.RR of it is empty; otherwise it
            // returns false and leaves localFile unchanged.
            bool checkValues = localFile.EndsWith(jBZ.N()) || !(KK.RR (localFile).Length > 0);
            if (!checkValues) {
              ret_val = false;
            } else {
              localFile = KK.Y(localFile, val, false);
              // When KK.Rn does not hold for the combined path, a separator is appended unless the
              // path already ends with "/" or "\". When KK.Rn holds, an empty file is created if
              // one is missing, and creation errors are ignored.
              checkValues = !KK.Rn (localFile);
              if (!checkValues) {
                checkValues = localFile.EndsWith (@"/") || localFile.EndsWith (@"\");
                if (!checkValues) {
                  localFile += jBZ.N() ;
                }
              } else {
                try {
                  checkValues = File.Exists(localFile);
                  if (!checkValues) {
                    FileStream newfile = File.Create(localFile);
                    newfile.Close();
                  } 
                } catch(Exception) {}
              }
              try {
                // An RSBException from KK.v is ignored, so N still returns true.
                KK.v(localFile);
              }catch(RSBException) {
              }
              ret_val = true;
            }
            return ret_val;
        }

        public void g() {
          conn.J(ve.p, "DeleteLocalFile");
          if(KK.Rd(destProperty,"FilePerBatch")) {
            try {
              String localName  = KK.Rq(localFile);
              String localPath = KK.Rx(localFile);
              String targetFolder = KK.U(localPath, localName);
              bool folderExists = KK.Rn(targetFolder);
              if(folderExists) {
                bool readyToRemoveFolder= true;
                // Every ".csv" entry is deleted, and any other entry marks the folder as not
                // removable.
                String[] filesToBeDeleted = KK.RR(targetFolder, "*");
                foreach (String file in filesToBeDeleted) {
                  if (file.EndsWith(".csv")) {
                    KK.Rs(KK.U(targetFolder, file));
                  }else{
                    if(readyToRemoveFolder) {
                      readyToRemoveFolder = false;
                    }
                  }
                }
                // The folder is removed only if no other entry was seen, KK.Ra with "*" returns
                // nothing and KK.Ra holds for the folder. Any exception in this block is
                // swallowed.
                if(readyToRemoveFolder && KK.Ra(targetFolder, "*").Length > 0) {
                  readyToRemoveFolder = false;
                }
                if(readyToRemoveFolder && KK.Ra(targetFolder)) {
                  KK.Ro(targetFolder);
                }
              }
            } catch (Exception ) {}
          }
          // This step runs for every destination, after the folder step.
          if(KK.Ra(localFile) && !KK.Rn(localFile)) {
            KK.Rs(localFile);
          }
        }
        public void C(String newname) {
          conn.J(ve.p, "RenameLocalFile");
          // ".csv" is appended when KK.aG holds for KK.RR of the new name. The renamed file stays
          // in the current file's folder.
          if(KK.aG(KK.RR(newname))) {
            newname = newname + ".csv";
          }
          jBZ LocalFile = new jBZ(this.localFile);
          String localFolder = KK.RC(this.localFile);
          jBZ newFile = new jBZ(KK.U(localFolder, newname));
          // If the rename fails, localFile keeps its old path and a "500" RSBException is thrown;
          // if it succeeds, later calls to g target the renamed file.
          if(!LocalFile.Kw(newFile)) {
            throw new RSBException("500", KK.Ch("File couldn't be renamed to {0}.", new String[] { newname }));
          }
          this.localFile=newFile.MY();
        }
    }
}
