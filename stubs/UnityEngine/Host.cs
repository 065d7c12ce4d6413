// Stand-in for the Unity engine's player loop (with the main thread's SynchronizationContext): the host's side runs frames, sends focus and key presses, and resets the engine between runs.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        public const float frameTime = 1f / 60f;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Action> resets = new List<Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static float fixedTime;
        internal static float time;
        internal static int frame;

        // The engine's main thread (the one that resets and runs it) and its SynchronizationContext: work posted to it runs in a frame, after Update.
        internal static Thread mainThread;
        static MainThreadContext context = new MainThreadContext();

        // What the program hands to the device outside the game: addresses opened, intents, ads and store screens shown.
        public static readonly List<string> reports = new List<string>();
        public static readonly List<string> exceptions = new List<string>();
        public static bool quitRequested;

        public static void Reset(string _prefsFile = null, int _seed = 1)
        {
            foreach (MonoBehaviour _behaviour in behaviours) _behaviour.destroyed = true;
            behaviours.Clear();
            coroutines.Clear();
            keysDown.Clear();
            reports.Clear();
            exceptions.Clear();
            quitRequested = false;
            time = fixedTime = 0;
            frame = 0;
            mainThread = Thread.CurrentThread;
            context = new MainThreadContext();
            Random.generator = new System.Random(_seed);
            PlayerPrefs.Load(_prefsFile);
            foreach (Action _reset in resets) _reset();
        }

        public static void PressKey(KeyCode _key) => keysDown.Add(_key);

        public static void SendFocus(bool _hasFocus) => Broadcast("OnApplicationFocus", _hasFocus);

        public static void Run(float _seconds)
        {
            for (int _i = 0; _i < Math.Round(_seconds / frameTime) && !quitRequested; _i++) Frame();
        }

        // One frame: Start for new scripts, FixedUpdate in fixed steps, Update, then the coroutines.
        public static void Frame()
        {
            frame++;
            // Game time advances by exactly frameTime each frame, so Time.deltaTime is constant.
            // In Unity it is the measured length of the frame.
            time += frameTime;
            SynchronizationContext _previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            Broadcast("Start");
            for (; fixedTime + Time.fixedDeltaTime <= time; fixedTime += Time.fixedDeltaTime) Broadcast("FixedUpdate");
            Broadcast("Update");
            context.RunPosted();
            foreach (Coroutine _coroutine in coroutines.ToArray())
            {
                if (!_coroutine.done && _coroutine.lastFrame != frame && IsReady(_coroutine)) Advance(_coroutine);
            }
            coroutines.RemoveAll(_c => _c.done);
            keysDown.Clear();
            SynchronizationContext.SetSynchronizationContext(_previous);
        }

        class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));

            internal void RunPosted()
            {
                while (posted.TryDequeue(out (SendOrPostCallback callback, object state) _work)) _work.callback(_work.state);
            }
        }

        static void Broadcast(string _message, params object[] _args)
        {
            foreach (MonoBehaviour _behaviour in behaviours.ToArray())
            {
                if (_behaviour.destroyed || !_behaviour.enabled || !_behaviour.gameObject.activeInHierarchy) continue;
                if (_message == "Start")
                {
                    if (_behaviour.started) continue;
                    _behaviour.started = true;
                }
                _behaviour.Send(_message, _args);
            }
        }

        internal static MethodInfo FindMessage(Type _type, string _message)
        {
            if (!messages.TryGetValue((_type, _message), out MethodInfo _method))
            {
                _method = _type.GetMethod(_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(_type, _message)] = _method;
            }
            return _method;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            Coroutine _coroutine = new Coroutine { owner = _owner, routine = _routine };
            coroutines.Add(_coroutine);
            Advance(_coroutine);
            return _coroutine;
        }

        static bool IsReady(Coroutine _coroutine)
        {
            if (_coroutine.owner.destroyed || !_coroutine.owner.gameObject.activeInHierarchy)
            {
                _coroutine.done = true;
                return false;
            }
            if (_coroutine.waitingOn is WaitForSeconds) return time >= _coroutine.resumeAt - 1e-4f;
            if (_coroutine.waitingOn is Coroutine _inner) return _inner.done;
            // Any other yielded value, an IEnumerator included, resumes on the next frame. Unity
            // runs a yielded IEnumerator as a nested coroutine before resuming.
            return true;
        }

        static void Advance(Coroutine _coroutine)
        {
            _coroutine.lastFrame = frame;
            try
            {
                if (!_coroutine.routine.MoveNext())
                {
                    _coroutine.done = true;
                    return;
                }
                _coroutine.waitingOn = _coroutine.routine.Current;
                if (_coroutine.waitingOn is WaitForSeconds _wait) _coroutine.resumeAt = time + _wait.seconds;
            }
            catch (Exception _e)
            {
                _coroutine.done = true;
                LogException(_e);
            }
        }

        internal static void LogException(Exception _e)
        {
            exceptions.Add(_e.ToString());
            Debug.LogError(_e);
        }

        internal static void Report(string _line)
        {
            reports.Add(_line);
            Debug.Log("[host] " + _line);
        }
    }
}
