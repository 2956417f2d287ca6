/*
 * Lists available entities: Execute calls Init and then ProcessEntities on the request state.
 * GetMetaInfo returns fixed XML declaring wildcard inputs and name, href and kind outputs for each
 * item.
 */
namespace cos160A {
  class ListEntitiesCommand : EntitiesProcessor, ICommand {

    public void Execute(RequestState state) {
      Init(state);
      ProcessEntities(state);
    }
    #region IMetaInfo Members
    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Lists the entities in OData.'>");
      writer.WriteLine("<input name='*'               desc='There may be several inputs.' />");
      writer.WriteLine("<output name='name'     desc='The name of the item.' />");
      writer.WriteLine("<output name='href'     desc='The URL to the item.' />");
      writer.WriteLine("<output name='kind'     desc='The kind of item.' />");

      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
    #endregion
  }
}
