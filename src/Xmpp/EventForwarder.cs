/*
 * Relays connection, output and error notifications from the ProcessBase machinery to the owner
 * object, but only when that owner implements IProcessStreamEvents. The owner is checked once in
 * the constructor and kept in a field, and every override tests that field before forwarding, so a
 * plain owner gets nothing. Stderr output is also handed on to the base class after forwarding,
 * while the other overrides do not call base.
 */
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;
using nsoftware.IPWorks;


namespace Xmpp{
internal sealed class EventForwarder : ProcessBase {
  /// <summary>
  /// Stays null when the owner does not implement IProcessStreamEvents, which turns every
  /// forwarding override into a no-op.
  /// </summary>
  private IProcessStreamEvents events = null;

  public EventForwarder(object owner,object context) : base(context) {
    if(owner is IProcessStreamEvents) {
      this.events = (IProcessStreamEvents)owner;
    }

    try {
      // Any EngineException from setting the flags is swallowed, so construction always succeeds.
      SetFlags(514);
    }
    catch(EngineException) {
    }
  }
  public string GetText() {
    return ReadText();
  }
  public void SetText(string value) {
    // The first text written also becomes the title while no title exists yet, so later calls
    // change only the text.
    if(GetTitle().Length == 0) SetTitle(value);
    this.WriteText(value);
  }
  public string GetTitle() {
    return this.ReadTitle();
  }
  public void SetTitle(string value) {
    WriteTitle(value);
  }
  public override void RaiseConnected(int code,string description) {
    if(this.events != null) {
      this.events.FireConnected(code,description);
    }
  }
  public override void RaiseConnectionStatus(string connectionEvent,int code,string description,string extra) {
    if(this.events != null) {
      // The extra argument is not passed on to the owner.
      this.events.FireConnectionStatus(connectionEvent,code,description);
    }
  }
  public override void RaiseDisconnected(int code,string description) {
    if(this.events != null) {
      this.events.FireDisconnected(code,description);
    }
  }
  public override void RaiseStdout(byte[] text,bool eol) {
    if(this.events != null) {
      this.events.FireStdout(text,eol);
    }
  }
  public override void RaiseStderr(byte[] text,bool eol) {
    if(this.events != null) {
      this.events.FireStderr(text,eol);
    }
    // Runs even without an owner, so stderr always reaches the base class.
    base.RaiseStderr(text,eol);
  }
  public override void FireError(int code,string description) {

    if(this.events != null) {
      this.events.FireError(code,description);
    }
  }
}
}
