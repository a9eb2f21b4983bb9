namespace Xmpp {
  /// <summary>
  /// Adds the blocking wait of the socket engines: Z() starts a timed operation and WaitFor waits
  /// under the sync root until it is done, failing with error 201 once the timeout (q()) passes.
  /// </summary>
  internal class ITimeoutProvider : ClientState {
    public ITimeoutProvider(object syncRoot) : base(syncRoot) {}

    public void Z() { U(); }

    internal void WaitFor(System.Func<bool> done) {
      lock (fc) {
        while (!done()) eG();
      }
    }
  }
}
