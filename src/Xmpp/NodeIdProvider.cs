using System;

namespace Xmpp {
  /// <summary>Answers Config("NodeID"): the name of this machine.</summary>
  internal static class NodeIdProvider {
    public static string GetNodeId() { return Environment.MachineName; }
  }
}
