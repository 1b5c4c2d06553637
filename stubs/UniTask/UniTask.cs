// Stand-in for UniTask (Cysharp.Threading.Tasks; headless; not its code): the awaitables the game uses, resumed by the
// stand-in engine's frame loop at the asked player-loop timing.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Update, PostLateUpdate, LastPostLateUpdate }

    public readonly struct UniTask
    {
        readonly Action<Action> schedule;
        UniTask(Action<Action> schedule) { this.schedule = schedule; }

        /// Resumes the next time the loop reaches the given timing.
        public static UniTask Yield(PlayerLoopTiming timing)
            => new UniTask(k => { EngineHost.Enqueue(Phase(timing), k); });

        public static UniTask WaitForEndOfFrame() => new UniTask(k => { EngineHost.Enqueue(LoopPhase.EndOfFrame, k); });

        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
        {
            return new UniTask(k =>
            {
                // ignoreTimeScale is ignored here: the wait always runs on the scaled Time.time,
                // unlike UniTask, which counts unscaled time when it is true.
                float end = Time.time + duration;
                void Check() { if (Time.time >= end - 1e-5f) k(); else EngineHost.Enqueue(Phase(delayTiming), Check); }
                EngineHost.Enqueue(Phase(delayTiming), Check);
            });
        }

        static LoopPhase Phase(PlayerLoopTiming t) => t switch
        {
            PlayerLoopTiming.Update => LoopPhase.Update,
            PlayerLoopTiming.PostLateUpdate => LoopPhase.PostLateUpdate,
            _ => LoopPhase.LastPostLateUpdate,
        };

        public Awaiter GetAwaiter() => new Awaiter(schedule);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Action<Action> schedule;
            internal Awaiter(Action<Action> schedule) { this.schedule = schedule; }
            public bool IsCompleted => schedule == null;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => schedule(continuation);
            public void UnsafeOnCompleted(Action continuation) => schedule(continuation);
        }
    }
}
