/*
 * Shared base for serialization steps. It holds the serializer options, a logger taken from them,
 * a lazily created two-way map between string names and objects, and the error-reporting path.
 * ReportError keeps one ErrorContext for the current error and traces it once when the logger
 * filters at Error level or more verbose. It then runs the source's error callback and raises
 * OnError only if the context is still unhandled, and returns the final handled state. ClearResult
 * must reset the current error before a different exception can be reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal abstract class StepBase
{
    private ErrorContext _currentError;
    private BiDictionary<string, object> _parameterMap;
    internal readonly SerializerOptions context;
    internal readonly LoggerBase logger;
    protected ForwardingWrapper owner;

    protected StepBase(SerializerOptions options)
    {
        // A null options argument throws before any field is set.
        ArgumentGuard.ThrowIfNull(options, ResourceStringLoader.ResolveString(2017535210));
        this.context = options;
        this.logger = options.Scope();
    }

    internal BiDictionary<string, object> GetParameterMap()
    {
        if (this._parameterMap == null)
        {
            // Names are compared by value and objects by reference, so two equal but distinct
            // objects get separate entries. The two messages cover a duplicate name and a
            // duplicate object.
            this._parameterMap = new BiDictionary<string, object>(
                EqualityComparer<string>.Default,
                new ReferenceComparer(),
                ResourceStringLoader.ResolveString(2017535195),
                ResourceStringLoader.ResolveString(2017536813));
        }
        return this._parameterMap;
    }

    protected HandlingMode ResolveMode(ContainerInfo container, KeyedItem item)
    {
        // Order of precedence: the item's own setting, then the container's, then the options
        // default. A null container is skipped.
        return item.GetHandling() ?? container?.GetHandling() ?? this.context.handling;
    }

    private ErrorContext GetErrorContext(object currentObject, object member, string path, Exception error)
    {
        // Only one error is tracked at a time. The first call creates the context, later calls
        // with the same exception reuse it, and a different exception throws until ClearResult
        // resets it.
        if (this._currentError == null)
        {
            this._currentError = new ErrorContext(currentObject, member, path, error);
        }
        if (this._currentError.GetError() != error)
        {
            throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017536968));
        }
        return this._currentError;
    }

    protected void ClearResult()
    {
        // Throws when nothing is tracked, so each ClearResult must follow a ReportError that has
        // not yet been cleared.
        if (this._currentError == null)
        {
            throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017536523));
        }
        this._currentError = null;
    }

    protected bool ReportError(object currentObject, ConverterSource source, object member, SourceContext lineInfo, string path, Exception error)
    {
        ErrorContext errorContext = GetErrorContext(currentObject, member, path, error);

        // IsTraced stops an error that is reported again, for example while unwinding through
        // nested steps, from being logged twice.
        if (this.logger != null && this.logger.GetLevelFilter() >= TraceLevel.Error && !errorContext.IsTraced())
        {
            errorContext.SetTraced(true);

            // The wording depends on whether the runtime type is exactly WriterStep; a subclass of
            // WriterStep gets the other text.
            string message = GetType() == typeof(WriterStep)
                ? ResourceStringLoader.ResolveString(2017536681)
                : ResourceStringLoader.ResolveString(2017536591);
            if (source != null)
            {
                message = message + ResourceStringLoader.ResolveString(2017467782) + source.GetUnderlyingType();
            }
            message = message + ResourceStringLoader.ResolveString(2017536641) + error.Message;

            // Line and path details are added to the message only when the error is not a
            // FormattedException.
            if (!(error is FormattedException))
            {
                message = MessageFormatter.FormatMessage(lineInfo, path, message);
            }

            this.logger.WriteTrace(TraceLevel.Error, message, error);
        }

        // The source callback is skipped when either the source or the current object is null.
        if (source != null && currentObject != null)
        {
            source.InvokeOnError(currentObject, this.context.Context(), errorContext);
        }

        if (!errorContext.IsHandled())
        {
            this.context.OnError(new ResultEventArgs(currentObject, errorContext));
        }

        return errorContext.IsHandled();
    }

    private sealed class ReferenceComparer : IEqualityComparer<object>
    {
        /// <summary>
        /// With object operands, == is reference equality even for types that override Equals.
        /// </summary>
        bool IEqualityComparer<object>.Equals(object x, object y)
        {
            return x == y;
        }

        int IEqualityComparer<object>.GetHashCode(object obj)
        {
            // RuntimeHelpers.GetHashCode gives the identity hash, which matches the reference
            // equality above even when GetHashCode is overridden.
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
