/*
 * Shared base for the format-switching operations. OnCreate builds the request, fills format,
 * include-file and xpath defaults through QQI.o, and normalises and checks the format. Subclasses
 * must call it before reading req, context or format, which all start null. createOperation maps a
 * provider short name to a new operation that the subclass runs against the same req.
 */
using MelmeTro;
using System;

namespace dwo230R {
  class QQm {
    // request for the current operation
    protected internal RSBItem req = null;
    protected internal RSBContext context = null;
    protected internal string format = null;

    internal string configFilePath = "";

    /// <summary>
    /// QQI.o receives req, so its defaults land in the freshly created item and not in the item
    /// returned by GetInputItem.
    /// </summary>
    protected internal void OnCreate(RSBContext c) {
      this.context = c;
      this.req = context.CreateItem();
      KK.BU(context.GetInputItem(), this.req, false);

      // set the optional format
      QQI.o(c, this.req);
      // The format, or JSON as the KK.Rx fallback, is uppercased so json, Json and JSON all pass
      // the check below and subclasses can compare against uppercase literals.
      this.format = KK.Rx(this.req.GetAttr("format"), "JSON").ToUpper();

      // validate
      bool valid = this.format.Equals("JSON") || this.format.Equals("XML") || this.format.Equals("CSV");

      if (!valid) {
        throw new RSBException("REST", "The Format parameter must be set to either XML, JSON or CSV.");
      }
    }

    /** creates the provider operations given a short name */
    public RSBOperation createOperation(string name) {
      // Names must match exactly, since string.Equals is case-sensitive; each call returns a new
      // instance, and any unlisted name throws RSBException.
      RSBOperation ret = null;
      if (name.Equals("xmlproviderCreateSchema")) {
        ret = new QGI();



      } else if (name.Equals("jsonproviderCreateSchema")) {
        ret = new QGl();
      } else if (name.Equals("csvproviderCreateSchema")) {
        ret = new QTl();
      } else if (name.Equals("jsonproviderTestConnection")) {
        ret = new QGK();
      } else if (name.Equals("xmlproviderTestConnection")) {

        ret = new QGs();
      } else if (name.Equals("csvproviderTestConnection")) {

        ret = new QTK();
      } else if (name.Equals("jsonproviderDisconnect")) {
        ret = new QGN();
      } else if (name.Equals("xmlproviderDisconnect")) {
        ret = new QGU();
      } else if (name.Equals("jsonproviderSysTables")) {
        ret = new QGd();
      } else if (name.Equals("xmlproviderSysTables")) {
        ret = new QGe();
      } else if (name.Equals("csvproviderSysSchema")) {
        ret = new QTd();
      } else if (name.Equals("jsonproviderSysTableColumns")) {
        ret = new QGT();
      } else if (name.Equals("xmlproviderSysTableColumns")) {
        ret = new QGF();
      } else if (name.Equals("jsonproviderGet")) {
        ret = new QGj();
      } else if (name.Equals("xmlproviderGet")) {
        ret = new QGc();
      } else if (name.Equals("csvproviderCSVOptionsWrapper")) {
        ret = new QTB();
      } else {
        throw new RSBException("ProviderREST", "Unable to resolve an operation for " + name);
      }
      return ret;
    }


  }
}
