/*
 * Stores a start/end range with its group as a node in a buffer, and flushes the buffer once its
 * count reaches 100.
 */
using System;
using System.Windows.Forms;

namespace App.Models {
    internal partial class NodeAppender {
        private static void AppendNode(NodeBuffer buffer, int start, int end, NodeGroup group) {
            BufferNode node = new BufferNode();
            // Count is raised before indexing, so the first node stored goes into slot 1.
            buffer.Count++;
            bool hasRoom = buffer.Count < 100;
            if (!hasRoom) {
                FlushBuffer(buffer, group);
            } else {
                buffer.Nodes[buffer.Count] = node;
                node.Start = start;
                node.End = end;
                node.Group = group;
            }
        }
    }
}
