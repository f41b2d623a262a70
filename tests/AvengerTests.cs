/*
 * Checks the Avenger scripts end to end against the in-memory world. Start copies the built
 * Avenger.ini into a fresh temporary folder, can overwrite it with its own [Setup] lines, clears
 * the world and loads the scripts. Each test then advances the game with Frames, Press and MoveTo.
 * It asserts on Host's vehicles, blips, markers, help text and notifications, on the ini file
 * re-read from disk, on the captured console output and on AvengerScript's fields. The helpers
 * Fly, OpenCargoDoor and CarryCarInside build on one another, so longer tests start from an
 * Avenger in the air or a car already carried inside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using Xunit;

// The tests share the stand-in's one world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorkingAvenger.Tests
{
    /// <summary>
    /// Each test creates the scripts as the host does, in a fresh world and folder, and drives them
    /// only through frames, keys and the menu controls.
    /// </summary>
    public class AvengerTests
    {
        /// <summary>
        /// Relative to the current directory, which Start points at the test's own folder.
        /// </summary>
        const string IniPath = "scripts/WorkingAvenger/Avenger.ini";
        /// <summary>
        /// Tests that call Start without setup rely on the copied Avenger.ini placing the spawn
        /// point here, and the reset point restores it.
        /// </summary>
        static readonly Vector3 Spawn = new Vector3(-1857.09f, -3134.29f, 15.59f);
        /// <summary>
        /// Equals (-1827.09, -3134.29, 55.59): 50 units from Spawn, near enough to keep the Avenger
        /// spawned.
        /// </summary>
        static readonly Vector3 Parked = Spawn + new Vector3(30, 0, 40);
        /// <summary>
        /// Where the player lands inside; the cargo bay spot AvengerSaveStore uses is 6 units away
        /// in Y, hence the 10-unit check on the stored car.
        /// </summary>
        static readonly Vector3 Exit = new Vector3(509.432f, 4750.9f, -70f);
        static readonly Vector3 ResetPos = new Vector3(-1677.84f, -3103.36f, 12.6f);
        /// <summary>
        /// Catches the menus the stub prints, so tests can assert on them.
        /// </summary>
        readonly StringWriter output = new StringWriter();
        List<GTA.Script> scripts;

        Ped Player => Game.Player.Character;
        AvengerScript Main => scripts.OfType<AvengerScript>().Single();
        IEnumerable<Vehicle> Avengers => Host.Vehicles.Where(v => v.Model.Hash == (int)VehicleHash.Avenger);
        /// <summary>
        /// Re-reads the file each time; a missing key gives NaN, which fails any Near check.
        /// </summary>
        Vector3 SavedSpawn => new Vector3(Setting("X"), Setting("Y"), Setting("Z"));
        Vector3 SavedPosition => ScriptSettings.Load(IniPath).GetValue("Setup", "AvengerPosition", Vector3.Zero);

        void Start(string setup = null)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "scripts", "WorkingAvenger"));
            // The ini is copied from the test's output folder before the current directory
            // changes.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IniPath), Path.Combine(folder, IniPath));
            Environment.CurrentDirectory = folder;
            // The setup text replaces the whole copied file, so keys it leaves out fall back to
            // the script's defaults.
            if (setup != null) File.WriteAllText(IniPath, "[Setup]\n" + setup);
            Console.SetOut(output);
            // The world is cleared before the scripts load, since the blip a script creates on
            // load is checked before any frame runs.
            Host.NewWorld();
            scripts = Host.Load(typeof(AvengerScript).Assembly);
        }

        static float Setting(string key) => ScriptSettings.Load(IniPath).GetValue("Setup", key, float.NaN);

        static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True(World.GetDistance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);

        /// <summary>
        /// The stub's GetMod gives -1 for a mod never set.
        /// </summary>
        static int[] RoofAndLivery(Vehicle vehicle) => new[] { vehicle.GetMod(VehicleMod.Roof), vehicle.GetMod(VehicleMod.Livery) };

        void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++) Host.Frame(scripts);
        }

        /// <summary>
        /// Each key gets a frame of its own, because Host.Frame clears the pressed frontend control
        /// at its end and the menu reads it during that frame.
        /// </summary>
        void Press(params Keys[] keys)
        {
            foreach (var key in keys)
            {
                Host.KeyDown(scripts, key);
                Frames();
            }
        }

        /// <summary>
        /// Setting Position also takes the player out of any vehicle before the frame runs.
        /// </summary>
        void MoveTo(Vector3 position)
        {
            Player.Position = position;
            Frames();
        }

        // The player walks up to the spawn point, which brings the Avenger, and takes its seat.
        Vehicle Fly()
        {
            MoveTo(Spawn);
            var avenger = Avengers.Single();
            Player.SetIntoVehicle(avenger, VehicleSeat.Driver);
            return avenger;
        }

        // Flies the Avenger to Parked, opens its cargo door through the menu and gets out beside it.
        void OpenCargoDoor()
        {
            var avenger = Fly();
            avenger.Position = Parked;
            // The first two Returns go two menus deep and the third opens the cargo door, as
            // OptionsOpenAndShutTheCargoDoorAndToggleAutoPilot checks. The three Backs climb out
            // and close the menu.
            Press(Keys.H, Keys.Return, Keys.Return, Keys.Return, Keys.Back, Keys.Back, Keys.Back);
            MoveTo(Parked);
        }

        // Drives a car with roof mod 2 in through the open cargo door.
        Vehicle CarryCarInside()
        {
            OpenCargoDoor();
            var car = World.CreateVehicle(VehicleHash.Kuruma, Parked + new Vector3(3, 0, 0));
            // Without the mod kit the stub ignores SetMod and the roof would stay at -1.
            Function.Call(Hash.SET_VEHICLE_MOD_KIT, car.Handle, 0);
            car.SetMod(VehicleMod.Roof, 2, true);
            Player.SetIntoVehicle(car, VehicleSeat.Driver);
            Press(Keys.H);
            return car;
        }

        [Fact]
        public void LoadsTheSettingsAndHoldsTheBlipAtTheSpawnPoint()
        {
            Start("X=10\nY=20\nZ=30\nAvengerPosition=1, 2, 3\nLivery=4\nWeapons=1\n");
            Assert.Equal(new[] { 10f, 20f, 30f, 4, 1 }, new[] { Main.X, Main.Y, Main.Z, Main.Livery, Main.Weapons });
            Near(new Vector3(1, 2, 3), Main.AvengerPosSave);
            var blip = Main.AvengerBlip;
            Assert.Equal(new object[] { "Personal Avenger", BlipSprite.PlaneDrop, BlipColor.Blue, true },
                new object[] { blip.Name, blip.Sprite, blip.Color, blip.IsShortRange });
            // Moving the blip away shows that one frame puts it back on the saved spawn point (10,
            // 20, 30).
            blip.Position = Vector3.Zero;
            Frames();
            Near(new Vector3(10, 20, 30), blip.Position);
        }

        [Fact]
        public void SpawnsTheAvengerNearItsSpotAndDeletesItFarAway()
        {
            Start("X=-1857.09\nY=-3134.29\nZ=15.59\nLivery=7\nWeapons=1\n");
            MoveTo(Spawn + new Vector3(50, 0, 0));
            var avenger = Avengers.Single();
            Near(Spawn, avenger.Position);
            Assert.Equal(VehicleColor.MatteBlack, avenger.PrimaryColor);
            Assert.Equal(new[] { 1, 7 }, RoofAndLivery(avenger));
            // 400 units away the Avenger is deleted, and coming back within 50 spawns a new one.
            MoveTo(Spawn + new Vector3(400, 0, 0));
            Assert.Empty(Avengers);
            MoveTo(Spawn + new Vector3(50, 0, 0));
            Assert.Single(Avengers);
        }

        [Fact]
        public void SpawnsOnceAnApproachAndAgainOnlyAfterLeavingPast101()
        {
            Start();
            // 100.5 units out is too far to spawn it.
            MoveTo(Spawn + new Vector3(100.5f, 0, 0));
            Assert.Empty(Avengers);
            var avenger = Fly();
            Frames(3);
            Assert.Single(Avengers);
            avenger.Position = Spawn + new Vector3(1000, 0, 0);
            // The flown Avenger is far away and gets deleted. Coming within 99 units spawns
            // nothing until the player has been past 101, at 102 here.
            MoveTo(Spawn + new Vector3(100.5f, 0, 0));
            Assert.Empty(Avengers);
            MoveTo(Spawn + new Vector3(99, 0, 0));
            Assert.Empty(Avengers);
            MoveTo(Spawn + new Vector3(102, 0, 0));
            MoveTo(Spawn + new Vector3(99, 0, 0));
            Assert.Single(Avengers);
        }

        [Fact]
        public void FSavesTheSpawnPointInFlight()
        {
            Start();
            Fly().Position = Parked;
            // F while flying stores the Avenger's position as the spawn point, in the ini and on
            // the blip.
            Press(Keys.F);
            Near(Parked, SavedSpawn);
            Near(Parked, SavedPosition);
            Near(Parked, Main.AvengerBlip.Position);
        }

        [Fact]
        public void HTogglesTheCommandCenterWhilePiloting()
        {
            Start();
            Fly();
            Press(Keys.H);
            Assert.Contains("[Command Center] Select an Option", output.ToString());
            Press(Keys.Return);
            Assert.Contains("[Command Center] Options\n > Options\n   Customization", output.ToString());
            // Back returns to the top menu and H closes it, so a later Down prints nothing.
            Press(Keys.Back, Keys.H);
            var shown = output.ToString();
            Press(Keys.Down);
            Assert.Equal(shown, output.ToString());
        }

        [Fact]
        public void OptionsOpenAndShutTheCargoDoorAndToggleAutoPilot()
        {
            Start();
            var avenger = Fly();
            Press(Keys.H, Keys.Return, Keys.Return, Keys.Return);
            Assert.True(avenger.IsDoorOpen(VehicleDoor.Trunk));
            Press(Keys.Down, Keys.Return);
            Assert.False(avenger.IsDoorOpen(VehicleDoor.Trunk));
            Press(Keys.Down, Keys.Down, Keys.Return);
            Assert.True(avenger.FreezePosition);
            Press(Keys.Return);
            Assert.False(avenger.FreezePosition);
            Assert.Equal(new[] { "Avenger Auto Pilot On", "Avenger Auto Pilot Off" }, Host.Notifications);
        }

        [Fact]
        public void CustomizationModsTheVehicleAndSavesTheChoice()
        {
            Start();
            var avenger = Fly();
            // Two Rights move the livery list to index 2, and Down, Return applies it.
            Press(Keys.H, Keys.Return, Keys.Down, Keys.Return, Keys.Right, Keys.Right, Keys.Down, Keys.Return);
            Assert.Equal(2, avenger.GetMod(VehicleMod.Livery));
            Assert.Equal(2, Setting("Livery"));
            foreach (var weapons in new[] { -1, 0, 1 })
            {
                // Each Down moves to the next weapons choice and Return applies it, giving roof
                // mods -1, 0 and 1 in turn.
                Press(Keys.Down, Keys.Return);
                Assert.Equal(weapons, avenger.GetMod(VehicleMod.Roof));
                Assert.Equal(weapons, Setting("Weapons"));
            }
            // Out of the Avenger with the menu still open, a choice has no vehicle to act on.
            MoveTo(Spawn + new Vector3(3, 0, 0));
            // Up, Return picks weapons 0 again, but with the player on foot the saved value stays
            // 1.
            Press(Keys.Up, Keys.Return);
            Assert.Equal(1, Setting("Weapons"));
            // Leaving and coming back recreates the Avenger with the saved roof 1 and livery 2.
            MoveTo(Spawn + new Vector3(400, 0, 0));
            MoveTo(Spawn);
            avenger = Avengers.Single();
            Assert.Equal(new[] { 1, 2 }, RoofAndLivery(avenger));
        }

        [Fact]
        public void HAtTheOpenCargoDoorCarriesTheCarInside()
        {
            Start();
            var car = CarryCarInside();
            Assert.DoesNotContain(car, Host.Vehicles);
            Near(Exit, Player.Position);
            // The car and the Avenger are both gone, so the only vehicle is the stored copy.
            var stored = Host.Vehicles.Single();
            Assert.Equal(car.Model, stored.Model);
            Assert.Equal(2, stored.GetMod(VehicleMod.Roof));
            Assert.True(World.GetDistance(Exit, stored.Position) < 10);
            Near(Parked, SavedSpawn);
            Near(Parked, SavedPosition);
        }

        [Fact]
        public void EnterCargoBayTakesThePlayerInsideAndFreezesTheAvenger()
        {
            Start();
            var avenger = Fly();
            avenger.Position = Parked;
            // Two Returns go two menus deep, two Downs reach the enter-cargo-bay item and Return
            // picks it.
            Press(Keys.H, Keys.Return, Keys.Return, Keys.Down, Keys.Down, Keys.Return);
            Assert.True(avenger.FreezePosition);
            Near(Parked, Main.AvengerPos);
            Near(Exit, Player.Position);
            // Entering deletes the Avenger, so no vehicle is left.
            Assert.Empty(Host.Vehicles);
            // Leaving makes the spot the Avenger is recreated at the spawn point.
            Press(Keys.H);
            Near(Parked, Main.AvengerSpawn);
            Near(Parked, Main.AvengerBlip.Position);
        }

        [Fact]
        public void EDrivesTheStoredCarOutBesideANewAvenger()
        {
            Start();
            CarryCarInside();
            var stored = Host.Vehicles.Single();
            Player.SetIntoVehicle(stored, VehicleSeat.Driver);
            Frames();
            Assert.Equal("Press E to Use Vehicle, Press Q to Remove Vehicle", Host.HelpText);
            Press(Keys.E);
            // The extra frames let the script bring the Avenger back and drive the car out.
            Frames(3);
            var avenger = Avengers.Single();
            Near(Parked, avenger.Position);
            Assert.False(avenger.FreezePosition);
            Assert.Equal(new[] { 0, 0 }, RoofAndLivery(avenger));
            Assert.Same(stored, Player.CurrentVehicle);
            // The car comes out 25 units north of Parked, placed on the flat ground at height 0.
            Near(new Vector3(Parked.X, Parked.Y + 25, 0), stored.Position);
            Near(Parked, SavedSpawn);
            Assert.Null(Host.HelpText);
        }

        [Fact]
        public void QRemovesTheStoredCar()
        {
            Start();
            CarryCarInside();
            Player.SetIntoVehicle(Host.Vehicles.Single(), VehicleSeat.Driver);
            Press(Keys.Q);
            Assert.Empty(Host.Vehicles);
            Assert.Null(Host.HelpText);
            // Once the car is removed, E finds nothing to bring out.
            Press(Keys.E);
            Assert.Empty(Host.Vehicles);
        }

        [Fact]
        public void HAtTheOpenCargoDoorOnFootEntersWithNothingStored()
        {
            Start();
            OpenCargoDoor();
            Press(Keys.H);
            Near(Exit, Player.Position);
            Near(Parked, SavedSpawn);
            Assert.Empty(Host.Vehicles);
        }

        [Fact]
        public void HAtTheExitLeavesAsThePilotAndDiscardsTheStoredCar()
        {
            Start();
            CarryCarInside();
            Press(Keys.H);
            var avenger = Avengers.Single();
            Assert.Single(Host.Vehicles);
            Near(Parked, avenger.Position);
            Assert.Equal(new[] { 0, 0 }, RoofAndLivery(avenger));
            Assert.True(avenger.GetPedOnSeat(VehicleSeat.Driver).IsPlayer);
            Assert.False(avenger.FreezePosition);
        }

        [Fact]
        public void TheResetPointPutsTheSpawnPointBack()
        {
            Start();
            // A livery bought and a spawn point saved in flight; the reset keeps the livery.
            Fly().Position = Parked;
            // One Right buys livery 1, the Backs close the menus, and F then saves the spawn point
            // at Parked.
            Press(Keys.H, Keys.Return, Keys.Down, Keys.Return, Keys.Right, Keys.Down, Keys.Return, Keys.Back, Keys.Back, Keys.Back, Keys.F);
            Assert.Contains(Host.Blips, b => b.Name == "Reset Avenger Position" && b.Color == BlipColor.Blue);
            var marker = "Red VerticalCylinder at " + ResetPos;
            // The marker shows at 59 units from the reset point and not at 61.
            MoveTo(ResetPos + new Vector3(61, 0, 0));
            Assert.DoesNotContain(marker, Host.Markers);
            MoveTo(ResetPos + new Vector3(59, 0, 0));
            Assert.Contains(marker, Host.Markers);
            Assert.Null(Host.HelpText);
            MoveTo(ResetPos + new Vector3(1, 0, 0));
            Assert.Equal("Press E open Avenger Reset Options", Host.HelpText);
            // E opens the reset menu, and the Returns walk into it and confirm the reset.
            Press(Keys.E, Keys.Return, Keys.Return, Keys.Return);
            Near(Spawn, SavedSpawn);
            Near(Spawn, SavedPosition);
            Assert.Equal(1, Setting("Livery"));
        }

        [Fact]
        public void DisposingTheScriptRemovesItsBlip()
        {
            Start();
            var blip = Main.AvengerBlip;
            Host.Dispose(Main);
            Assert.DoesNotContain(blip, Host.Blips);
        }

        [Fact]
        public void HarmlessMistakesChangeNothing()
        {
            Start();
            // Snapshot of everything a keypress could change: the ini text, all console output,
            // the player's position and each vehicle's model, position and freeze state.
            string State() => File.ReadAllText(IniPath) + output + Player.Position
                + string.Join(";", Host.Vehicles.Select(v => v.Model + " " + v.Position + v.FreezePosition));
            void Unchanged(params Keys[] keys)
            {
                var before = State();
                Press(keys);
                Assert.Equal(before, State());
            }
            // On foot beside the Avenger with its cargo door shut, in no vehicle that F, E or Q is for.
            Fly();
            MoveTo(Spawn + new Vector3(3, 0, 0));
            Unchanged(Keys.H, Keys.F, Keys.E, Keys.Q);
            // Between 2 and 4 units of the reset point: the help shows, but its menu doesn't open.
            MoveTo(ResetPos + new Vector3(3, 0, 0));
            Unchanged(Keys.E, Keys.Down);
            // Inside, away from the exit.
            Fly();
            // The same path as in EnterCargoBayTakesThePlayerInsideAndFreezesTheAvenger, which
            // puts the player inside at Exit.
            Press(Keys.H, Keys.Return, Keys.Return, Keys.Down, Keys.Down, Keys.Return);
            MoveTo(Exit + new Vector3(5, 0, 0));
            Unchanged(Keys.H);
        }
    }
}
