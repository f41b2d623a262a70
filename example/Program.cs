// The example program: does the game's script host part for the WorkingAvenger scripts, on the
// stand-ins in stubs/, acting on commands read from standard input (README.md lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using WorkingAvenger;

/// <summary>
/// Runs the WorkingAvenger scripts against the in-memory world as a command loop. Main loads every
/// script class of the assembly through Host, then reads standard input until it ends. "show"
/// prints the world and runs no frame. Every other command goes to Act, which changes the world or
/// presses a key, then steps all scripts with Host.Frame. An error comes back as text, is printed,
/// and the loop goes on; once input ends, each script is disposed.
/// </summary>
static class Program
{
    static void Main()
    {
        // The output folder stands for the game's folder: the build lays scripts/WorkingAvenger/Avenger.ini there.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        var scripts = Host.Load(typeof(AvengerScript).Assembly);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces and tabs count as one separator, so "at  1 2 3" splits into four
            // words.
            var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "show")
            {
                Show();
                continue;
            }
            var error = Act(words, scripts);
            if (error != null) Console.WriteLine(error);
        }
        foreach (var script in scripts) Host.Dispose(script);
    }

    // Acts on one command and runs the frames that follow it; gives what went wrong, or null.
    static string Act(string[] words, List<Script> scripts)
    {
        var player = Game.Player.Character;
        var argument = words.Length > 1 ? words[1] : null;
        // Every word after the command becomes a float, or NaN if it doesn't parse; "at 1 2 3"
        // gives { 1, 2, 3 }.
        var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        // A position exists only for exactly three numbers: "at 1 2" or "at 1 2 x" gives null.
        var position = numbers.Length == 3 && !numbers.Any(float.IsNaN) ? new Vector3(numbers[0], numbers[1], numbers[2]) : (Vector3?)null;
        int frames = 1;
        switch (words[0])
        {
            case "tick":
                // With no argument one frame runs; "tick 5" runs five, and "tick -2" parses but
                // runs none.
                if (argument != null && !int.TryParse(argument, out frames)) return "not a number of frames: " + argument;
                break;
            case "key":
                // Enum.TryParse also accepts numeric strings such as "5000", which IsDefined then
                // rejects; a missing argument fails the parse.
                if (!Enum.TryParse(argument, true, out Keys key) || !Enum.IsDefined(typeof(Keys), key)) return "unknown key: " + argument;
                Host.KeyDown(scripts, key);
                break;
            case "at":
                if (position == null) return "usage: at X Y Z";
                player.Position = position.Value;
                break;
            case "car":
                if (!Enum.TryParse(argument, true, out VehicleHash model) || !Enum.IsDefined(typeof(VehicleHash), model)) return "unknown model: " + argument;
                player.SetIntoVehicle(World.CreateVehicle(model, player.Position), VehicleSeat.Driver);
                break;
            case "getin":
                // Only vehicles strictly under 10 units away count; OrderBy is stable, so among
                // equal distances the first in Host.Vehicles wins.
                var nearest = Host.Vehicles.Where(v => World.GetDistance(v.Position, player.Position) < 10f)
                    .OrderBy(v => World.GetDistance(v.Position, player.Position)).FirstOrDefault();
                if (nearest == null) return "no vehicle within 10 units";
                player.SetIntoVehicle(nearest, VehicleSeat.Driver);
                break;
            case "getout":
                // The getter gives the vehicle's position while seated, and the setter clears
                // CurrentVehicle, so the player steps out where the vehicle is.
                player.Position = player.Position;
                break;
            case "fly":
                if (position == null) return "usage: fly X Y Z";
                if (player.CurrentVehicle == null) return "not in a vehicle";
                // The player's position is read from the vehicle, so the player moves with it and
                // stays seated.
                player.CurrentVehicle.Position = position.Value;
                break;
            default:
                return "unknown command: " + words[0];
        }
        // A key command also gets its frames here, and the frontend control it pressed is read in
        // the first of them.
        for (int i = 0; i < frames; i++) Host.Frame(scripts);
        return null;
    }

    static void Show()
    {
        var player = Game.Player.Character;
        Console.WriteLine("player at " + player.Position + (player.CurrentVehicle == null ? ", on foot" : ", driving " + player.CurrentVehicle.Model + " #" + player.CurrentVehicle.Handle));
        foreach (var v in Host.Vehicles)
            Console.WriteLine("vehicle " + v.Model + " #" + v.Handle + " at " + v.Position + (v.FreezePosition ? ", frozen" : ", not frozen")
                + ", cargo door " + (v.IsDoorOpen(VehicleDoor.Trunk) ? "open" : "shut") + ", roof " + v.GetMod(VehicleMod.Roof)
                + ", livery " + v.GetMod(VehicleMod.Livery) + ", colour " + v.PrimaryColor);
        foreach (var blip in Host.Blips) Console.WriteLine("blip " + blip.Name + " at " + blip.Position);
        Console.WriteLine("help text: " + (Host.HelpText ?? "none"));
        foreach (var marker in Host.Markers) Console.WriteLine("marker: " + marker);
    }
}
