// Stand-in for the game and its script host API (namespaces GTA, GTA.Math, GTA.Native): not the real
// thing, only the members that WorkingAvenger calls, over an in-memory world of the player's ped,
// vehicles and blips. No map (the ground is flat, at height 0), no physics, no drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero => new Vector3();

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", X, Y, Z);
    }
}

namespace GTA.Native
{
    // The names with a leading underscore are older names of the same natives.
    public enum Hash
    {
        /// <summary>
        /// These members count up from zero here, while in the game API each one's value is the
        /// native's hash.
        /// </summary>
        SET_VEHICLE_MOD_KIT, BEGIN_TEXT_COMMAND_DISPLAY_HELP, ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, END_TEXT_COMMAND_DISPLAY_HELP,
        _SET_TEXT_COMPONENT_FORMAT = BEGIN_TEXT_COMMAND_DISPLAY_HELP,
        _ADD_TEXT_COMPONENT_STRING = ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        _DISPLAY_HELP_TEXT_FROM_STRING_LABEL = END_TEXT_COMMAND_DISPLAY_HELP,
    }

    public class InputArgument
    {
        internal readonly object Value;

        InputArgument(object value) { Value = value; }

        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
    }

    public static class Function
    {
        static string helpText;

        /// <summary>
        /// Only these natives do anything here, and any other hash is ignored; the game runs the
        /// native for every hash.
        /// </summary>
        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            switch (hash)
            {
                case Hash.SET_VEHICLE_MOD_KIT:
                    foreach (var vehicle in Host.Vehicles.Where(v => v.Handle == (int)arguments[0].Value)) vehicle.HasModKit = true;
                    break;
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP: helpText = ""; break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME: helpText += (string)arguments[0].Value; break;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP: Host.HelpText = helpText; break;
            }
        }
    }
}

namespace GTA
{
    public enum BlipSprite { PlaneDrop = 1 }
    public enum BlipColor { Blue = 1 }
    public enum MarkerType { VerticalCylinder = 1 }
    public enum VehicleHash { Avenger = 1, Adder, Kuruma }
    public enum VehicleMod { Roof = 1, Livery }
    public enum VehicleColor { MatteBlack = 1 }
    public enum VehicleDoor { Trunk = 1 }
    public enum VehicleSeat { Driver = 1 }
    public enum Control { FrontendUp = 1, FrontendDown, FrontendLeft, FrontendRight, FrontendAccept, FrontendCancel }

    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        public int Interval { get; set; }

        // Nothing moves between frames here, so there is nothing to wait for.
        public static void Wait(int ms) { }

        protected virtual void Dispose(bool disposing) { }

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        internal void RaiseKeyDown(Keys key) => KeyDown?.Invoke(this, new KeyEventArgs(key));
        internal void Abort() => Dispose(true);
    }

    /// <summary>A settings file in INI form, read and written at the path given; numbers in the invariant culture.</summary>
    public class ScriptSettings
    {
        readonly string path;
        readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

        ScriptSettings(string path) { this.path = path; }

        public static ScriptSettings Load(string path)
        {
            var settings = new ScriptSettings(path);
            string section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()) : new string[0])
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (equals > 0) settings.SetValue(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            Dictionary<string, string> keys;
            string text;
            if (!sections.TryGetValue(section, out keys) || !keys.TryGetValue(name, out text)) return defaultvalue;
            try
            {
                if (typeof(T) != typeof(Vector3)) return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                var parts = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 3 ? (T)(object)new Vector3(parts[0], parts[1], parts[2]) : defaultvalue;
            }
            catch (FormatException) { return defaultvalue; }
            catch (OverflowException) { return defaultvalue; }
        }

        public void SetValue<T>(string section, string name, T value)
        {
            if (!sections.ContainsKey(section)) sections[section] = new Dictionary<string, string>();
            sections[section][name] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void Save() => File.WriteAllLines(path, sections.SelectMany(s => new[] { "[" + s.Key + "]" }.Concat(s.Value.Select(k => k.Key + "=" + k.Value))));
    }

    public static class Game
    {
        public static Player Player { get; internal set; } = new Player();
    }

    public class Player
    {
        public Ped Character { get; } = new Ped(true);
    }

    public class Ped
    {
        Vector3 position;
        VehicleSeat seat;

        internal Ped(bool isPlayer) { IsPlayer = isPlayer; }

        public bool IsPlayer { get; }

        public Vehicle CurrentVehicle { get; private set; }

        // In a vehicle the ped is where the vehicle is; placing it anywhere takes it out, on foot.
        public Vector3 Position
        {
            get { return CurrentVehicle != null ? CurrentVehicle.Position : position; }
            set { CurrentVehicle = null; position = value; }
        }

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            CurrentVehicle = vehicle;
            this.seat = seat;
        }

        internal bool IsOn(Vehicle vehicle, VehicleSeat seat) => CurrentVehicle == vehicle && this.seat == seat;

        // The world holds no ped but the player's, so a ped that is not the player has nothing to remove.
        public void Delete() { }
    }

    public struct Model
    {
        public Model(int hash) { Hash = hash; }

        public int Hash { get; }

        public static implicit operator Model(VehicleHash hash) => new Model((int)hash);

        public override string ToString() => ((VehicleHash)Hash).ToString();
    }

    public class Vehicle
    {
        static int lastHandle;
        readonly Dictionary<VehicleMod, int> mods = new Dictionary<VehicleMod, int>();
        readonly HashSet<VehicleDoor> openDoors = new HashSet<VehicleDoor>();
        internal bool HasModKit;

        internal Vehicle(Model model, Vector3 position)
        {
            Model = model;
            Position = position;
            Handle = ++lastHandle;
            IsDriveable = true;
        }

        public int Handle { get; }
        public Model Model { get; }
        public Vector3 Position { get; set; }
        public bool FreezePosition { get; set; }
        /// <summary>
        /// Here this only tells whether the vehicle is still in Host.Vehicles; in the game it tells
        /// whether the entity is not dead.
        /// </summary>
        public bool IsAlive => Host.Vehicles.Contains(this);
        public bool IsDriveable { get; set; }
        public VehicleColor PrimaryColor { get; set; }

        /// <summary>
        /// The loose and instantly arguments are ignored here, where a door is only open or shut.
        /// </summary>
        public void OpenDoor(VehicleDoor door, bool loose, bool instantly) => openDoors.Add(door);
        public void CloseDoor(VehicleDoor door, bool instantly) => openDoors.Remove(door);
        public bool IsDoorOpen(VehicleDoor door) => openDoors.Contains(door);

        // As in the game, a mod only takes once SET_VEHICLE_MOD_KIT was called for the vehicle.
        public void SetMod(VehicleMod mod, int index, bool variations)
        {
            if (HasModKit) mods[mod] = index;
        }

        public int GetMod(VehicleMod mod)
        {
            int index;
            return mods.TryGetValue(mod, out index) ? index : -1;
        }

        // An empty seat gives a ped that is not the player, never null.
        public Ped GetPedOnSeat(VehicleSeat seat) => Game.Player.Character.IsOn(this, seat) ? Game.Player.Character : new Ped(false);

        // Vehicles here all face north, so the offset is added as it is.
        public Vector3 GetOffsetInWorldCoords(Vector3 offset) => Position + offset;

        public void PlaceOnGround() => Position = new Vector3(Position.X, Position.Y, 0);

        public void Delete()
        {
            if (Host.Vehicles.Remove(this) && Game.Player.Character.CurrentVehicle == this) Game.Player.Character.Position = Position;
        }
    }

    public class Blip
    {
        public Vector3 Position { get; set; }
        public BlipSprite Sprite { get; set; }
        public string Name { get; set; }
        public BlipColor Color { get; set; }
        public bool IsShortRange { get; set; }

        public void Remove() => Host.Blips.Remove(this);
    }

    public static class World
    {
        public static Blip CreateBlip(Vector3 position)
        {
            var blip = new Blip { Position = position };
            Host.Blips.Add(blip);
            return blip;
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position)
        {
            var vehicle = new Vehicle(model, position);
            Host.Vehicles.Add(vehicle);
            return vehicle;
        }

        public static float GetDistance(Vector3 a, Vector3 b) =>
            (float)System.Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));

        /// <summary>
        /// Direction, rotation and scale are ignored; only colour name, type and position are
        /// recorded for the current frame.
        /// </summary>
        public static void DrawMarker(MarkerType type, Vector3 position, Vector3 direction, Vector3 rotation, Vector3 scale, Color color) =>
            Host.Markers.Add(color.Name + " " + type + " at " + position);
    }

    public static class UI
    {
        /// <summary>
        /// The game shows the notification on screen and writes nothing to the console, which this
        /// stub does.
        /// </summary>
        public static void Notify(string message)
        {
            Host.Notifications.Add(message);
            Console.WriteLine("Notification: " + message);
        }
    }
}
