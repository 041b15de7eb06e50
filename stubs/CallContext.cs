// Stand-in for System.Runtime.Remoting.Messaging.CallContext of the .NET Framework, which .NET lacks.
// ContextManager finds it by name; the data flows with the logical call (AsyncLocal), as the original's did.
using System.Collections.Immutable;
using System.Threading;

namespace System.Runtime.Remoting.Messaging
{
    public static class CallContext
    {
        private static readonly AsyncLocal<ImmutableDictionary<string, object>> data = new AsyncLocal<ImmutableDictionary<string, object>>();

        public static object GetData(string name)
        {
            return data.Value != null && data.Value.TryGetValue(name, out var value) ? value : null;
        }

        public static void SetData(string name, object value)
        {
            data.Value = (data.Value ?? ImmutableDictionary<string, object>.Empty).SetItem(name, value);
        }
    }
}
