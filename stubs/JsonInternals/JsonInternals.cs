// Stand-in for internals of Json.NET (its token tree, serializer settings and reader/writer
// internals) that 001_ExBrowser's files name under other names and that NuGet's Newtonsoft.Json
// keeps internal. Compiled into 001_ExBrowser; only the members its files use.
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal enum BsonType { Number = 1, String = 2, Object = 3, Array = 4, Binary = 5, Undefined = 6, Oid = 7, Boolean = 8, Date = 9, Null = 10, Regex = 11, Symbol = 14, Integer = 16, TimeStamp = 17, Long = 18 }
internal enum DateFormatMode { Iso, Microsoft }

internal enum NodeKind { Text, Tag, Open, Close }
internal enum ValueKind { None, Object, Array, Constructor, Property, Comment, Integer, Float, String, Boolean, Null, Undefined, Date, Raw, Bytes, Guid, Uri, TimeSpan }
internal enum OffsetKind { Utc, WestOfUtc, EastOfUtc, LocalWestOfUtc, LocalEastOfUtc }
internal enum ParseState { Outside, Inside }
internal enum PrimaryMode { Off, On }
internal enum SecondaryMode { Off, On }

internal interface LoggerBase
{
    TraceLevel GetLevelFilter();
    void WriteTrace(TraceLevel level, string message, Exception exception);
}

internal interface SourceContext
{
    bool HasLineInfo();
    int GetLineNumber();
    int GetLinePosition();
}

internal sealed class RecordSource
{
}

// Serializer settings whose values these files only hand on.
internal enum ValidationMode { }
internal enum TrackingMode { }
internal enum SurrogateMode { }
internal enum SelectorMode { }
internal enum ReaderMode { }
internal enum PolicySettings { }
internal enum ObjectFactory { }
internal enum ObjectBuilder { }
internal enum MemberMapper { }
internal enum LoaderMode { }
internal enum IndexMode { }
internal enum GroupingMode { }
internal enum FilterMode { }
internal enum CacheMode { }
internal enum HandlingMode { }
internal enum NullHandling { }
internal enum MemberSerializationMode { }
internal interface ReferenceCallback { }
internal interface ContractProvider { }

internal interface IXmlNode
{
    System.Xml.XmlNodeType GetNodeType();
}
internal interface IXmlElement : IXmlNode { }
internal interface IXmlDocumentFactory : IXmlNode { }
internal interface ICollectionWrapper { }
internal interface ISequence<out T> : IEnumerable<T> { }
