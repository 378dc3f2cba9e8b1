/*
 * Describes a dictionary type so that values can be converted into it. The constructor checks the
 * underlying type against IDictionary<,>, then IReadOnlyDictionary<,>, then the non-generic path,
 * and records the key and value types. When the declared type is an interface, it picks a concrete
 * type to create instead, and it looks for a constructor that accepts key/value pairs. The
 * constructor invoker, wrapper creator and plain-dictionary creator are built on first use and
 * cached in fields. Immutable resolution runs last, so it overrides any created type and invoker
 * chosen earlier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

internal sealed class DictionaryConverter : JsonPropertyOptions {
    #region Fields

    private Func<string, string> keyConverter;
    private readonly Type keyType;
    private readonly Type valueType;
    private ConverterSource itemConverter;
    private readonly Type genericCollectionDefinitionType;
    private Type genericWrapperType;
    private CompiledInvoker<object> genericWrapperCreator;
    private Func<object> genericDictionaryCreator;
    private readonly bool usesCustomSetter;
    private readonly ConstructorInfo collectionConstructor;
    private CompiledInvoker<object> addMethod;
    private CompiledInvoker<object> constructorInvoker;
    private bool isFrozen;

    #endregion

    public DictionaryConverter(Type underlyingType) : base(underlyingType) {
        ContractKind = ObjectKind.Dictionary;
        Type keyType, valueType;
        // The out parameter captures the closed interface, such as IDictionary<string,int>.
        // CreateWrapper later uses it as the wrapper constructor's parameter type.
        if (TypeHelper.ImplementsGenericDefinition(underlyingType, typeof(IDictionary<,>), out genericCollectionDefinitionType)) {
            keyType = genericCollectionDefinitionType.GetGenericArguments()[0];
            valueType = genericCollectionDefinitionType.GetGenericArguments()[1];
            // An interface cannot be instantiated, so a declared IDictionary<string,int> is
            // created as Dictionary<string,int>.
            if (TypeHelper.IsGenericDefinition(GetUnderlyingType(), typeof(IDictionary<,>))) {
                SetCreatedType(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
            } else if (ReflectionExtensions.IsGenericConstruct(underlyingType)
                       && underlyingType.GetGenericTypeDefinition().FullName == ResourceStringLoader.ResolveString(2017534234)) {
                // Only a constructed generic whose definition's full name matches the resolved
                // resource string takes this flag here.
                usesCustomSetter = true;
            }
            // For this branch, the type counts as read-only only when it derives from
            // ReadOnlyDictionary<,>.
            IsReadOnlyOrFixedSize = TypeHelper.InheritsGenericDefinition(underlyingType, typeof(ReadOnlyDictionary<,>));
        } else if (TypeHelper.ImplementsGenericDefinition(underlyingType, typeof(IReadOnlyDictionary<,>), out genericCollectionDefinitionType)) {
            keyType = genericCollectionDefinitionType.GetGenericArguments()[0];
            valueType = genericCollectionDefinitionType.GetGenericArguments()[1];
            if (TypeHelper.IsGenericDefinition(GetUnderlyingType(), typeof(IReadOnlyDictionary<,>))) {
                SetCreatedType(typeof(ReadOnlyDictionary<,>).MakeGenericType(keyType, valueType));
            }
            IsReadOnlyOrFixedSize = true;
        } else {
            // The null check below and the object fallback in CreateDictionary cover a key or
            // value type that is left null here.
            TypeHelper.GetDictionaryKeyValueTypes(GetUnderlyingType(), out keyType, out valueType);
            if (GetUnderlyingType() == typeof(IDictionary)) {
                SetCreatedType(typeof(Dictionary<object, object>));
            }
        }

        if (keyType != null && valueType != null) {
            collectionConstructor = ListHelper.FindCollectionConstructor(
                GetCreatedType(),
                typeof(KeyValuePair<,>).MakeGenericType(keyType, valueType),
                typeof(IDictionary<,>).MakeGenericType(keyType, valueType));

            // HasCustomCreation reads collectionConstructor, which was assigned just above. If a
            // matching constructor was found, this branch is skipped.
            if (!HasCustomCreation() && underlyingType.Name == ResourceStringLoader.ResolveString(2017534339)) {
                InteropBinder.Initialize(ReflectionExtensions.GetAssemblyOf(underlyingType));
                constructorInvoker = InteropBinder.CreateMap(keyType, valueType);
            }
        }

        // The custom-setter flag is also set for any created type that does not implement
        // non-generic IDictionary, whatever the name checks above decided.
        if (!typeof(IDictionary).IsAssignableFrom(GetCreatedType())) {
            usesCustomSetter = true;
        }

        this.keyType = keyType;
        this.valueType = valueType;

        Type immutableCreatedType;
        CompiledInvoker<object> immutableInvoker;
        // GetKeyType and GetValueType read the fields assigned just above, so those assignments
        // must come first.
        if (DictionaryResolver.TryResolveImmutable(underlyingType, GetKeyType(), GetValueType(), out immutableCreatedType, out immutableInvoker)) {
            SetCreatedType(immutableCreatedType);
            constructorInvoker = immutableInvoker;
            IsReadOnlyOrFixedSize = true;
        }
    }

    public Func<string, string> GetKeyConverter() {
        return keyConverter;
    }

    public void SetKeyConverter(Func<string, string> value) {
        keyConverter = value;
    }

    public Type GetKeyType() {
        return keyType;
    }

    public Type GetValueType() {
        return valueType;
    }

    internal ConverterSource GetItemConverter() {
        return itemConverter;
    }

    internal void SetItemConverter(ConverterSource value) {
        itemConverter = value;
    }

    internal bool UsesCustomSetter() {
        return usesCustomSetter;
    }

    internal CompiledInvoker<object> GetConstructorInvoker() {
        // Built from collectionConstructor only when the constructor stored no invoker, then
        // cached for later calls.
        if (constructorInvoker == null) {
            constructorInvoker = DelegateFactoryProvider.GetFactory().CreateInvoker(collectionConstructor);
        }
        return constructorInvoker;
    }

    public CompiledInvoker<object> GetAddMethod() {
        return addMethod;
    }

    public void SetAddMethod(CompiledInvoker<object> value) {
        addMethod = value;
    }

    public bool GetIsFrozen() {
        return isFrozen;
    }

    public void SetIsFrozen(bool value) {
        isFrozen = value;
    }

    internal bool HasCustomCreation() {
        // True when the converter is frozen, when an invoker was set, or when a constructor was
        // found.
        return GetIsFrozen() || constructorInvoker != null || collectionConstructor != null;
    }

    internal DictionaryWrapper CreateWrapper(object dictionary) {
        // Builds DictionaryWrapperImpl<K,V> through its constructor that takes the generic
        // interface, once, and reuses it afterwards.
        if (genericWrapperCreator == null) {
            genericWrapperType = typeof(DictionaryWrapperImpl<,>).MakeGenericType(GetKeyType(), GetValueType());
            var wrapperConstructor = genericWrapperType.GetConstructor(new[] { genericCollectionDefinitionType });
            genericWrapperCreator = DelegateFactoryProvider.GetFactory().CreateInvoker(wrapperConstructor);
        }
        return (DictionaryWrapper)genericWrapperCreator.Invoke(new object[] { dictionary });
    }

    internal IDictionary CreateDictionary() {
        if (genericDictionaryCreator == null) {
            // A missing key or value type falls back to object, so both missing gives
            // Dictionary<object,object>.
            var dictionaryType = typeof(Dictionary<,>).MakeGenericType(GetKeyType() ?? typeof(object), GetValueType() ?? typeof(object));
            genericDictionaryCreator = DelegateFactoryProvider.GetFactory().CreateInstanceFactory<object>(dictionaryType);
        }
        return (IDictionary)genericDictionaryCreator.Invoke();
    }
}
