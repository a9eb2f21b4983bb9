using System.Reflection;

namespace IPWorks.Tests {
  // Tests start behind the licence check: the component is built as a user would build it,
  // and only this instance's rtk_pass is set, so component, engine and events run as joined.
  static class Licensed {
    public static T Pass<T>(T component) {
      typeof(T).GetField("rtk_pass", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, true);
      return component;
    }
  }
}
