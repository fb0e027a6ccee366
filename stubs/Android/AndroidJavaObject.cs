// Stands in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaRunnable, AndroidJavaException):
// calls go by Java class and method name to the small C# stand-ins of the Java classes in AndroidBridge.
using System;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public partial class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    public partial class AndroidJavaObject : IDisposable
    {
        // The Java object's stand-in (or an AndroidJavaProxy), and the class static calls go to.
        internal object m_Target;
        internal Type m_Class;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Class = AndroidBridge.FindClass(className);
            try
            {
                m_Target = Activator.CreateInstance(m_Class, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null, Unwrap(args), null);
            }
            catch (MissingMethodException)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + ".<init>");
            }
        }

        internal AndroidJavaObject(object target)
        {
            m_Target = target;
            m_Class = target.GetType();
        }

        internal AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            CallMember(m_Target, methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return ToReturn<ReturnType>(CallMember(m_Target, methodName, args));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return ToReturn<ReturnType>(CallMember(null, methodName, args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            try
            {
                return ToReturn<FieldType>(m_Class.InvokeMember(fieldName, BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField | BindingFlags.GetProperty | BindingFlags.DoNotWrapExceptions, null, null, null));
            }
            catch (MissingMemberException)
            {
                throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
            }
        }

        /// <summary>
        /// Releases nothing in this stub, unlike Unity, where Dispose frees the Java reference the
        /// object holds; the targets here are plain C# objects.
        /// </summary>
        public void Dispose()
        {
        }

        object CallMember(object target, string methodName, object[] args)
        {
            AndroidJavaProxy proxy = target as AndroidJavaProxy;
            if (proxy != null)
            {
                return proxy.Invoke(methodName, args);
            }
            BindingFlags flags = BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.DoNotWrapExceptions
                | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            try
            {
                return m_Class.InvokeMember(methodName, flags, null, target, Unwrap(args));
            }
            catch (MissingMethodException)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
            }
        }

        // Java objects reach the stand-ins as the stand-ins themselves.
        static object[] Unwrap(object[] args)
        {
            object[] plain = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject jo = args[i] as AndroidJavaObject;
                plain[i] = jo != null ? jo.m_Target : args[i];
            }
            return plain;
        }

        // Values the C# side sees as Java objects come back wrapped.
        internal static object Wrap(object value)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value is AndroidJavaObject)
            {
                return value;
            }
            return new AndroidJavaObject(value);
        }

        static T ToReturn<T>(object result)
        {
            if (result == null)
            {
                return default(T);
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)Wrap(result);
            }
            return (T)Convert.ChangeType(result, typeof(T));
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            m_Class = AndroidBridge.FindClass(className);
        }
    }

    public partial class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        // Java calls a method of the interface: it goes to the C# method of that name (private ones too).
        public virtual object Invoke(string methodName, object[] args)
        {
            object[] wrapped = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                wrapped[i] = AndroidJavaObject.Wrap(args[i]);
            }
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && method.GetParameters().Length == args.Length)
                    {
                        return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, wrapped, null);
                    }
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + javaInterface + "." + methodName);
        }
    }
}
