// Stand-in for UnityEngine.AndroidJavaClass / AndroidJavaObject (JNI): there is no Java VM, so every call is recorded
// (printed) and answers a handle for objects, the qualified name for strings, and the default for anything else.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string m_name;

        internal AndroidJavaObject(string name, bool handle) { m_name = name; }

        public AndroidJavaObject(string className, params object[] args) : this(className, true) { Record("new " + className, args); }

        protected static void Record(string what, object[] args)
        {
            StandIn.Engine.Print("android " + what + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")");
        }

        protected T Answer<T>(string member)
        {
            if (typeof(T) == typeof(string)) return (T)(object)(m_name + "." + member);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_name + "." + member, true);
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Record(m_name + "." + methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record(m_name + "." + methodName, args); return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(m_name + "." + methodName, args); return Answer<T>(methodName); }

        public override string ToString() { return m_name; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
