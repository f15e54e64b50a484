// Small working replacement for UniTask (Cysharp.Threading.Tasks): an awaitable that async methods
// can return, whose Delay runs on the engine's scaled time and completes in the fixed step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus
    {
        Pending,
        Succeeded,
        Faulted
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        static readonly List<(double Due, Promise Promise)> _delays = new List<(double, Promise)>();

        readonly Promise _promise;

        internal UniTask(Promise promise)
        {
            _promise = promise;
        }

        public static UniTask CompletedTask => default;

        public UniTaskStatus Status => _promise?.Status ?? UniTaskStatus.Succeeded;

        /// <summary>
        /// Completes in the first fixed step at which this much scaled time has passed.
        /// </summary>
        public static UniTask Delay(int millisecondsDelay)
        {
            var promise = new Promise();
            _delays.Add((Time._time + millisecondsDelay / 1000.0, promise));
            return new UniTask(promise);
        }

        internal static void RunDue(double time)
        {
            var due = _delays.Where(delay => delay.Due <= time + 1e-6).ToList();
            _delays.RemoveAll(due.Contains);
            due.ForEach(delay => delay.Promise.Complete(null));
        }

        internal static void Reset() => _delays.Clear();

        public Awaiter GetAwaiter() => new Awaiter(_promise);

        /// <summary>
        /// Nothing waits for it; a fault goes to Debug.Log.
        /// </summary>
        public void Forget()
        {
            var awaiter = GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                if (awaiter.Status == UniTaskStatus.Faulted)
                {
                    Debug.Log(awaiter.Exception);
                }
            });
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise _promise;

            internal Awaiter(Promise promise)
            {
                _promise = promise;
            }

            internal UniTaskStatus Status => _promise?.Status ?? UniTaskStatus.Succeeded;
            internal Exception Exception => _promise?.Exception;

            public bool IsCompleted => Status != UniTaskStatus.Pending;

            public void GetResult()
            {
                if (Exception != null)
                {
                    ExceptionDispatchInfo.Throw(Exception);
                }
            }

            public void OnCompleted(Action continuation)
            {
                if (IsCompleted)
                {
                    continuation();
                }
                else
                {
                    _promise.Continuations.Add(continuation);
                }
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    internal sealed class Promise
    {
        public readonly List<Action> Continuations = new List<Action>();
        public UniTaskStatus Status = UniTaskStatus.Pending;
        public Exception Exception;

        public void Complete(Exception exception)
        {
            Exception = exception;
            Status = exception == null ? UniTaskStatus.Succeeded : UniTaskStatus.Faulted;
            Continuations.ForEach(continuation => continuation());
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        Promise _promise;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new UniTask(_promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult() => _promise?.Complete(null);

        public void SetException(Exception exception) => (_promise ??= new Promise()).Complete(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new Promise();
            IAsyncStateMachine boxed = stateMachine;
            awaiter.OnCompleted(boxed.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            AwaitOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>
        /// The stand-in's scene loads are done when they return.
        /// </summary>
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation operation) => UniTask.CompletedTask.GetAwaiter();
    }
}
