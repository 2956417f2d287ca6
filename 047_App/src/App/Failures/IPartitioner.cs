/*
 * Returns an array of DbCommandRequest from one request and a gmt stamp.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPartitioner {
    DbCommandRequest[] Partition(gmt stamp,DbCommandRequest request);
  }
}
