/*
 * Turns an untyped enumerator over engine objects into a typed CalTimezone enumerator. MoveNext
 * and Reset go straight to the inner enumerator. Each read of Current runs the stored Wrap
 * delegate, and a null element comes back as null without calling it.
 */
namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary><para>Enumerates a collection of CalTimezone.</para></summary>
  #region CalTimezoneEnumerator

  public class CalTimezoneEnumerator: IEnumerator<CalTimezone> {
   ValueTransform Wrap;
   protected object WrapHelper(object o) {
     return o == null ? null : Wrap(o);
   }

   public CalTimezone Current {
     get {
       return (CalTimezone)WrapHelper(m_Enumerator.Current);
     }
   }

   object IEnumerator.Current {
     get {
       return WrapHelper(m_Enumerator.Current);
     }
   }

   public bool MoveNext() {
     return m_Enumerator.MoveNext();
   }

   public void Reset() {
     m_Enumerator.Reset();
   }

   public void Dispose() {
     // Only drops the reference, so the inner enumerator is never disposed here.
     m_Enumerator = null;
   }

   private IEnumerator m_Enumerator = null;
   internal CalTimezoneEnumerator(IEnumerator enumerator, ValueTransform wrap) {
     m_Enumerator = enumerator; Wrap = wrap;
   }
  }

  #endregion
}
