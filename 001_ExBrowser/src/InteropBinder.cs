/*
 * Looks up types, methods and properties in a host assembly by names that ResourceStringLoader
 * supplies, and caches delegates to them in static fields so later callers skip reflection.
 * Initialize fills every cache under a lock with a double-checked flag, and each getter returns
 * null until it has run. CreateWrappedInvoker pairs each of three static calls with an instance
 * method on that call's return type through BoundMethodInvoker. CreateGenericFactory,
 * CreateDictionaryFactory and CreateMap build invokers on demand from the generic method and
 * generic type stored during Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

internal static class InteropBinder
{
	/// <summary>
	/// Like every getter below, this returns null until Initialize has completed.
	/// </summary>
	public static Assembly GetHostAssembly()
	{
		return InteropBinder.hostAssembly;
	}

	private static void SetHostAssembly(Assembly value)
	{
		InteropBinder.hostAssembly = value;
	}

	public static FastInvoker<object, object> GetCreateInvoker()
	{
		return InteropBinder.createInvoker;
	}

	private static void SetCreateInvoker(FastInvoker<object, object> value)
	{
		InteropBinder.createInvoker = value;
	}

	public static FastInvoker<object, object> GetReadInvoker()
	{
		return InteropBinder.readInvoker;
	}

	private static void SetReadInvoker(FastInvoker<object, object> value)
	{
		InteropBinder.readInvoker = value;
	}

	public static FastInvoker<object, object> GetFirstStaticInvoker()
	{
		return InteropBinder.firstStaticInvoker;
	}

	private static void SetFirstStaticInvoker(FastInvoker<object, object> value)
	{
		InteropBinder.firstStaticInvoker = value;
	}

	public static FastInvoker<object, object> GetSecondStaticInvoker()
	{
		return InteropBinder.secondStaticInvoker;
	}

	private static void SetSecondStaticInvoker(FastInvoker<object, object> value)
	{
		InteropBinder.secondStaticInvoker = value;
	}

	public static FastInvoker<object, object> GetThirdStaticInvoker()
	{
		return InteropBinder.thirdStaticInvoker;
	}

	private static void SetThirdStaticInvoker(FastInvoker<object, object> value)
	{
		InteropBinder.thirdStaticInvoker = value;
	}

	public static Func<object, object> GetPropertySetter()
	{
		return InteropBinder.propertySetter;
	}

	private static void SetPropertySetter(Func<object, object> value)
	{
		InteropBinder.propertySetter = value;
	}

	public static Func<object, object> GetFirstPropertyGetter()
	{
		return InteropBinder.firstPropertyGetter;
	}

	private static void SetFirstPropertyGetter(Func<object, object> value)
	{
		InteropBinder.firstPropertyGetter = value;
	}

	public static Func<object, object> GetSecondPropertyGetter()
	{
		return InteropBinder.secondPropertyGetter;
	}

	private static void SetSecondPropertyGetter(Func<object, object> value)
	{
		InteropBinder.secondPropertyGetter = value;
	}

	public static FastInvoker<object, object> GetMethodInvoker()
	{
		return InteropBinder.methodInvoker;
	}

	private static void SetMethodInvoker(FastInvoker<object, object> value)
	{
		InteropBinder.methodInvoker = value;
	}

	/// <summary>
	/// The unlocked test of initialized skips the lock once setup is done, and the second test
	/// inside the lock stops a thread that waited from binding again. Later calls with a different
	/// assembly are ignored, so the first assembly that initializes successfully wins.
	/// </summary>
	public static void Initialize(Assembly a)
	{
		if (!InteropBinder.initialized)
		{
			object obj = InteropBinder.syncRoot;
			lock (obj)
			{
				if (!InteropBinder.initialized)
				{
					InteropBinder.SetHostAssembly(a);
					// a.GetType returns null for an unknown name, so a missing type fails at the
					// next member lookup. initialized then stays false and a later call retries,
					// while caches assigned before the throw keep their values.
					Type type = a.GetType(ResourceStringLoader.ResolveString(2017578026));
					// FindMethod falls back to non-public members, so this also finds a non-public
					// static method.
					MethodInfo methodInfo = InteropBinder.FindMethod(type, ResourceStringLoader.ResolveString(2017578103), BindingFlags.Static | BindingFlags.Public);
					InteropBinder.SetCreateInvoker(DelegateFactoryProvider.GetFactory().CreateMethodCaller<object>(methodInfo));
					MethodInfo methodInfo2 = InteropBinder.FindMethod(type, ResourceStringLoader.ResolveString(2017578085), BindingFlags.Static | BindingFlags.Public);
					InteropBinder.SetReadInvoker(DelegateFactoryProvider.GetFactory().CreateMethodCaller<object>(methodInfo2));
					// Three static methods of this second type are each wrapped so that their
					// results come back bound to a callable instance method.
					Type type2 = a.GetType(ResourceStringLoader.ResolveString(2017578073));
					InteropBinder.SetFirstStaticInvoker(InteropBinder.CreateWrappedInvoker(type2, ResourceStringLoader.ResolveString(2017578151)));
					InteropBinder.SetSecondStaticInvoker(InteropBinder.CreateWrappedInvoker(type2, ResourceStringLoader.ResolveString(2017578118)));
					InteropBinder.SetThirdStaticInvoker(InteropBinder.CreateWrappedInvoker(type2, ResourceStringLoader.ResolveString(2017578210)));
					Type type3 = a.GetType(ResourceStringLoader.ResolveString(2017578179));
					InteropBinder.SetFirstPropertyGetter(DelegateFactoryProvider.GetFactory().CreateGetter<object>(type3.GetProperty(ResourceStringLoader.ResolveString(2017489389))));
					InteropBinder.SetSecondPropertyGetter(DelegateFactoryProvider.GetFactory().CreateGetter<object>(type3.GetProperty(ResourceStringLoader.ResolveString(2017579795))));
					InteropBinder.SetPropertySetter(DelegateFactoryProvider.GetFactory().CreateGetter<object>(type3.GetProperty(ResourceStringLoader.ResolveString(2017579805))));
					InteropBinder.SetMethodInvoker(DelegateFactoryProvider.GetFactory().CreateMethodCaller<object>(type3.GetMethod(ResourceStringLoader.ResolveString(2017579889))));
					Type type4 = a.GetType(ResourceStringLoader.ResolveString(2017579873));
					// The method is kept open generic and closed per element type in
					// CreateGenericFactory.
					InteropBinder.genericFactoryMethod = type4.GetMethod(ResourceStringLoader.ResolveString(2017579855));
					InteropBinder.dictionaryType = a.GetType(ResourceStringLoader.ResolveString(2017579963));
					// The full fence keeps the cache writes above from moving after the flag
					// write, so a thread that sees initialized true in the unlocked check also
					// sees filled fields.
					Thread.MemoryBarrier();
					InteropBinder.initialized = true;
				}
			}
		}
	}

	/// <summary>
	/// Searches with the given flags first and retries with NonPublic added only if nothing matched
	/// and NonPublic was not already requested. For example, Static|Public misses a private static
	/// method on the first pass and finds it on the second. It returns null when both passes fail.
	/// </summary>
	private static MethodInfo FindMethod(Type a, string name, BindingFlags flags)
	{
		MethodInfo methodInfo = a.GetMethod(name, flags);
		bool flag = methodInfo == null && (flags & BindingFlags.NonPublic) != BindingFlags.NonPublic;
		if (flag)
		{
			methodInfo = a.GetMethod(name, flags | BindingFlags.NonPublic);
		}
		return methodInfo;
	}

	/// <summary>
	/// The returned delegate calls the static method and wraps its result in a BoundMethodInvoker,
	/// together with a caller for an instance method on the method's declared return type. Both
	/// callers are built once here rather than on every call.
	/// </summary>
	private static FastInvoker<object, object> CreateWrappedInvoker(Type a, string name)
	{
		MethodInfo methodInfo = InteropBinder.FindMethod(a, name, BindingFlags.Static | BindingFlags.Public);
		MethodInfo method = methodInfo.ReturnType.GetMethod(ResourceStringLoader.ResolveString(2017476897), BindingFlags.Instance | BindingFlags.Public);
		FastInvoker<object, object> caller = DelegateFactoryProvider.GetFactory().CreateMethodCaller<object>(methodInfo);
		FastInvoker<object, object> wrapper = DelegateFactoryProvider.GetFactory().CreateMethodCaller<object>(method);
		return delegate(object target, object[] args)
		{
			return new BoundMethodInvoker(caller.Invoke(target, args), wrapper);
		};
	}

	/// <summary>
	/// Closes the generic method stored by Initialize over the given type and compiles it. Before
	/// Initialize, genericFactoryMethod is null and this throws.
	/// </summary>
	public static CompiledInvoker<object> CreateGenericFactory(Type a)
	{
		MethodInfo method = InteropBinder.genericFactoryMethod.MakeGenericMethod(new Type[] { a });
		return DelegateFactoryProvider.GetFactory().CreateInvoker(method);
	}

	/// <summary>
	/// Closes the host dictionary type over TKey and TValue and selects its constructor that takes
	/// IEnumerable&lt;Tuple&lt;TKey,TValue&gt;&gt;. The returned invoker expects a KeyValuePair
	/// sequence in its first argument and converts the pairs to tuples.
	/// </summary>
	public static CompiledInvoker<object> CreateDictionaryFactory<TKey, TValue>()
	{
		ConstructorInfo constructor = InteropBinder.dictionaryType.MakeGenericType(new Type[]
		{
			typeof(TKey),
			typeof(TValue)
		})
		.GetConstructor(new Type[] { typeof(IEnumerable<Tuple<TKey, TValue>>) });
		CompiledInvoker<object> factory = DelegateFactoryProvider.GetFactory().CreateInvoker(constructor);
		return (object[] a) =>
		{
			// The cast throws if a[0] is not a KeyValuePair sequence of exactly these types. The
			// query is deferred, so a pair such as "a"=>1 becomes Tuple("a",1) only when the
			// constructor enumerates it.
			IEnumerable<Tuple<TKey, TValue>> arg = from pair in (IEnumerable<KeyValuePair<TKey, TValue>>)a[0]
			select new Tuple<TKey, TValue>(pair.Key, pair.Value);
			return factory.Invoke(new object[] { arg });
		};
	}

	/// <summary>
	/// The invoker that creates the host's map type from a KeyValuePair sequence of these key and
	/// value types (CreateDictionaryFactory for them).
	/// </summary>
	public static CompiledInvoker<object> CreateMap(Type keyType, Type valueType)
	{
		// Reflection is needed because the key and value types are known only at run time. The
		// generic method is static, so it is invoked with a null target and no arguments.
		MethodInfo factory = typeof(InteropBinder).GetMethod(nameof(CreateDictionaryFactory)).MakeGenericMethod(keyType, valueType);
		return (CompiledInvoker<object>)factory.Invoke(null, null);
	}

	/// <summary>
	/// Written only inside the lock, after every cache has been assigned.
	/// </summary>
	private static bool initialized;

	private static MethodInfo genericFactoryMethod;

	private static Type dictionaryType;

	private static Assembly hostAssembly;

	private static FastInvoker<object, object> createInvoker;

	private static FastInvoker<object, object> readInvoker;

	private static FastInvoker<object, object> firstStaticInvoker;

	private static FastInvoker<object, object> secondStaticInvoker;

	private static FastInvoker<object, object> thirdStaticInvoker;

	private static Func<object, object> propertySetter;

	private static Func<object, object> firstPropertyGetter;

	private static Func<object, object> secondPropertyGetter;

	private static FastInvoker<object, object> methodInvoker;

	/// <summary>
	/// Serializes Initialize so the caches are filled by one thread at a time.
	/// </summary>
	private static readonly object syncRoot = new object();
}
