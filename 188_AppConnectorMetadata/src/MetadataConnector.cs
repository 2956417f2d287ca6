/*
 * Reads entity metadata with annotations and adjusts each property before the base class sees it.
 * ApplyMetadataOptions loads two settings into fields, configures the connection, adds
 * getannotations and calls i. GZ then runs for each property and uses those fields to decide
 * whether a cyo property is skipped and whether y stays set on a cym property.
 */
using System;
using System.ComponentModel;

using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class MetadataConnector : MetadataHandlerBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal void ApplyMetadataOptions (ConnectionContext context, ConnectorBase connector) {
      r (context);

      cvd = false;
      M = true;
      // Each setting name is read with the field's current value, so readOnlyKeys starts from true
      // and includeNavigationProperties from false.
      readOnlyKeys = cve.xM ("readonlykeys", readOnlyKeys);
      cwd = "";
      includeNavigationProperties = cve.xM ("IncludeNavigationProperties", includeNavigationProperties);
      H = false;

      connector.ConfigureConnection (context, cvb);
      cvb.aI ("getannotations", "true");

      S = connector.ODataVersion (context);
      i(context);
    }

    protected internal override void GZ (EntityProperty property) {
      if (property.cyo && !includeNavigationProperties) {
        return;
      }
      ApplyAnnotations (property);
      ApplyKeyDefaults (property);
      // For a cym property, ApplyKeyDefaults has just set y true and IsDBGenerated "true". With
      // readOnlyKeys false both are reset here, so the property ends with y false.
      if (!readOnlyKeys && property.cym && property.y) {
        property.y = false;
        cva.TP ("IsDBGenerated", "false");
      }
      base.GZ (property);
    }

    private void ApplyKeyDefaults (EntityProperty property) {
      // The first branch runs only for a property that is not cym and not i, is typed Edm.Guid,
      // and whose cyk and a both fail Ov. Every cym property takes the else branch.
      if (!(property.cym || StringHelper.Ov (property.cyk) || StringHelper.Ov (property.a) || property.i || !property.E.Equals ("Edm.Guid"))) {
        property.H = "false";
        string name = property.cyk;
        name = UrlHelper.h (name, 0, name.IndexOf ('.'));
        if (name.IndexOf ('[') == 0) {
          property.O = UrlHelper.h (name, 1, name.Length - 1);
        } else {
          property.O = name;
        }
      } else {
        if (property.cym) {
          property.y = true;
          cva.TP ("IsDBGenerated", "true");
        }
      }
    }

    private static void ApplyAnnotations (EntityProperty property) {
      if (property.f != null) {
        foreach (AnnotationItem annotation in property.f) {
          // The value comes from the String entry, otherwise from the Bool entry, otherwise it
          // stays empty.
          string term = annotation.V.c ("Term");
          string value = "";
          if (annotation.V.ContainsKey ("String")) {
            value = annotation.V.c ("String");
          } else if (annotation.V.ContainsKey ("Bool")) {
            value = annotation.V.c ("Bool");
          }
          if (term.Equals ("Org.OData.Core.V1.Description") && !StringHelper.Ov (value)) {
            property.X = value;
          } else if (term.Equals ("Org.OData.Core.V1.Computed")) {
            continue;
          } else if (term.Equals ("Org.OData.Core.V1.Permissions") && annotation.y != null && annotation.y.k () == 1 && annotation.y.Contains ("Org.OData.Core.V1.PermissionType/Read")) {
            property.y = true;
          } else if (term.Equals ("Microsoft.Dynamics.OData.Core.V1.AXType") && annotation.y != null && annotation.y.k () == 1 && annotation.y.Contains ("Microsoft.Dynamics.OData.Core.V1.AXType/Real")) {
            property.o = 38;
            property.F = 16;
          }
        }
      }
    }
    public string GetSourceName () {
      string name = "";
      return name;
    }
    /// <summary>
    /// Set from the IncludeNavigationProperties setting; while false, GZ returns early for cyo
    /// properties.
    /// </summary>
    private bool includeNavigationProperties = false;
    private bool readOnlyKeys = true;
  }
}
