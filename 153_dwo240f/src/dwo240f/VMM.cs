/*
 * Exec handles three statement kinds against a VNO built from H, the InsertMode attribute and dto.
 * CreateTable runs a VND operation and Truncate calls files.y(). DropTable passes a file name to
 * files.n, but only when the target is a gYT. Any other statement kind does nothing. GetFileName
 * joins the part of H that lies past the connection URI with the table name.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    class VMM : VMJ, RSBOperation
    {
        public void Exec(RSBContext a)
        {
            o(a);

            VNO files = new VNO(H, LA.LU(X.GetAttr("InsertMode"), "SingleFile"), dto);

            if (dtp.U() == Dsf.CreateTable)
            {
                a.Call(new VND());
            }

            else if (dtp.U() == Dsf.Truncate)
            {
                files.y();
            }

            else if (dtp.U() == Dsf.DropTable)
            {
                gIC target = ((gYh)dtp.b()).w();

                if (target is gYT)
                {
                    files.n(GetFileName(((gYT)target).uM().e()));
                }
            }
        }

        private string GetFileName(string table)
        {
            VNE settings = VNE.i(dtn, X, dto.BL());
            // The relative folder goes through LA.ot twice with JAE.Q() and settings.dwn before it
            // is combined with the table.
            string folder = LA.ot(LA.ot(GetRelativeFolder(), JAE.Q(), settings.dwn),
                JAE.Q(), settings.dwn);

            if (!LA.Gh(folder))
            {
                folder = folder + settings.dwn;
            }

            string file = LA.oi(table, folder, "");
            return file;
        }

        private string GetRelativeFolder()
        {
            string uri = dto.Wu("URI");
            // start is the URI length, plus one when LA.oo returns false for the URI and the
            // separator. For example, a 10-character URI with oo false gives a start of 11. If the
            // last separator in H is at index 11 or earlier, the folder is empty and JqD.Q is
            // never called with that range.
            int start = uri.Length + (LA.oo(uri, JAE.Q(), false) ? 0 : 1);

            int end = H.LastIndexOf(JAE.Q());

            string folder;

            if(start >= end) 
            {
                folder = "";
            } 
            else 
            { 
                folder = JqD.Q(H, start, end);
            }

            return folder;
        }

        public string Info()
        {
            string info = null;
            return info;
        }
    }
}
