/*
 * Copies a folder into a destination folder through the Box API, the same way as the file copy but
 * without a version field. Exec takes FolderID, DestinationFolderId and NewName from the output
 * item and builds a JSON body with the parent id and an optional name. It sends the body to the
 * folder's copy URL, lets the Wu checker read the response and then pushes a Success row.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class Jhs : MelmeTro.RSBOperation, WW {
        /// <summary>
        /// i lists the response paths for error messages, including every entry of the errors list,
        /// and j holds the status path. Both go to LA.oa with the copied input.
        /// </summary>
        public static string[] i = new string[]
        {
            "/json/message",
            "/json/context_info/errors/*/message"
        };
        public static string[] j = new string[]
        {
            "/json/status"
        };
        public void Exec(MelmeTro.RSBContext context)
        {
            MelmeTro.RSBItem input = context.CreateItem();
            LA.bP(context.GetInputItem(), input, false);
            LA.oa(input, i, j);

            Wu checker = new Wu(context);
            checker.ux(this);

            VJ qh = new VJ(input, IO.cQ(context));
            qh.Q("Bearer " + input.GetAttr("accesstoken"));
            qh.H("*/*");
            qh.G("Expect", "100-Continue");
            qh.G("Proxy-Connection", "Keep-Alive");

            // The As-User header is added only when AsUserId is non-blank.
            String asUserInput = context.GetInput("AsUserId");
            if (!LA.Gh(asUserInput))
            {
                qh.G("As-User", asUserInput);
            }

            string folderID = context.GetOutputItem().GetAttr("FolderID");
            // Both folder IDs are required, and a missing one throws a 500 error before the
            // request is sent.
            if (LA.Gh(folderID))
            {
                throw new RSBException("500", "folderID input is required.");
            }
            string dstFolderId = context.GetOutputItem().GetAttr("DestinationFolderId");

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

            if (!LA.Gh(nName))
            {
                body.n("/json/name", nName, WN.Y);
            }

            string url = "https://api.box.com/2.0/folders/" + folderID + "/copy";
            qh.jQ(url);

            JZ resWriter = new JZ();
            Ju resp = new Ju(qh);
            resp.S((Jg)resWriter);
            resp.c(body.ToString());
            try
            {
                resp.Q();
            }
            finally
            {
                resp.v();
            }
            // The checker reads the response written by resWriter from its /json root before
            // Success is set.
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
            // Clears every output attribute except those that LA.NL matches to "id"; gX does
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

        public void gX(gEA<RSBItem> items) {}
    }
}
