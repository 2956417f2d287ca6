/*
 * Loads table metadata for each OData service the connection's schemas list and enriches every
 * field from SAP annotations. Run prepares the connection once; RetrieveTableDefinition then
 * resets url and service in props, rebuilds the service URL and calls LoadMetadata for each
 * service. DecorateSAPMessages, run from ProcessResultSet before the base handling, copies
 * message, field-control and computed annotations from navigation links onto columns. CreateField
 * carries field control and complex type names onto each field, and ApplyFieldMetadata turns the
 * annotations into flags and context values. The counter field links the loop to
 * ApplyFieldMetadata by holding the service being loaded.
 */
using System;

namespace App.ConnectionMetadata
{
  internal class ODataMetadataCommand : MetadataCommandBase, ISapCommand
  {
    /// <summary>
    /// Name of the service being loaded; ApplyFieldMetadata copies it into each field's
    /// ServiceName.
    /// </summary>
    private String counter;

    public void Run(IRequestContext sender) {
      SupportsConversions = true;
      base.Initialize(sender);
      SapConnectionHelper.PrepareConnection(sender, cmd, props);
      props.Set("getannotations", "true");

      ColumnInfo2[] services;
      try {
        // If reading the schemas fails, the list is empty and nothing is loaded.
        services = cmd.GetSchema(cmd.GetSchemas());
      } catch (Exception) {
        services = new ColumnInfo2[0];
      }
      string service;

      foreach (ColumnInfo2 xServices in services) {
        counter = xServices.GetName();

        // With several services each is loaded by its own name. With exactly one, the service
        // setting is used instead; when that is empty, ResolveServiceUrl falls back to the first
        // schema.
        service = services.Length > 1 ? counter : cmd.GetProperty("service");

        RetrieveTableDefinition(sender, service);
      }
    }

    private void RetrieveTableDefinition(IRequestContext sender, String _service)
    {
      // url is reset from the setting on each pass because ResolveServiceUrl overwrote it with the
      // previous service's URL.
      props.Set("url", cmd.GetProperty("url"));
      props.Set("service", _service);
      props.Set("CustomUrlParams", ODataHelpers.StripReservedParams(props.Get("CustomUrlParams")));
      SapConnectionHelper.ResolveServiceUrl(cmd, props);
      try {
        // A failure while loading one service is swallowed, so the remaining services still load.
        LoadMetadata(sender);
      } catch (Exception) {

      }
    }

    protected internal override void ApplyFieldMetadata(FieldDefinition o)
    {
      // Creatable and updatable start as the inverse of IsReadOnly until annotations override
      // them.
      bool createable = !o.IsReadOnly;
      bool updateable = !o.IsReadOnly;
      cachedField = null;
      o.ServiceName = counter;

      if (o.Annotations != null)
      {
        createable = TextUtil.ToBool(o.Annotations.Get("creatable"), createable);
        updateable = TextUtil.ToBool(o.Annotations.Get("updatable"), updateable);
        o.IsSortable = TextUtil.ToBool(o.Annotations.Get("sortable"), o.IsSortable);
        o.IsFilterable = TextUtil.ToBool(o.Annotations.Get("filterable"), o.IsFilterable);
        String controlType = o.Annotations.Get("other:fieldControl");
        // With usedisplaynames on, a non-empty label replaces the field name.
        if (TextUtil.ToBool(props.Get("usedisplaynames"), false) && !TextUtil.IsEmpty(o.Annotations.Get("label")))
        {
          o.Name = o.Annotations.Get("label");
        }
        // A field becomes read-only when it is neither creatable nor updatable, or when its field
        // control is readonly in any letter case. So creatable false, updatable true and field
        // control ReadOnly still gives read-only.
        if (!((createable || updateable) && !TextUtil.EqualsIgnoreCase(controlType, "readonly")))
        {
          o.IsReadOnly = true;
          createable = false;
          updateable = false;
        }

        // quickinfo is preferred over label as the description.
        if (!TextUtil.IsEmpty(o.Annotations.Get("quickinfo")))
        { 
          o.Description = o.Annotations.Get("quickinfo");
        }
        else if (!TextUtil.IsEmpty(o.Annotations.Get("label")))
        {
          o.Description = o.Annotations.Get("label");
        }
        if (TextUtil.EqualsIgnoreCase(o.Annotations.Get("parameter"), "mandatory"))
        {
          o.IsRequired = true;
        }
        if (o.Annotations.ContainsKey("text"))
        {
          context.SetValue("other:odataSAPtext", o.Annotations.Get("text"));
        }
        if (o.Annotations.ContainsKey("complexTypeName"))
        {
          context.SetValue("complexTypeName", o.Annotations.Get("complexTypeName"));
        }
        // These values are placed on the context before the base call; a field without annotations
        // still gets isSAPMessage set to false.
        context.SetValue("other:fieldControl", o.Annotations.Get("other:fieldControl"));
        context.SetValue("other:isSAPMessage", TextUtil.Coalesce(o.Annotations.Get("other:isSAPMessage"), "false"));
      }
      else
      {
        context.SetValue("other:isSAPMessage", "false");
      }
      context.SetValue("other:isCreatable", TextUtil.BoolToString(createable));
      context.SetValue("other:isUpdatable", TextUtil.BoolToString(updateable));
      base.ApplyFieldMetadata(o);
    }

    protected internal override void ProcessResultSet(EntityResult result, IRequestContext sender)
    {
      DecorateSAPMessages(result.Entities);
      base.ProcessResultSet(result, sender);
    }

    private void DecorateSAPMessages(EntityCollection<EntityItem> entities)
    {
      foreach (EntityItem entity in entities) {
        if (entity.NavigationLinks == null) continue;
        LookupTable<string, string> columnMap = ODataHelpers.BuildColumnMap(entity);
        foreach (NavigationLink link in entity.NavigationLinks) {
          // Splits the target at its last slash into table path and column, so Orders/Status gives
          // Orders and Status; a null result means the target names the table itself.
          String tablePath = ODataHelpers.SafeSubstring(link.Target, 0, link.Target.LastIndexOf("/"));
          if (tablePath == null)
          {
            EntityDescriptor table = ODataHelpers.FindColumn(entity, link.Target, columnMap);
            if (table == null) continue;
            foreach (EntityProperty annotation in link.Annotations)
            {
              // Only SAP__common.Messages annotations count; their Path names the message column,
              // which is made non-creatable, non-updatable and flagged as a message.
              if (!annotation.Term.Equals("SAP__common.Messages")) continue;
              String sapMessageColumn = annotation.Properties.Get("Path");
              if (TextUtil.IsEmpty(sapMessageColumn) || !table.Definition.Columns.ContainsKey(sapMessageColumn)) continue;
              table.Definition.Columns.Get(sapMessageColumn).Annotations.Set("creatable", "false");
              table.Definition.Columns.Get(sapMessageColumn).Annotations.Set("updatable", "false");
              table.Definition.Columns.Get(sapMessageColumn).Annotations.Set("other:isSAPMessage", "true");
            }
          }
          else
          {
            EntityDescriptor table = ODataHelpers.FindColumn(entity, tablePath, columnMap);
            if (table == null) continue;
            String columnName = ODataHelpers.SafeSubstring(link.Target, link.Target.LastIndexOf("/") + 1, link.Target.Length);
            if (!TextUtil.IsEmpty(columnName) && table.Definition.Columns.ContainsKey(columnName))
            {
              ApplyFieldControl(table.Definition.Columns.Get(columnName), link);
            }
          }
        }
      }
    }

    private void ApplyFieldControl(ColumnInfo3 column, NavigationLink link)
    {
      foreach (EntityProperty annotation in link.Annotations)
      {
        // The first enum member containing .FieldControlType/ sets the value to its last segment,
        // so X.FieldControlType/Mandatory gives Mandatory; without one the value stays Optional.
        // Core.Computed sets ReadOnly, and later annotations overwrite earlier ones.
        if (TextUtil.EndsWith(annotation.Term, "FieldControl", false))
        {
          String fieldControl = "Optional";
          if (annotation.EnumMembers != null)
          {
            foreach (String member in annotation.EnumMembers)
            {
              if (TextUtil.Contains(member, ".FieldControlType/", true))
              {
                fieldControl = ODataHelpers.SafeSubstring(member, member.LastIndexOf('/') + 1, member.Length);
                break;
              }
            }
          }
          column.Annotations.Set("other:fieldControl", fieldControl);
        }
        else if (TextUtil.EqualsIgnoreCase(annotation.Term, "Core.Computed"))
        {
          column.Annotations.Set("other:fieldControl", "ReadOnly");
        }
      }
    }

    protected internal override FieldDefinition CreateField(EntityResult result, string name, AssociationInfo association, ColumnInfo3 column, string entitySetName, string propertyName, string parentPath, string elementPath)
    {
      FieldDefinition field = base.CreateField(result, name, association, column, entitySetName, propertyName, parentPath, elementPath);
      // Structured element types that are not complex types record their full type name.
      if (column.ElementType != null && column.IsStructured && !(column.ElementType is ComplexTypeInfo))
      {
        if (field.Annotations == null)
        {
          field.Annotations = new LookupTable<string, string>();
        }
        field.Annotations.Set("complexTypeName", column.ElementType.FullName);
      }
      // Field control set on the column by ApplyFieldControl is copied to the field, where
      // ApplyFieldMetadata reads it.
      if (column.Annotations != null && column.Annotations.ContainsKey("other:fieldControl"))
      {
        if (field.Annotations == null)
        {
          field.Annotations = new LookupTable<string, string>();
        }
        field.Annotations.Set("other:fieldControl", column.Annotations.Get("other:fieldControl"));
      }
      return field;
    }

    public string GetDefaultSuffix()
    {
      return "";
    }
  }
}
