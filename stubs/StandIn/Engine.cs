// Stand-in for Unity's engine (host side), written for this project: the player loop. A frame runs, in Unity's
// order: input, Start of new behaviours, FixedUpdate steps (0.02 s of game time each) with WaitForFixedUpdate,
// trigger physics, Update, Invoke calls and coroutines, animators and particle systems (animation events),
// LateUpdate, WaitForEndOfFrame, then the Destroy queue.
using System;
using System.IO;
using UnityEngine;

namespace StandIn
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        public static bool QuitRequested { get; internal set; }

        /// <summary>True between the host's `pause` and `resume`: frames do nothing but let real time pass.</summary>
        public static bool Paused { get; private set; }

        /// <summary>True from LoadScene until the first frame has raised RemoteSettings.Updated.</summary>
        private static bool remoteSettingsPending;

        #region Scene

        /// <summary>Destroys every object (no messages), clears coroutines/invokes, Time back to 0, Input cleared,
        /// PlayerPrefs reloaded from its file, the plug-in stand-ins (store, ads, haptics, audio) back to new. For
        /// tests.</summary>
        public static void Reset()
        {
            Runtime.Clear();
            Scheduler.Clear();
            Triggers.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            RemoteSettings.Reset();
            UnityEngine.Purchasing.StandInStore.Reset();
            Heyzap.HZIncentivizedAd.Reset();
            Heyzap.HZInterstitialAd.Reset();
            MoreMountains.NiceVibrations.MMVibrationManager.Reset();
            AudioController.Reset();
            UnityEngine.EventSystems.EventSystem.PointerOverUI = false;
            remoteSettingsPending = false;
            QuitRequested = false;
            Paused = false;
        }

        /// <summary>Runs _build with Awake deferred (like Unity deserialising a scene), then fills unset serialized
        /// references with placeholders, then Awake+OnEnable of every active behaviour (execution order, then
        /// creation order).</summary>
        public static void LoadScene(Action _build)
        {
            if (Runtime.Building)
            {
                throw new InvalidOperationException("LoadScene is already running.");
            }
            Runtime.BuildList = new System.Collections.Generic.List<Component>();
            Runtime.Building = true;
            try
            {
                _build?.Invoke();
                for (int i = 0; i < Runtime.BuildList.Count; i++)
                {
                    if (Runtime.BuildList[i] is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        Placeholders.Fill(mb);
                    }
                }
            }
            finally
            {
                Runtime.Building = false;
            }
            remoteSettingsPending = true;
            var built = Runtime.BuildList;
            Runtime.BuildList = new System.Collections.Generic.List<Component>();
            built.Sort(Runtime.Compare);
            foreach (Component c in built)
            {
                if (c is MonoBehaviour mb)
                {
                    Runtime.Sync(mb);
                }
            }
        }

        /// <summary>The named serialized fields of _component stay null: an optional reference the game tests
        /// against null (a debug prefab, an override) gets no placeholder; one already made is removed.</summary>
        public static void KeepNull(Component _component, params string[] _fields)
        {
            Placeholders.KeepNull(_component, _fields);
        }

        /// <summary>Unity's Script Execution Order setting (lower runs first; default 0).</summary>
        public static void SetExecutionOrder(Type _type, int _order)
        {
            Runtime.SetExecutionOrder(_type, _order);
        }

        #endregion

        #region Frames

        /// <summary>One frame of _dt seconds of unscaled time.</summary>
        public static void Step(float _dt = FrameTime)
        {
            Time.BeginFrame(_dt, Paused);
            if (Paused)
            {
                return;
            }
            Input.BeginFrame();
            Runtime.RunPendingStarts();

            int steps = 0;
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-7 && steps < 50)
            {
                steps++;
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                try
                {
                    Scheduler.FixedSteps++;
                    Runtime.CallAll(m => m.FixedUpdate);
                    Scheduler.FixedPass();
                }
                finally
                {
                    Time.s_InFixed = false;
                }
            }
            if (steps == 50)
            {
                Time.s_FixedTime = Time.s_Time;
            }
            if (Time.timeScale > 0f)
            {
                Triggers.Step();
            }

            Runtime.RunPendingStarts();
            if (remoteSettingsPending)
            {
                // Unity's remote config service delivers its values once, after the scene has started.
                remoteSettingsPending = false;
                RemoteSettings.ForceUpdate();
            }
            Runtime.CallAll(m => m.Update);
            Scheduler.InvokePass();
            Scheduler.UpdatePass();
            foreach (Animator animator in Runtime.Animators.ToArray())
            {
                animator.StandInStep();
            }
            foreach (ParticleSystem particles in Runtime.Particles.ToArray())
            {
                particles.StandInStep();
            }
            Runtime.CallAll(m => m.LateUpdate);
            Scheduler.EndOfFramePass();
            Runtime.ProcessDestroyQueue();
            Runtime.Compact();
        }

        /// <summary>Frames at 60 per second for _seconds of (unscaled) game time.</summary>
        public static void Run(float _seconds)
        {
            int frames = (int)Math.Round(_seconds / FrameTime);
            if (frames == 0 && _seconds > 0f)
            {
                frames = 1;
            }
            for (int i = 0; i < frames; i++)
            {
                Step(FrameTime);
            }
        }

        #endregion

        #region Application messages

        /// <summary>The app goes to the background: OnApplicationFocus(false), OnApplicationPause(true).</summary>
        public static void Pause()
        {
            if (Paused)
            {
                return;
            }
            Runtime.Broadcast(m => m.OnApplicationFocus, false);
            Runtime.Broadcast(m => m.OnApplicationPause, true);
            Paused = true;
        }

        /// <summary>The app comes back: OnApplicationPause(false), OnApplicationFocus(true).</summary>
        public static void Resume()
        {
            if (!Paused)
            {
                return;
            }
            Paused = false;
            Runtime.Broadcast(m => m.OnApplicationPause, false);
            Runtime.Broadcast(m => m.OnApplicationFocus, true);
        }

        /// <summary>OnApplicationQuit to every behaviour, once; then QuitRequested is true.</summary>
        public static void Quit()
        {
            if (QuitRequested)
            {
                return;
            }
            QuitRequested = true;
            Runtime.Broadcast(m => m.OnApplicationQuit);
        }

        #endregion

        #region Console

        /// <summary>One typed command; returns what it printed (its own replies and the log lines it caused).</summary>
        public static string Command(string _line)
        {
            Log.BeginCapture();
            try
            {
                Commands.Run(_line ?? "");
            }
            catch (Exception e)
            {
                Log.Print("error: " + e.Message);
            }
            return Log.EndCapture();
        }

        /// <summary>The player loop for play/: reads commands line by line until end of input or `quit`.</summary>
        public static void RunConsole(TextReader _in)
        {
            string line;
            while (!QuitRequested && (line = _in.ReadLine()) != null)
            {
                Command(line);
            }
        }

        #endregion
    }
}
