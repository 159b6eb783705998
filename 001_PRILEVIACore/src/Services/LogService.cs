/*
 * Wraps a Microsoft.Extensions.Logging factory behind the platform's own logger interface. Each
 * ForContext call creates a category logger that forwards by level. Callers never get null: after
 * disposal, or if creating a logger throws, they receive a logger that discards everything.
 */
using Microsoft.Extensions.Logging;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.Logging;
using PRILEVIA.NetExtension.Misc;
using ILogger = PRILEVIA.Define.Services.Services.Logging.ILogger;

namespace PRILEVIA.Core.Services
{
	public sealed class LogService : DisposableObject, ILogService
	{
		private readonly ILoggerFactory _loggerFactory;

		[UsedByResolver]
		public LogService([ExternallyResolved] ILoggerFactory loggerFactory, IApplicationContext applicationContext)
		{
			_loggerFactory = loggerFactory;
		}

		ILogger ILogService.ForContext(Type type)
		{
			// Once disposed, the factory is no longer used, and a silent logger is returned
			// instead.
			if (IsDisposed)
			{
				return new EmptyLogger();
			}

			try
			{
				// The category is the type passed in; the type's short name is also stored as the
				// context.
				return new Logger(_loggerFactory.CreateLogger(type), type.Name);
			}
			catch
			{
				return new EmptyLogger();
			}
		}

		ILogger ILogService.ForContext(String contextName)
		{
			if (IsDisposed)
			{
				return new EmptyLogger();
			}

			try
			{
				return new Logger(_loggerFactory.CreateLogger(contextName), contextName);
			}
			catch
			{
				return new EmptyLogger();
			}
		}

		/// <summary>
		/// The service disposes the injected factory itself, so loggers created from it afterwards
		/// are not expected to write.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				_loggerFactory.Dispose();
			}
		}

		#region Nested classes

		private sealed class Logger : ILogger
		{
			private readonly Microsoft.Extensions.Logging.ILogger _logger;

			public Logger(Microsoft.Extensions.Logging.ILogger logger, String context)
			{
				_logger = logger;
				_context = context;
			}

			private readonly String _context;

			public void Debug(String message)
			{
				_logger.LogDebug(message);
			}

			public void Error(String message, Exception exception)
			{
				_logger.LogError(exception, message);
			}

			public void Error(Exception exception)
			{
				// Logs the exception at Error level with a null message template.
				_logger.LogError(exception, null);
			}

			public void Error(String message)
			{
				_logger.LogError(message);
			}

			public void Warning(String message)
			{
				_logger.LogWarning(message);
			}

			public void Info(String message)
			{
				_logger.LogInformation(message);
			}
		}

		/// <summary>
		/// Null-object logger in which every method does nothing, returned whenever a real logger
		/// cannot be produced.
		/// </summary>
		private sealed class EmptyLogger : ILogger
		{
			public void Debug(String message)
			{
			}

			public void Error(String message, Exception exception)
			{
			}

			public void Error(Exception exception)
			{
			}

			public void Error(String message)
			{
			}

			public void Warning(String message)
			{
			}

			public void Info(String message)
			{
			}
		}

		#endregion
	}
}
