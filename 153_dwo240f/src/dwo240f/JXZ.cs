/*
 * Copies a file to a destination folder through the Box API. Exec copies the input item, registers
 * itself with a Wu checker and sets the bearer token and headers. It builds a JSON body from
 * DestinationFolderId, FileVersionID and NewName and sends it to the file's copy URL. It then
 * hands the response to the checker before pushing a Success row.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class JXZ : MelmeTro.RSBOperation, WW
    {
        /// <summary>
        /// These are the JSON paths from which error messages are read in a response, the second
        /// covering every entry of the errors list; s holds the status path. Both lists go to LA.oa
        /// with the copied input.
        /// </summary>
        public static string[] u = new string[]
        {
            "/json/message",
            "/json/context_info/errors/*/message"
        };
        public static string[] s = new string[]
        {
            "/json/status"
        };
        public void Exec(MelmeTro.RSBContext context)
        {
            MelmeTro.RSBItem input = context.CreateItem();
            LA.bP(context.GetInputItem(), input, false);
            LA.oa(input, u, s);

            Wu checker = new Wu(context);
            checker.ux(this);

            VJ qh = new VJ(input, IO.cQ(context));
            qh.Q("Bearer " + input.GetAttr("accesstoken"));
            qh.H("*/*");
            qh.G("Expect", "100-Continue");
            qh.G("Proxy-Connection", "Keep-Alive");

            String asUserInput = context.GetInput("AsUserId");
            if (!LA.Gh(asUserInput))
            {
                qh.G("As-User", asUserInput);
            }

            // FileID and DestinationFolderId are required, and either one missing throws a 500
            // error before any request is sent.
            string fileId = context.GetOutputItem().GetAttr("FileID");
            if (LA.Gh(fileId))
            {
                throw new RSBException("500", "FileID input is required.");
            }
            string dstFolderId = context.GetOutputItem().GetAttr("DestinationFolderId");
            string fileVersionID = context.GetOutputItem().GetAttr("FileVersionID");
            string nName = context.GetOutputItem().GetAttr("NewName");

            Og body = new Og();

            if (!LA.Gh(dstFolderId))
            {
                body.n("/json/parent/id", dstFolderId, WN.Y);
            }
            else
            {
                throw new RSBException("500", "DestinationFolderId input is required.");
            }

            if (!LA.Gh(fileVersionID))
            {
                // FileVersionID and NewName are optional and are added only when non-blank.
                body.n("/json/version", fileVersionID, WN.Y);
            }
            if (!LA.Gh(nName))
            {
                body.n("/json/name", nName, WN.Y);
            }

            string url = "https://api.box.com/2.0/files/" + fileId + "/copy";
            qh.jQ(url);

            JZ resWriter = new JZ();
            Ju resp = new Ju(qh);
            resp.S((Jg)resWriter);
            resp.c(body.ToString());
            try
            {
                resp.Q();
            } finally
            {
                resp.v();
            }
            // The checker reads the response written by resWriter from its /json root.
            checker.gP(resWriter.j(), "/json");
            context.SetOutput("Success", "True");
            context.PushItem();
        }
        public string Info()
        {
            return null;
        }
        public void gY(RSBContext context)
        {
            // Removes every output attribute except those that LA.NL matches to "id"; gX does
            // nothing.
            string[] vs = context.GetOutputItem().ListAttrs();
            for (int i = 0; i < vs.Length; i++)
            {
                if (!LA.NL(vs[i], "id"))
                {
                    context.GetOutputItem().ClearAttrs(vs[i]);
                }
            }
        }

        public void gX(gEA<RSBItem> items){}
    }
}
