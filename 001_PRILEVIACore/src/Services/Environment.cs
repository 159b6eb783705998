/*
 * Supplies the application environment service. It provides the current local time, an exit
 * notification raised to weakly held subscribers, and timers that run on System.Threading.Timer. A
 * timer stops itself when its callback throws.
 */
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Misc;
using PRILEVIA.NetExtension.Misc.Events;
using PRILEVIA.NetExtension.Misc.Events.Target;
using ITimer = PRILEVIA.Define.Services.Services.Environment.ITimer;

namespace PRILEVIA.Core.Services
{
	public class Environment : IEnvironment
	{
		[UsedByResolver]
		public Environment()
		{
			_exitEvent = new WeakReferencedEvent<EventArgs>();
		}

		private readonly IEventRaiseable<EventArgs> _exitEvent;

		/// <summary>
		/// Raising goes through a WeakReferencedEvent, so subscribing alone does not keep a
		/// listener alive.
		/// </summary>
		public void Exit()
		{
			_exitEvent.Raise(this, EventArgs.Empty);
		}

		public DateTime GetNow()
		{
			return DateTime.Now;
		}

		public ITimer RunTimer(Action callback, TimeSpan dueTime, TimeSpan period, TimerTickExecutionType timerTickExecutionType = TimerTickExecutionType.Default,
			IExceptionHandlingContext? exceptionHandlingContext = null)
		{
			return new SystemTimerProxy(callback, dueTime, period, timerTickExecutionType, exceptionHandlingContext);
		}

		public IEvent<EventArgs> ExitEvent => _exitEvent;

		private sealed class SystemTimerProxy : DisposableObject, ITimer
		{
			private readonly System.Threading.Timer _timer;

			/// <summary>
			/// The tick lock and the counter are locals captured by ThreadContext, so every timer
			/// instance has its own pair.
			/// </summary>
			public SystemTimerProxy(Action callback, TimeSpan dueTime, TimeSpan period, TimerTickExecutionType timerTickExecutionType, IExceptionHandlingContext? exceptionHandlingContext)
			{
				Object tickLock = new Object();
				int counter = 0;
				_timer = new System.Threading.Timer(ThreadContext, null, dueTime, period);

				void ThreadContext(Object? state)
				{
					if (IsDisposed)
					{
						return;
					}

					void Tick()
					{
						try
						{
							callback();
						}
						catch (Exception ex)
						{
							// The timer is disposed before the exception is reported, so a failing
							// callback is not invoked again by later ticks.
							Dispose();
							UnhandledExceptionSink.RegisterException(ex, this, callback.Target, exceptionHandlingContext);
						}
					}

					// In Default mode, ticks run straight on the pool thread and may overlap when
					// a callback outlasts the period.
					if (timerTickExecutionType == TimerTickExecutionType.Default)
					{
						Tick();
						return;
					}

					bool skipLockTaken = false;
					// Example: tick 1 takes the lock (counter 1) while ticks 2 and 3 wait (counter
					// 3); tick 4 sees counter 3, fails TryEnter and is dropped.
					if (counter > 2)
					{
						if (!Monitor.TryEnter(tickLock))
						{
							return;
						}

						skipLockTaken = true;
					}

					Interlocked.Increment(ref counter);
					try
					{
						lock (tickLock)
						{
							// A tick that waited here skips its callback if an earlier tick's
							// failure disposed the timer in the meantime.
							if (IsDisposed)
							{
								return;
							}

							Tick();
							return;
						}
					}
					finally
					{
						Interlocked.Decrement(ref counter);
						// The lock is reentrant, so a tick that took it with TryEnter also passes
						// the inner lock and must release it once more here.
						if (skipLockTaken)
						{
							Monitor.Exit(tickLock);
						}
					}
				}
			}

			protected override void Dispose(Boolean disposing)
			{
				_timer.Dispose();
			}
		}
	}
}
