/*
 * Helpers that either start a text read or write, or return an already-canceled task when the
 * token is set. Cached completed tasks cover boolean results.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

internal static class TaskExtensions
{
		public static readonly Task<bool> FalseTask = Task.FromResult(false);

		public static readonly Task<bool> TrueTask = Task.FromResult(true);

		internal static readonly Task ZeroDelayTask = Task.Delay(0);

		/// <summary>
		/// Returns one of the two cached tasks, so no new task is allocated per call.
		/// </summary>
		internal static Task<bool> ToTask(this bool value)
		{
			if (!value)
			{
				return FalseTask;
			}
			return TrueTask;
		}

		/// <summary>
		/// Returns null, not a completed task, when no cancellation is requested, so callers must
		/// test for null before awaiting.
		/// </summary>
		public static Task ToCanceledTask(this CancellationToken cancellationToken)
		{
			if (!cancellationToken.IsCancellationRequested)
			{
				return null;
			}
			return CreateCanceledTask(cancellationToken);
		}

		public static Task<T> ToCanceledTask<T>(this CancellationToken cancellationToken)
		{
			if (!cancellationToken.IsCancellationRequested)
			{
				return null;
			}
			return CreateCanceledTask<T>(cancellationToken);
		}

		/// <summary>
		/// A Task built with an already-canceled token starts in the Canceled state, and its empty
		/// body never runs. With a token that is not canceled, the task stays unstarted, which is
		/// why the callers check the token first.
		/// </summary>
		public static Task CreateCanceledTask(this CancellationToken cancellationToken)
		{
			return new Task(delegate
			{
			}, cancellationToken);
		}

		public static Task<T> CreateCanceledTask<T>(this CancellationToken cancellationToken)
		{
			return new Task<T>(() => default(T), cancellationToken);
		}

		/// <summary>
		/// The token is checked once, before the write starts, and a cancel requested afterwards
		/// does not stop the write.
		/// </summary>
		public static Task WriteOrCancel(this TextWriter writer, char value, CancellationToken cancellationToken)
		{
			if (!cancellationToken.IsCancellationRequested)
			{
				return writer.WriteAsync(value);
			}
			return CreateCanceledTask(cancellationToken);
		}

		public static Task WriteOrCancel(this TextWriter writer, string value, CancellationToken cancellationToken)
		{
			if (!cancellationToken.IsCancellationRequested)
			{
				return writer.WriteAsync(value);
			}
			return CreateCanceledTask(cancellationToken);
		}

		public static Task WriteOrCancel(this TextWriter writer, char[] buffer, int index, int count, CancellationToken cancellationToken)
		{
			if (!cancellationToken.IsCancellationRequested)
			{
				return writer.WriteAsync(buffer, index, count);
			}
			return CreateCanceledTask(cancellationToken);
		}

		public static Task<int> ReadOrCancel(this TextReader reader, char[] buffer, int index, int count, CancellationToken cancellationToken)
		{
			if (!cancellationToken.IsCancellationRequested)
			{
				return reader.ReadAsync(buffer, index, count);
			}
			return CreateCanceledTask<int>(cancellationToken);
		}

		public static bool IsSuccessful(this Task task)
		{
			return task.Status == TaskStatus.RanToCompletion;
		}
}
