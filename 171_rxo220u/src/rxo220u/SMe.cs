/*
 * One upload part run by the job queue. aa builds its own SMt from the shared settings, so
 * concurrent jobs never share a client instance. It then sends this chunk as block blockId of
 * blob. NQ names the job after its part number, e.g. "AzureBlobUploadPartJob-3".
 */
using System;
namespace rxo220u {
internal sealed class SMe:JJc {
private readonly int partNumber;
private readonly String container;
private readonly byte[] data;
private readonly String blob;
private readonly String blockId;
private readonly Seh connection;
public SMe(int number,String containerName,String blobName,String block,byte[] content,Seh settings) {
      partNumber = number;
      this.container = containerName;
      data = content;
      blob = blobName;
      blockId = block;
      this.connection = settings;
     }
public void aa(JcY queue) {
      SMt client = new SMt(this.connection);
      client.cv(this.container);
      client.ca(data);
      client.i(blob,blockId);
     }
public String NQ() {
      String name = ((string)"AzureBlobUploadPartJob-") + partNumber;
      return name;
     }
}
}
