/*
 * Declares WrapperHandler, a TemplateHandler subclass with no members of its own.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class WrapperHandler : TemplateHandler {
  }
}
