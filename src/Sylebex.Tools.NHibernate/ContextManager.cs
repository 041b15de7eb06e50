using System;
using System.Collections;
using System.Reflection;

namespace Sylebex.Tools.NHibernate
{
    /// <summary>
    /// A simplistic attempt at adapting the current environment CallContext to a WebContext<br/>
    /// In the case of the CallContext, it cannot work with value types without inserting a box reference.
    /// </summary>
    internal class ContextManager
    {
        /// <summary>
        /// Picks the store for Get and Set: a web request's Items when a current request exists,
        /// otherwise CallContext. Any reflection failure counts as "not web".
        /// </summary>
        public static bool IsInWebContext()
        {
            try
            {
                return httpContext != null && currentHttpContext != null;
            }
            catch
            {
                return false;
            }
        }

        static Type httpContext
        {
            // The assembly-qualified name loads System.Web where it is installed, so no web assembly
            // reference is needed; null means no web support.
            get { return Type.GetType("System.Web.HttpContext, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"); }
        }

        static Type callContext
        {
            get { return Type.GetType("System.Runtime.Remoting.Messaging.CallContext"); }
        }

        static object currentHttpContext
        {
            get
            {
                // Precondition: httpContext is non-null. Callers reach this only after
                // IsInWebContext, which catches the null case.
                PropertyInfo prop = httpContext.GetProperty("Current", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                return prop.GetValue(null);
            }
        }

        public static T Get<T>(string key)
        {
            if (IsInWebContext())
            {
                object context = currentHttpContext;
                IDictionary items = context.GetType().GetProperty("Items", BindingFlags.Public | BindingFlags.Instance).GetValue(context) as IDictionary;
                // A missing key yields null, so asking for a value type T throws on unboxing
                // rather than returning default.
                return (T)items[key];
            }
            else
            {
                MethodInfo getDataMethod = callContext.GetMethod("GetData");
                // CallContext data flows with the logical call rather than the thread.
                return (T)getDataMethod.Invoke(null, new object[] { key });
            }
        }

        public static void Set<T>(string key, T value)
        {
            if (IsInWebContext())
            {
                object context = currentHttpContext;
                IDictionary items = context.GetType().GetProperty("Items", BindingFlags.Public | BindingFlags.Instance).GetValue(context) as IDictionary;
                items[key] = value;
            }
            else
            {
                MethodInfo setDataMethod = callContext.GetMethod("SetData");
                setDataMethod.Invoke(null, new object[] { key, value });
            }
        }
    }
}
