using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class DynamicMemberExtensions
{
	public static IEnumerable<string> GetDynamicMemberNames(this IDynamicMetaObjectProvider provider)
	{
		// The meta object is built around a constant expression of the provider itself, so member
		// names come from its own dynamic binding.
		return provider.GetMetaObject(System.Linq.Expressions.Expression.Constant(provider)).GetDynamicMemberNames();
	}

	/// <summary>
	/// Builds the member get/set binders through reflection, with types looked up by name at run
	/// time, so this code holds no compile-time reference to the binder assembly.
	/// </summary>
	internal static class BinderFactory
	{
		private static object _getArgumentInfo;
		private static object _setArgumentInfo;
		private static FastInvoker<object, object> _getMemberFactory;
		private static FastInvoker<object, object> _setMemberFactory;
		private static bool _initialized;

		private static void Initialize() 
		{
			if ((!_initialized)) {
				// Fails with a clear message when the binder type cannot be loaded, instead of a
				// null reference later.
				if ((Type.GetType(ResourceStringLoader.ResolveString(2017577447), false) == null)) {
					throw new InvalidOperationException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017577064), CultureInfo.InvariantCulture, ResourceStringLoader.ResolveString(2017577447)));
				}
				_getArgumentInfo = CreateArgumentInfoArray(new[] {
					0
				});
				_setArgumentInfo = CreateArgumentInfoArray(new[] {
					0, 
					3
				});
				InitializeFactories();
				// Set only after every step succeeds, so a failed setup is tried again on the next
				// call.
				_initialized = true;
			}
		}

		private static object CreateArgumentInfoArray(int[] flags) 
		{
			Type argumentInfoType = Type.GetType(ResourceStringLoader.ResolveString(2017577184));
			Type argumentInfoFlagsType = Type.GetType(ResourceStringLoader.ResolveString(2017578861));
			// One argument info per entry. Getters pass a single entry, and setters pass two: the
			// target and the assigned value.
			Array arr = Array.CreateInstance(argumentInfoType, flags.Length);
			for (int i = 0; (i < flags.Length); i++) {
				object argumentInfo = argumentInfoType.GetMethod(ResourceStringLoader.ResolveString(2017577296), new[] {
					argumentInfoFlagsType,
					typeof(string)
				}).Invoke(null, new object[] {
					0,
					null
				});
				arr.SetValue(argumentInfo, i);
			}
			return arr;
		}

		private static void InitializeFactories() 
		{
			Type argumentInfoType = Type.GetType(ResourceStringLoader.ResolveString(2017577184), true);
			Type binderFlagsType = Type.GetType(ResourceStringLoader.ResolveString(2017578975), true);
			Type binderType = Type.GetType(ResourceStringLoader.ResolveString(2017577447), true);
			Type argumentInfoEnumerableType = typeof(IEnumerable<>).MakeGenericType(argumentInfoType);
			MethodInfo getMemberMethod = binderType.GetMethod(ResourceStringLoader.ResolveString(2017578571), new[] {
				binderFlagsType,
				typeof(string),
				typeof(Type),
				argumentInfoEnumerableType
			});

			_getMemberFactory = DelegateFactoryProvider.GetFactory().CreateMethodCaller<object>(getMemberMethod);
			MethodInfo setMemberMethod = binderType.GetMethod(ResourceStringLoader.ResolveString(2017578683), new[] {
				binderFlagsType,
				typeof(string),
				typeof(Type),
				argumentInfoEnumerableType
			});

			_setMemberFactory = DelegateFactoryProvider.GetFactory().CreateMethodCaller<object>(setMemberMethod);
		}

		public static CallSiteBinder CreateGetBinder(string name, Type context) 
		{
			Initialize();
			return (CallSiteBinder)_getMemberFactory.Invoke(null, new object[] {
				0,
				name,
				context,
				_getArgumentInfo
			});
		}

		public static CallSiteBinder CreateSetBinder(string name, Type context) 
		{
			Initialize();
			return (CallSiteBinder)_setMemberFactory.Invoke(null, new object[] {
				0,
				name,
				context,
				_setArgumentInfo
			});
		}
	}
}
