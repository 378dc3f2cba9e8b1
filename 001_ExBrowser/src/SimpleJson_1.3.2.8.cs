#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;
using UBotPlugin;

/// <summary>
/// Converts a <see cref="DateTime"/> to and from a JavaScript date constructor.
/// </summary>
internal sealed class JsonDateTimeConverter : JsonConverter
{
	/// <summary>
	/// Writes the value as a constructor token around one integer of milliseconds. Converting to
	/// UTC first keeps the number independent of the machine's time zone.
	/// </summary>
	public override void WriteJson(DataSetWriter writer, object value, SerializerOptions options) 
	{
		long ticks;
		object __nd401a64431e2bb5645075a09 = value;
		if ((__nd401a64431e2bb5645075a09 is DateTime)) {
			DateTime dateTime = (DateTime)__nd401a64431e2bb5645075a09;
			// A DateTime of Unspecified kind is treated as local time by ToUniversalTime.
			ticks = DateTimeConversion.ToUnixMilliseconds(dateTime.ToUniversalTime());
		} else if ((__nd401a64431e2bb5645075a09 is DateTimeOffset)) {
			DateTimeOffset dateTimeOffset = (DateTimeOffset)__nd401a64431e2bb5645075a09;
			ticks = DateTimeConversion.ToUnixMilliseconds(dateTimeOffset.ToUniversalTime().UtcDateTime);
		} else {
			// Only DateTime and DateTimeOffset are written. Any other value throws.
			throw new JsonSerializationException(ResourceStringLoader.ResolveString(2017550823));
		}
		writer.WriteStartConstructor(ResourceStringLoader.ResolveString(2017550793));
		writer.WriteValue(ticks);
		writer.WriteEndConstructor();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions options) 
	{
		// A JSON null becomes null only when the target type can hold it.
		if ((reader.TokenType == Newtonsoft.Json.JsonToken.Null)) {
			if ((!TypeHelper.AllowsNull(objectType))) {
				throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017549992), CultureInfo.InvariantCulture, objectType));
			}
			return null;
		}
		// The constructor name is compared ordinally, so a name that differs only in case is
		// rejected.
		if (((reader.TokenType != Newtonsoft.Json.JsonToken.StartConstructor) || !string.Equals(reader.Value.ToString(), ResourceStringLoader.ResolveString(2017550793), StringComparison.Ordinal))) {
			throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017550388), CultureInfo.InvariantCulture, reader.TokenType, reader.Value));
		}
		reader.Read();
		if ((reader.TokenType != Newtonsoft.Json.JsonToken.Integer)) {
			throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017550462), CultureInfo.InvariantCulture, reader.TokenType));
		}
		DateTime d = DateTimeConversion.FromUnixMilliseconds((long)reader.Value);
		reader.Read();
		if ((reader.TokenType != Newtonsoft.Json.JsonToken.EndConstructor)) {
			throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017550526), CultureInfo.InvariantCulture, reader.TokenType));
		}
		// Nullable targets are unwrapped so that DateTimeOffset? also yields a DateTimeOffset.
		Type t = (TypeHelper.IsNullableType(objectType)) ? Nullable.GetUnderlyingType(objectType) : objectType;
		if ((t == typeof(DateTimeOffset))) {
			return new DateTimeOffset(d);
		}
		return d;
	}
}

/// <summary>
/// Parses a fixed-layout "yyyy-MM-ddTHH:mm:ss[.fraction][zone]" from a slice of a char array
/// without throwing. Fields are filled as parsing proceeds, so after a false return they may hold
/// partial values.
/// </summary>
internal struct IsoDateTimeParser
{
	public int Year;
	public int Month;
	public int Day;
	public int Hour;
	public int Minute;
	public int Second;
	public int Fraction;
	public int OffsetHours;
	public int OffsetMinutes;
	public OffsetKind Zone;

	private char[] _text;
	private int _end;

	private static readonly int[] Power10 = new int[] { -1, 10, 100, 1000, 10000, 100000, 1000000 };
	private static readonly int FirstDash = 4;
	private static readonly int MonthStart = 5;
	private static readonly int SecondDash = 7;
	private static readonly int DayStart = 8;
	private static readonly int TimeSeparator = 10;
	/// <summary>
	/// These time offsets count from the start of the time part, not from the start of the text.
	/// </summary>
	private static readonly int TimeStart = 11;
	private static readonly int FirstColon = 2;
	private static readonly int MinuteStart = 3;
	private static readonly int SecondColon = 5;
	private static readonly int SecondStart = 6;
	private static readonly int TimeLength = 8;
	private static readonly int OffsetHourStart = 1;
	private static readonly int OffsetLength = 3;

	public bool Parse(char[] text, int startIndex, int length)
	{
		_text = text;
		// _end is exclusive. Every helper checks against it, so no read goes past startIndex +
		// length even when the array is longer.
		_end = startIndex + length;
		if (ParseDate(startIndex) && ParseChar(TimeSeparator + startIndex, 'T') && ParseTimeAndZone(TimeStart + startIndex)) {
			return true;
		}
		return false;
	}

	private bool ParseDate(int start)
	{
		// Year is checked to be at least 1, and Month to lie in 1..12, before DateTime.DaysInMonth
		// runs, because that call throws on a year or month outside its range instead of returning
		// false.
		return Parse4Digit(start, out Year)
			&& 1 <= Year
			&& ParseChar(start + FirstDash, '-')
			&& Parse2Digit(start + MonthStart, out Month)
			&& 1 <= Month
			&& Month <= 12
			&& ParseChar(start + SecondDash, '-')
			&& Parse2Digit(start + DayStart, out Day)
			&& 1 <= Day
			&& Day <= DateTime.DaysInMonth(Year, Month);
	}

	private bool ParseTimeAndZone(int start)
	{
		return ParseTime(ref start) && ParseZone(start);
	}

	private bool ParseTime(ref int start)
	{
		// Hour 24 is accepted only as the end-of-day form 24:00:00. Below, a non-zero fraction is
		// also rejected for it.
		if (!Parse2Digit(start, out Hour)
			|| Hour > 24
			|| !ParseChar(start + FirstColon, ':')
			|| !Parse2Digit(start + MinuteStart, out Minute)
			|| Minute >= 60
			|| !ParseChar(start + SecondColon, ':')
			|| !Parse2Digit(start + SecondStart, out Second)
			|| Second >= 60
			|| Hour == 24 && (Minute != 0 || Second != 0)) {
			return false;
		}
		start += TimeLength;
		if (ParseChar(start, '.')) {
			Fraction = 0;
			int digitCount = 0;
			// The pre-increment steps past the '.' first. At most seven digits are read, so
			// Fraction counts 100-nanosecond ticks. After the loop, start sits on the first
			// character after the digits that were taken.
			while (++start < _end && digitCount < 7) {
				int digit = _text[start] - '0';
				if (digit < 0 || digit > 9) {
					break;
				}
				Fraction = Fraction * 10 + digit;
				digitCount++;
			}
			if (digitCount < 7) {
				if (digitCount == 0) {
					return false;
				}
				// Shorter fractions are scaled up to seven digits. For example, ".5" gives 5 *
				// Power10[6] = 5000000 ticks (0.5 s), and ".123" gives 123 * 10000 = 1230000
				// ticks.
				Fraction *= Power10[7 - digitCount];
			}
			if (Hour == 24 && Fraction != 0) {
				return false;
			}
		}
		return true;
	}

	private bool ParseZone(int start)
	{
		if (start < _end) {
			char ch = _text[start];
			if (ch == 'Z' || ch == 'z') {
				Zone = OffsetKind.Utc;
				start++;
			} else {
				if (start + 2 < _end && Parse2Digit(start + OffsetHourStart, out OffsetHours) && OffsetHours <= 99) {
					if (ch == '+') {
						Zone = OffsetKind.LocalEastOfUtc;
						start += OffsetLength;
					} else if (ch == '-') {
						Zone = OffsetKind.LocalWestOfUtc;
						start += OffsetLength;
					}
				}
				if (start < _end) {
					if (ParseChar(start, ':')) {
						start++;
						if (start + 1 < _end && Parse2Digit(start, out OffsetMinutes) && OffsetMinutes <= 99) {
							start += 2;
						}
					} else if (start + 1 < _end && Parse2Digit(start, out OffsetMinutes) && OffsetMinutes <= 99) {
						start += 2;
					}
				}
			}
		}
		// The zone part must use up the rest of the slice exactly, so any trailing character fails
		// the whole parse. With no zone, Zone keeps its default.
		return start == _end;
	}

	private bool Parse4Digit(int start, out int num)
	{
		if (start + 3 < _end) {
			// Subtracting '0' maps any non-digit character outside 0..9, which the range check
			// below rejects.
			int digit1 = _text[start] - '0';
			int digit2 = _text[start + 1] - '0';
			int digit3 = _text[start + 2] - '0';
			int digit4 = _text[start + 3] - '0';
			if (0 <= digit1 && digit1 < 10 && 0 <= digit2 && digit2 < 10 && 0 <= digit3 && digit3 < 10 && 0 <= digit4 && digit4 < 10) {
				num = ((digit1 * 10 + digit2) * 10 + digit3) * 10 + digit4;
				return true;
			}
		}
		num = 0;
		return false;
	}

	private bool Parse2Digit(int start, out int num)
	{
		if (start + 1 < _end) {
			int digit1 = _text[start] - '0';
			int digit2 = _text[start + 1] - '0';
			if (0 <= digit1 && digit1 < 10 && 0 <= digit2 && digit2 < 10) {
				num = digit1 * 10 + digit2;
				return true;
			}
		}
		num = 0;
		return false;
	}

	private bool ParseChar(int start, char ch)
	{
		return start < _end && _text[start] == ch;
	}
}

internal sealed class RemoteOptions : IOptions
{
	private OpenQA.Selenium.Remote.RemoteWebDriver _driver;

	public RemoteOptions(OpenQA.Selenium.Remote.RemoteWebDriver driver)
	{
		_driver = driver;
	}

	/// <summary>
	/// Each access returns a new wrapper over the same driver. No state is kept between calls.
	/// </summary>
	public ICookieJar Cookies {
		get {
			return new RemoteCookieJar(_driver);
		}
	}

	public IWindow Window {
		get {
			return new RemoteWindow(_driver);
		}
	}

	public ILogs Logs {
		get {
			return new OpenQA.Selenium.Remote.RemoteLogs(_driver);
		}
	}

	public ITimeouts Timeouts()
	{
		return new RemoteTimeouts(_driver);
	}
}

internal sealed class LocatorInputCommand : ScriptActionBase
{
	private ElementFinder _finder;
	private BrowserSession _session;

	public LocatorInputCommand(BrowserSession session, ElementFinder finder)
	{
		_finder = finder;
		_session = session;
	}

	protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
	{
		// The session check runs before the element is located, so an inactive session stops the
		// command before any page access.
		_session.EnsureActive();
		SeleniumElementWrapper element = new SeleniumElementWrapper(_finder, driver, locator);
		element.SelectOption(value);
		return null;
	}
}

internal sealed class DragAndDropCommand : ScriptActionBase
{
	private ElementFinder _finder;

	public DragAndDropCommand(ElementFinder finder)
	{
		_finder = finder;
	}

	protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
	{
		// Both elements are looked up before any action is built, so a missing target fails
		// without moving the mouse.
		IWebElement source = _finder.FindElement(driver, locator);
		IWebElement target = _finder.FindElement(driver, value);
		OpenQA.Selenium.Interactions.Actions actions = new OpenQA.Selenium.Interactions.Actions(driver);
		actions.DragAndDrop(source, target).Perform();
		return null;
	}
}

internal sealed class XmlElementWrapper : XmlNodeWrapper, IXmlElement, IXmlNode
{
	private readonly XmlElement _element;

	public XmlElementWrapper(XmlElement element) : base(element)
	{
		_element = element;
	}

	public void AddAttribute(IXmlNode attribute)
	{
		XmlNodeWrapper wrapper = (XmlNodeWrapper)attribute;
		// The argument must wrap an XmlAttribute, otherwise the casts throw.
		// XmlElement.SetAttributeNode replaces an existing attribute of the same name.
		_element.SetAttributeNode((XmlAttribute)wrapper.GetNative());
	}

	public string GetPrefix(string namespaceUri)
	{
		return _element.GetPrefixOfNamespace(namespaceUri);
	}

	public bool IsEmpty()
	{
		return _element.IsEmpty;
	}
}

internal sealed class ReadSessionCommand : ScriptActionBase
{
	private BrowserSession _session;

	public ReadSessionCommand(BrowserSession session)
	{
		_session = session;
	}

	protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
	{
		return _session.ReadValue();
	}
}

internal sealed class MutateScriptCommand : ScriptActionBase
{
	private IScriptMutator _mutator;

	public MutateScriptCommand(IScriptMutator mutator)
	{
		_mutator = mutator;
	}

	protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
	{
		StringBuilder script = new StringBuilder();
		// Only the locator feeds the script. The value argument is not used.
		_mutator.Mutate(locator, script);
		((IJavaScriptExecutor)driver).ExecuteScript(script.ToString(), new object[0]);
		return null;
	}
}

internal readonly struct ReadOnlySequence<T> : ISequence<T>, IEnumerable<T>, IEnumerable, IEquatable<ReadOnlySequence<T>> where T : SchemaValue
{
	private readonly IEnumerable<T> _source;

	public ReadOnlySequence(IEnumerable<T> source)
	{
		ArgumentGuard.ThrowIfNull(source, ResourceStringLoader.ResolveString(2017529850));
		_source = source;
	}

	public static readonly ReadOnlySequence<T> Empty = new ReadOnlySequence<T>(Enumerable.Empty<T>());

	public IEnumerator<T> GetEnumerator()
	{
		// Empty always wraps a non-null source, so falling back to it cannot recurse. This
		// fallback lets a default-constructed sequence, whose _source is null, enumerate as empty.
		return (_source ?? (IEnumerable<T>)Empty).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public ISequence<SchemaValue> this[object key] {
		get {
			if (_source == null) {
				return ReadOnlySequence<SchemaValue>.Empty;
			}
			return new ReadOnlySequence<SchemaValue>(SequenceUtils.Values<T, SchemaValue>(_source, key));
		}
	}

	public bool Equals(ReadOnlySequence<T> other)
	{
		// Equality compares the wrapped sources, not their contents. Two sequences over different
		// collections holding the same items are unequal.
		return object.Equals(_source, other._source);
	}

	public override bool Equals(object obj)
	{
		if (obj is ReadOnlySequence<T>) {
			return Equals((ReadOnlySequence<T>)obj);
		}
		return false;
	}

	public override int GetHashCode()
	{
		// Returns 0 for a null source so the hash agrees with Equals for default instances.
		if (_source == null) {
			return 0;
		}
		return _source.GetHashCode();
	}
}

/// <summary>
/// Holds exactly one of _list or _genericCollection. The first constructor prefers the generic view
/// whenever the list also implements ICollection&lt;T&gt;.
/// </summary>
internal sealed class ListWrapper<T> : ICollection<T>, IEnumerable<T>, IEnumerable, ICollectionWrapper, IList, ICollection
{
	private readonly IList _list;
	private readonly ICollection<T> _genericCollection;
	private object _syncRoot;

	public ListWrapper(IList list)
	{
		ArgumentGuard.ThrowIfNull(list, ResourceStringLoader.ResolveString(2017576698));
		ICollection<T> collection = list as ICollection<T>;
		if (collection != null) {
			_genericCollection = collection;
			return;
		}
		_list = list;
	}

	public ListWrapper(ICollection<T> list)
	{
		ArgumentGuard.ThrowIfNull(list, ResourceStringLoader.ResolveString(2017576698));
		_genericCollection = list;
	}

	public void Add(T item)
	{
		if (_genericCollection != null) {
			_genericCollection.Add(item);
			return;
		}
		_list.Add(item);
	}

	public void Clear()
	{
		if (_genericCollection != null) {
			_genericCollection.Clear();
			return;
		}
		_list.Clear();
	}

	public bool Contains(T item)
	{
		if (_genericCollection != null) {
			return _genericCollection.Contains(item);
		}
		return _list.Contains(item);
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		if (_genericCollection != null) {
			_genericCollection.CopyTo(array, arrayIndex);
			return;
		}
		_list.CopyTo(array, arrayIndex);
	}

	public int Count {
		get {
			if (_genericCollection != null) {
				return _genericCollection.Count;
			}
			return _list.Count;
		}
	}

	public bool IsReadOnly {
		get {
			if (_genericCollection != null) {
				return _genericCollection.IsReadOnly;
			}
			return _list.IsReadOnly;
		}
	}

	public bool Remove(T item)
	{
		if (_genericCollection != null) {
			return _genericCollection.Remove(item);
		}
		// IList.Remove returns nothing, so Contains is checked first to report whether an item was
		// removed.
		bool contains = _list.Contains(item);
		if (contains) {
			_list.Remove(item);
		}
		return contains;
	}

	public IEnumerator<T> GetEnumerator()
	{
		IEnumerable<T> source = _genericCollection;
		return (source ?? _list.Cast<T>()).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		IEnumerable source = _genericCollection;
		if (source == null) {
			source = _list;
		}
		return source.GetEnumerator();
	}

	int IList.Add(object value)
	{
		VerifyValueType(value);
		Add((T)value);
		// Assumes the item was appended at the end, which matches List semantics but not every
		// collection.
		return Count - 1;
	}

	bool IList.Contains(object value)
	{
		return IsCompatibleObject(value) && Contains((T)value);
	}

	int IList.IndexOf(object value)
	{
		if (_genericCollection != null) {
			// Index-based IList members throw on the generic path, since ICollection<T> has no
			// positions.
			throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576677));
		}
		if (IsCompatibleObject(value)) {
			return _list.IndexOf((T)value);
		}
		return -1;
	}

	void IList.RemoveAt(int index)
	{
		if (_genericCollection != null) {
			throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576252));
		}
		_list.RemoveAt(index);
	}

	void IList.Insert(int index, object value)
	{
		if (_genericCollection != null) {
			throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576308));
		}
		VerifyValueType(value);
		_list.Insert(index, (T)value);
	}

	bool IList.IsFixedSize {
		get {
			if (_genericCollection != null) {
				// The generic path has no fixed-size notion, so read-only is used in its place.
				return _genericCollection.IsReadOnly;
			}
			return _list.IsFixedSize;
		}
	}

	void IList.Remove(object value)
	{
		if (IsCompatibleObject(value)) {
			Remove((T)value);
		}
	}

	object IList.this[int index] {
		get {
			if (_genericCollection != null) {
				throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576266));
			}
			return _list[index];
		}
		set {
			if (_genericCollection != null) {
				throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576266));
			}
			VerifyValueType(value);
			_list[index] = (T)value;
		}
	}

	void ICollection.CopyTo(Array array, int arrayIndex)
	{
		// The cast throws InvalidCastException unless the array is a T[].
		CopyTo((T[])array, arrayIndex);
	}

	bool ICollection.IsSynchronized {
		get {
			return false;
		}
	}

	object ICollection.SyncRoot {
		get {
			if (_syncRoot == null) {
				// CompareExchange makes concurrent first callers all see one lock object.
				Interlocked.CompareExchange(ref _syncRoot, new object(), null);
			}
			return _syncRoot;
		}
	}

	private static void VerifyValueType(object value)
	{
		if (!IsCompatibleObject(value)) {
			throw new ArgumentException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017576321), CultureInfo.InvariantCulture, value, typeof(T)), ResourceStringLoader.ResolveString(2017575995));
		}
	}

	private static bool IsCompatibleObject(object value)
	{
		if (!(value is T)) {
			// Null counts as compatible unless T is a non-nullable value type, so it can be stored
			// only where T can hold it.
			if (value != null || ReflectionExtensions.IsStructType(typeof(T)) && !TypeHelper.IsNullableType(typeof(T))) {
				return false;
			}
		}
		return true;
	}

	public object UnderlyingCollection()
	{
		object collection = _genericCollection;
		if (collection == null) {
			collection = _list;
		}
		return collection;
	}
}

internal static class DynamicMemberExtensions
{
	public static IEnumerable<string> GetDynamicMemberNames2(this IDynamicMetaObjectProvider provider)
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

#pragma warning restore 1591
