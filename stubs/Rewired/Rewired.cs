// Stand-in for the Rewired input plug-in: players with named actions, joysticks, connection events; the host drives them.
using System;
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>The input entry point: players by id, connected joysticks, connection events, and the host's hooks.</summary>
    public static class ReInput
    {
        static readonly Dictionary<int, Player> playerList = new Dictionary<int, Player>();
        static readonly List<Joystick> joysticks = new List<Joystick>();
        public static bool isReady => true;
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>Looks up players, making each on its first ask.</summary>
        public sealed class PlayerHelper
        {
            internal PlayerHelper() { }
            public Player GetPlayer(int id)
            {
                if (!playerList.TryGetValue(id, out var p)) playerList[id] = p = new Player();
                return p;
            }
        }

        /// <summary>The connected controllers.</summary>
        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }
            public IList<Joystick> Joysticks => joysticks.AsReadOnly();
        }

        public static void PressButton(int player, string action) => players.GetPlayer(player).Set(action, 1f);
        public static void ReleaseButton(int player, string action) => players.GetPlayer(player).Set(action, 0f);
        public static void SetAxis(int player, string action, float value) => players.GetPlayer(player).Set(action, value);

        public static void ConnectJoystick(int id)
        {
            if (joysticks.Exists(j => j.id == id)) return;
            joysticks.Add(new Joystick(id));
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(id));
        }

        public static void DisconnectJoystick(int id)
        {
            if (joysticks.RemoveAll(j => j.id == id) == 0) return;
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(id));
        }

        internal static void Reset()
        {
            playerList.Clear();
            joysticks.Clear();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }
    }

    /// <summary>One player's actions: each has a value; non-zero counts as pressed.</summary>
    public class Player
    {
        class State { public float value; public int downFrame = -1, upFrame = -1; }
        readonly Dictionary<string, State> actions = new Dictionary<string, State>();

        // Down and up hold in the frame after the change: the frame counter goes up at the start of each step.
        internal void Set(string name, float value)
        {
            if (!actions.TryGetValue(name, out var a)) actions[name] = a = new State();
            if (a.value == 0f && value != 0f) a.downFrame = UnityEngine.Time.frameCount + 1;
            if (a.value != 0f && value == 0f) a.upFrame = UnityEngine.Time.frameCount + 1;
            a.value = value;
        }

        State Get(string name) => actions.TryGetValue(name, out var a) ? a : null;
        public bool GetButtonDown(string actionName) => Get(actionName)?.downFrame == UnityEngine.Time.frameCount;
        public bool GetButtonUp(string actionName) => Get(actionName)?.upFrame == UnityEngine.Time.frameCount;
        public float GetAxis(string actionName) => Get(actionName)?.value ?? 0f;
    }

    /// <summary>A connected joystick.</summary>
    public class Joystick
    {
        internal Joystick(int id) { this.id = id; }
        public int id { get; }
    }

    /// <summary>Tells which controller was connected or disconnected.</summary>
    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(int controllerId) { this.controllerId = controllerId; }
        public int controllerId { get; }
    }
}
