/*
 * Copies the raw content of a file straight into the current output stream when the action runs.
 * The file is named by an evaluated file or document attribute. The constructor only parses
 * attributes. Ga resolves the path against the element's resource path, reads the file in
 * 10240-byte blocks through a POD reader, writes each block to the output and then closes the
 * reader.
 */
using System;
namespace dno150U {
/*******************************************************************
 * An action used to include a given file's content into the output
 * stream.  This is an immediate inclusion (same as if the content
 * of the file was put into the current spot where the include is).
 *******************************************************************/
using Microsoft.VisualBasic;

internal sealed class PbF : POZ {
    
    private PLs element;
    private PIw fileExpr;
    /*============================================*/
    /* Constructors */
    /*============================================*/
    public PbF(PLs source) {
        element=source;
        for(Per iter = element.x.j(); iter.Gl(); ) {
            PLU attr=(PLU)(iter.GF());
            string name=attr.n();
            string value=attr.M();
            // Matching is by prefix on the lowercased name, so "file", "filename" and "Document"
            // all set the same expression. If several appear, the last one wins.
            if(name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document")) {
                fileExpr = new PIw(value,element);
            }
            else {
                throw new Png("rsb:includec","Unknown attribute "+ name +".",element);
            }
        }
    }
    
    public void Ga(PbY context) {
        context.A();
        context.NM(element.s);
        Pnn output=context.S();
        // With no output stream there is nowhere to write, so the action returns early. This also
        // skips the missing-attribute check below.
        if(output == null) return;
        
        if(fileExpr == null) {
            throw new Png("rsb:includec","Missing file attribute.",element);
        }
        string file=fileExpr.M(context);
        try {
            
            if(file != null && !file.Equals("")) {
                string resPath=element.u.bxn;
                // A path containing '~' is resolved by PPc.nO instead of being joined to the
                // resource path.
                if(file.IndexOf('~') != -1) {
                    file=PPc.nO(context,file);
                }
                else if(resPath != null) {
                    file=PPc.H(context,resPath,file);
                }
                
                Pnn newRead=null;
                try {
                    POD td = new POD(context);
                    newRead=(Pnn)(td.J(file, "r", false));
                    byte[] buffer = new byte[10240];
                    int atual=0;
                    // atual holds the count actually read, so only that slice of the buffer is
                    // converted and written. A short final block is not padded.
                    while((atual = newRead.bi(buffer,0,10240)) > 0) {
                        output.Gh(PLe.X(buffer,0,atual));
                        
                    }
                }
                finally {
                    try {
                        // Errors on close are swallowed so they cannot replace an exception from
                        // the copy or fail a copy that succeeded.
                        if(newRead != null) newRead.ts();
                    }
                    catch(System.Exception) {
                    }
                }
            }
            
        }
        catch(System.Exception e) {
            // Any failure while resolving, opening or reading is rethrown as a Png that names the
            // evaluated file.
            throw new Png("rsb:includec","Could not include file "+ file+ ". "+ PLF.I(e),element);
        }
    }
}
}
