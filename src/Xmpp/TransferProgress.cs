namespace Xmpp {
  /// <summary>Progress of a transfer in one direction: u is the expected total size (0 unknown).</summary>
  internal class TransferProgress {
    public long u;

    /// <summary>Percent done after n bytes; 0 while the total is unknown.</summary>
    public int M(long n) {
      if (u <= 0) return 0;
      return n >= u ? 100 : (int) (n * 100 / u);
    }
  }
}
