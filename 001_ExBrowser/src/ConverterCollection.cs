/*
 * An ordered, typed list of JsonConverterBase instances with no behavior of its own.
 */
using System.Collections.ObjectModel;

internal sealed class ConverterCollection : global::System.Collections.ObjectModel.Collection<JsonConverterBase> {
}
