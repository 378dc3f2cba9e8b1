/*
 * Extension methods over reflection types. Most of them return one property of a Type, MemberInfo
 * or Delegate unchanged. Two helpers search a type's ancestry, one by name and one by interface
 * identity.
 */
using System;
using System.Reflection;

internal static class ReflectionExtensions
{
		public static MethodInfo GetTargetMethod(this Delegate del)
		{
			return del.Method;
		}

		public static MemberTypes GetMemberKind(this MemberInfo member)
		{
			return member.MemberType;
		}

		public static bool IsOpenGeneric(this Type type)
		{
			return type.ContainsGenericParameters;
		}

		public static bool IsInterfaceType(this Type type)
		{
			return type.IsInterface;
		}

		public static bool IsGenericConstruct(this Type type)
		{
			return type.IsGenericType;
		}

		public static bool IsOpenGenericDefinition(this Type type)
		{
			return type.IsGenericTypeDefinition;
		}

		public static Type GetBaseType(this Type type)
		{
			return type.BaseType;
		}

		public static Assembly GetAssemblyOf(this Type type)
		{
			return type.Assembly;
		}

		public static bool IsEnumType(this Type type)
		{
			return type.IsEnum;
		}

		public static bool IsClassType(this Type type)
		{
			return type.IsClass;
		}

		public static bool IsSealedType(this Type type)
		{
			return type.IsSealed;
		}

		public static bool IsAbstractType(this Type type)
		{
			return type.IsAbstract;
		}

		public static bool IsPubliclyVisible(this Type type)
		{
			return type.IsVisible;
		}

		public static bool IsStructType(this Type type)
		{
			return type.IsValueType;
		}

		public static bool IsPrimitiveType(this Type type)
		{
			return type.IsPrimitive;
		}

		/// <summary>
		/// Base classes are matched by FullName, but interfaces only by their short Name, and an
		/// interface match sets match to the starting type rather than to the interface. For
		/// example, typeof(MemoryStream) with "IDisposable" and checkInterfaces true returns true
		/// with match MemoryStream, while "System.IDisposable" returns false.
		/// </summary>
		public static bool HasBaseTypeNamed(this Type type, string typeName, bool checkInterfaces, out Type match)
		{
			for (Type current = type; current != null; current = current.BaseType)
			{
				if (string.Equals(current.FullName, typeName, StringComparison.Ordinal))
				{
					match = current;
					return true;
				}
			}
			if (checkInterfaces)
			{
				Type[] interfaces = type.GetInterfaces();
				for (int i = 0; i < interfaces.Length; i++)
				{
					if (string.Equals(interfaces[i].Name, typeName, StringComparison.Ordinal))
					{
						match = type;
						return true;
					}
				}
			}
			match = null;
			return false;
		}

		/// <summary>
		/// An overload that drops the matched type.
		/// </summary>
		public static bool HasBaseTypeNamed(this Type type, string typeName, bool checkInterfaces)
		{
			Type match;
			return HasBaseTypeNamed(type, typeName, checkInterfaces, out match);
		}

		/// <summary>
		/// Walks the class chain and, for each class, the interfaces that the class and those
		/// interfaces inherit, comparing by identity. A type never counts as implementing itself,
		/// so passing the same interface as both arguments gives false.
		/// </summary>
		public static bool ImplementsInterface(this Type type, Type interfaceType)
		{
			for (Type current = type; current != null; current = current.BaseType)
			{
				foreach (Type implemented in current.GetInterfaces())
				{
					if (implemented == interfaceType || (implemented != null && ImplementsInterface(implemented, interfaceType)))
					{
						return true;
					}
				}
			}
			return false;
		}
}
