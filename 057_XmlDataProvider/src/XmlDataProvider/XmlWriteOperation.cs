/*
 * Writes one kind of XML node through a writer handle. The type input defaults to ELEMENT, is
 * upper-cased, and picks a node code from 1 to 7. Every name, value and namespace input is
 * collected in order and passed to XmlHandleRegistry.WriteNodes. An unknown type throws before
 * WriteNodes is called. When the handle input is empty, writer.G is called in the finally block
 * even if writing fails.
 */
namespace XmlDataProvider {
internal class XmlWriteOperation  : ICommand {
public string GetDescription(){
  return @"";
}
public void Execute(IExecutionContext context){
  XmlWriterHandle writer= XmlHandleRegistry.GetWriterHandle(context, context.Ys("handle"));
  try {
    string type= StringHelper.bt(context.Ys("type"), "ELEMENT").ToUpper();
    int nodeType= -1;
    if (type.Equals("ELEMENT")) {
      nodeType= 1;
    } else {
      if (type.Equals("ENDELEMENT")) {
        nodeType= 2;
      } else {
        if (type.Equals("ATTRIBUTE")) {
          nodeType= 3;
        } else {
          if (type.Equals("STRING")) {
            nodeType= 4;
          } else {
            if (type.Equals("CDATA")) {
              nodeType= 5;
            } else {
              if (type.Equals("COMMENT")) {
                nodeType= 6;
              } else {
                if (type.Equals("RAW")) {
                  nodeType= 7;
                } else {
                  throw new ConnectorException("Unknown input type.");
                }
              }
            }
          }
        }
      }
    }

    // Names, values and namespaces are gathered as three separate lists and passed on as they are,
    // without pairing them here.
    ObservableList<string> names= new ObservableList<string>();
    for (int i= 0;(i < context.YJ("name"));i += 1) {
      names.Add(context.Jb("name", i));
    }

    ObservableList<string> values= new ObservableList<string>();
    for (int i= 0;(i < context.YJ("value"));i += 1) {
      values.Add(context.Jb("value", i));
    }

    ObservableList<string> namespaces= new ObservableList<string>();
    for (int i= 0;(i < context.YJ("namespace"));i += 1) {
      namespaces.Add(context.Jb("namespace", i));
    }

    XmlHandleRegistry.WriteNodes(writer, nodeType, names, values, namespaces);
  } finally {
    if ((writer != null) && StringHelper.LJ(context.Ys("handle"))) {
      writer.G();
    }
  }

}

}
}
