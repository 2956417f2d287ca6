/*
 * Tests a connection by sending a fixed SuiteQL query through the qLw operation. FE hands the
 * context to J before dhh and N are used to build the request.
 */
using evdefen.util;
using evdefen.util.ado.sql;
using evdefen.util.cache;
using evdefen.util.http;
using evdefen.util.http.status;
using evdefen.util.io;
using evdefen.util.json;
using evdefen.util.os;
using evdefen.util.trace;
using evdefen.util.xml;
using evdefen.util.web;
using evdefen.util.service;
using evdefen.util.docs;
using evdefen.util.scorm;

using evdefen.brisaro;
using evdefen.brisaro.core;
using evdefen.brisaro.formats;
using evdefen.brisaro.client;
using evdefen.brisaro.settings;
using evdefen.brisaro.services.wizard;
using fv = evdefen.brisaro.core.fv;
using Yx = dno230Y.dmt;
using kh = dno230Y.cxx;
using QU = evdefen.brisaro.services.explorer.QU;
using Ua = evdefen.brisaro.formulatranslator.Ua;

namespace dno230Y
{
   internal class qLm : qmf, Vc
   {
      public string GD()
         {
            string result = "";
            return result;
         }
      public void FE(hKf context)
         {
            J(context);
            // The body is a JSON object whose q member holds "SELECT id FROM customer" passed
            // through wn.Uf; qLX.Y and qLX.X then put it and the url on dhh.
            string query = "{\"q\":" + wn.Uf("SELECT id FROM customer") + "}";
            qLX.Y(dhh, N, query);
            dhh.PP("url", qLX.X(N.oG(qyP.T), 1, 0));
            qLw operation = new qLw();
            d(operation, context, dhh, (Aey) null);
         }
   }
}
