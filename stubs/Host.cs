// Stand-in for the script host's own side, shared by the example program and the tests: it creates the
// scripts of an assembly, runs frames, raises KeyDown, disposes scripts, and holds what the game would
// show (vehicles, blips, this frame's help text and markers, notifications).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace GTA
{
    public static class Host
    {
        static readonly Dictionary<Keys, Control> frontendControls = new Dictionary<Keys, Control>
        {
            { Keys.Up, Control.FrontendUp }, { Keys.Down, Control.FrontendDown }, { Keys.Left, Control.FrontendLeft },
            { Keys.Right, Control.FrontendRight }, { Keys.Return, Control.FrontendAccept }, { Keys.Back, Control.FrontendCancel },
        };

        public static List<Vehicle> Vehicles { get; } = new List<Vehicle>();
        public static List<Blip> Blips { get; } = new List<Blip>();
        public static List<string> Markers { get; } = new List<string>();
        public static List<string> Notifications { get; } = new List<string>();
        public static string HelpText { get; internal set; }

        // The frontend control pressed for the coming frame, which menus read.
        internal static Control? Pressed;

        /// <summary>An empty world with the player on foot at the origin.</summary>
        public static void NewWorld()
        {
            Vehicles.Clear();
            Blips.Clear();
            Markers.Clear();
            Notifications.Clear();
            HelpText = null;
            Pressed = null;
            Game.Player = new Player();
        }

        /// <summary>Creates every non-abstract Script class of the assembly, as the host does when it loads it.</summary>
        public static List<Script> Load(Assembly assembly) =>
            assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract)
                .Select(t => (Script)Activator.CreateInstance(t, true)).ToList();

        /// <summary>One frame: Tick on every script; help text and markers last this frame only.</summary>
        public static void Frame(IEnumerable<Script> scripts)
        {
            HelpText = null;
            Markers.Clear();
            foreach (var script in scripts) script.RaiseTick();
            Pressed = null;
        }

        /// <summary>KeyDown on every script; a menu key also presses its frontend control for the next frame.</summary>
        public static void KeyDown(IEnumerable<Script> scripts, Keys key)
        {
            Control control;
            if (frontendControls.TryGetValue(key, out control)) Pressed = control;
            foreach (var script in scripts) script.RaiseKeyDown(key);
        }

        public static void Dispose(Script script) => script.Abort();
    }
}
