/*
 * Runs a personal Avenger aircraft for the player. It spawns the plane when the player comes
 * within 100 m of a saved point and deletes it when the player is more than 300 m away and not
 * flying it. Its position, livery and roof weapons are kept in an ini file through one static
 * ScriptSettings. The constructor loads the ini before Setup builds the NativeUI menus and the map
 * blip; OnTick then runs the menus, the blip, the marker, the proximity spawns and the cargo-bay
 * help text. OnKeyDown handles F (save the position), E and Q (use or drop the vehicle held by the
 * shared AvengerSaveStore) and H (go inside, leave at ExitAvenger, or toggle the menu while
 * piloting). Handlers that create the Avenger themselves set CheckformobileAvenger first, so the
 * following SpawnAvenger call creates no second aircraft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Drawing;
using System.Windows.Forms;
using NativeUI;

namespace WorkingAvenger
{
    public class AvengerScript : GTA.Script
    {
        // One settings object for every instance, so the reset that ResetAvengerLOC makes through its
        // own AvengerScript writes the same values that this script's menu and keys have set.
        private static ScriptSettings Config;
        /// <summary>
        /// The pool must be processed every tick for mainMenu and its submenus to draw and take
        /// input; OnTick does that.
        /// </summary>
        MenuPool modMenuPool;
        UIMenu mainMenu;
        UIMenu Options;

        /// <summary>
        /// The Avenger now in the world, set by SpawnAvenger and by the E and H handlers; every
        /// menu action checks it for null first.
        /// </summary>
        public Vehicle Avenger;
        public Vehicle MocEscort;
        public Vehicle MocTransport;
        /// <summary>
        /// Set when the player enters the 100 m spawn radius and cleared beyond 101 m; together
        /// with AvengerAllreadyCreated it gates the spawn in OnTick.
        /// </summary>
        public bool createdPed = false;
        public Ped ClayPed;

        public Vector3 Pedspawn;
        public Vector3 AvengerSpawn;

        public Blip AvengerBlip;

        public Vector3 MOCLOC;
        public Vector3 MOCLOC2;

        public string CurrentCommandCenter;

        /// <summary>
        /// Teleport target when going inside, and the spot, marked by the red cylinder drawn each
        /// tick, where H leaves again; the exit works only within 2 m of it.
        /// </summary>
        public Vector3 ExitAvenger;

        /// <summary>
        /// Where the Avenger stood when the player went inside; the E and H handlers recreate it
        /// here.
        /// </summary>
        public Vector3 AvengerPos;

        /// <summary>
        /// When set, the next SpawnAvenger call only clears this flag instead of creating an
        /// aircraft.
        /// </summary>
        public bool CheckformobileAvenger = false;

        /// <summary>
        /// Static, so every instance shares it, yet Setup replaces it with a new store each time an
        /// instance is built.
        /// </summary>
        static AvengerSaveStore SaveLoad = new AvengerSaveStore();

        /// <summary>
        /// Vehicle held by the save store, copied from SaveLoad.SavedVehicle each tick; E and Q act
        /// on it only while the player drives it.
        /// </summary>
        public Vehicle VehicleinCargoBay;

        public Vector3 AvengerPosSave;

        /// <summary>
        /// Read from the ini key spelled AvengerBougt, so the file must use that spelling.
        /// </summary>
        public int AvengerBought = 0;

        /// <summary>
        /// Together with X, Y and Z below, holds the saved state; OnTick pins the blip to X, Y, Z
        /// every frame, so changing them moves the blip.
        /// </summary>
        public int Livery = 0;
        public float X;
        public float Y;
        public float Z;

        /// <summary>
        /// Number of livery indices offered in the tint list, giving values 0 to 29.
        /// </summary>
        public int Tintscount = 30;

        /// <summary>
        /// True while an Avenger exists or is being created, which stops OnTick from spawning
        /// another; cleared by Setup and when OnTick deletes the Avenger for distance.
        /// </summary>
        public bool AvengerAllreadyCreated = false;

        public Vehicle Avenger2;

        /// <summary>
        /// Roof mod index for the Avenger, set by the Customization items: -1 for no weapons, 0 for
        /// the front turret, 1 for all turrets.
        /// </summary>
        public int Weapons = 0;

        /// <summary>
        /// True from going inside until H is pressed at ExitAvenger; the exit path runs only while
        /// it is set.
        /// </summary>
        public bool InInterior = false;
        public AvengerScript()
        {
            Tick += OnTick;
            KeyDown += OnKeyDown;
            // One millisecond between ticks makes OnTick run about every frame, which the
            // one-frame help text and marker need.
            Interval=1;
            // Must come before Setup, which reads X, Y and Z from Config.
            LoadIniFile("scripts//WorkingAvenger//Avenger.ini");
            Setup();
            
        }

        /// <summary>
        /// Makes (x, y, z) the spawn point by updating the fields, the blip and the ini (both the
        /// components and the whole vector), then saving the file. It uses AvengerBlip, so call it
        /// only after Setup.
        /// </summary>
        public void Save(float x, float y, float z)
        {
            X = x;
            Config.SetValue<float>("Setup", "X", X);
            Y = y;
            Config.SetValue<float>("Setup", "Y", Y);
            Z = z;
            Config.SetValue<float>("Setup", "Z", Z);
            
            AvengerSpawn = new Vector3(x,y,z);
            AvengerPosSave = new Vector3(X,Y,Z);
            AvengerBlip.Position = new Vector3(X, Y, Z);
            Config.SetValue<Vector3>("Setup", "AvengerPosition", AvengerSpawn);
            Config.Save();

        }

        /// <summary>
        /// Builds the menu tree Command Center &gt; Options &gt; {Options, Customization} and reads
        /// the spawn point from the ini, falling back to the current X, Y, Z, which start at 0. It
        /// then fixes the other locations and creates the blip, so Config must already be loaded.
        /// </summary>
        void Setup()
        {
            AvengerAllreadyCreated = false;
            SaveLoad = new AvengerSaveStore();
            modMenuPool = new MenuPool();
            mainMenu = new UIMenu("Command Center", "Select an Option");
            modMenuPool.Add(mainMenu);

            Options = modMenuPool.AddSubMenu(mainMenu, "Options");

            X = Config.GetValue<float>("Setup", "X", X);
            Y = Config.GetValue<float>("Setup", "Y", Y);
            Z = Config.GetValue<float>("Setup", "Z", Z);
            AvengerSpawn = new Vector3(X,Y, Z);

            Pedspawn = new Vector3(-1841.300f, -3141.830f, 13.00f);

            MOCLOC = new Vector3(-1836.030f, -3148.640f, 13.000f);

            MOCLOC2= new Vector3(-1836.030f, -3140.000f, 13.000f);

            ExitAvenger = new Vector3(509.432f, 4750.900f, -70.000f);

            setupoptions();

            SetupMarker();
        }


        /// <summary>
        /// Removes the blip when the script is unloaded, so it does not stay on the map.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AvengerBlip.Remove();
            }
        }

        /// <summary>
        /// Creates the short-range blue blip at the spawn point; every tick pins it to X, Y, Z
        /// again.
        /// </summary>
        public void SetupMarker()
        {
            AvengerBlip = World.CreateBlip(AvengerSpawn);
            AvengerBlip.Position = new Vector3(X, Y, Z);
            AvengerBlip.Sprite = BlipSprite.PlaneDrop;
            AvengerBlip.Name = "Personal Avenger";
            AvengerBlip.IsShortRange = true;
            AvengerBlip.Color = BlipColor.Blue;

        }

        /// <summary>
        /// Loads the static Config and then the saved position, purchase flag, livery and roof mod;
        /// a missing key keeps the field's current value. Any exception only shows a notification.
        /// </summary>
        void LoadIniFile(string iniName)
        {
            try
            {
                Config = ScriptSettings.Load(iniName);
                AvengerPosSave = Config.GetValue<Vector3>("Setup", "AvengerPosition", AvengerPosSave);
                AvengerBought = Config.GetValue<int>("Setup", "AvengerBougt", AvengerBought);
                Livery = Config.GetValue<int>("Setup", "Livery", Livery);
                Weapons = Config.GetValue<int>("Setup", "Weapons", Weapons);
            }
            catch (Exception)
            {
                UI.Notify("~r~Error~w~: Config.ini Failed To Load.");
            }
        }

        /// <summary>
        /// Adds the Options and Customization submenus under Options and wires their selection
        /// handlers.
        /// </summary>
        public void setupoptions()
        {
            // List values are livery indices; scrolling the list changes nothing until Buy is
            // selected.
            List<object> tints = new List<object>();
            for (int i = 0; i < Tintscount; i++)
            {
                tints.Add(i);
            }

            UIMenu menu1;
            UIMenu Colours;
            menu1 = modMenuPool.AddSubMenu(Options, "Options");
            Colours = modMenuPool.AddSubMenu(Options, "Customization");

            UIMenuListItem list = new UIMenuListItem("Tint ", tints, 0);
            Colours.AddItem(list);

            UIMenuItem Buy = new UIMenuItem("Buy Livery: $10,000");
            Colours.AddItem(Buy);

            UIMenuItem noweapons = new UIMenuItem("No weapons ");
            Colours.AddItem(noweapons);

            UIMenuItem FrontTurret = new UIMenuItem("Front Turret");
            Colours.AddItem(FrontTurret);

            UIMenuItem AllTurrets = new UIMenuItem("Front, Rear, Side Turrets");
            Colours.AddItem(AllTurrets);

            UIMenuItem OpenCargoBay = new UIMenuItem("Open Cargo Bay");
            menu1.AddItem(OpenCargoBay);

            UIMenuItem CloseCargoBay = new UIMenuItem("Close Cargo Bay");
            menu1.AddItem(CloseCargoBay);

            UIMenuItem EnterCargoBay = new UIMenuItem("Enter Cargo Bay");
            menu1.AddItem(EnterCargoBay);

            UIMenuItem AutoPilot = new UIMenuItem("AutoPilot");
            menu1.AddItem(AutoPilot);

            
            // Acts on whatever vehicle the player sits in, not only the Avenger. Each choice sets
            // mod kit 0, which SetMod needs, then saves the ini so SpawnAvenger applies the same
            // mod later.
            Colours.OnItemSelect += delegate (UIMenu sender, UIMenuItem item, int index)
            {
                // On foot, with the menu left open, there is no vehicle to customize.
                if (GTA.Game.Player.Character.CurrentVehicle == null) return;
                if (item == noweapons)
                {
                    Vehicle Vehicle = GTA.Game.Player.Character.CurrentVehicle;
                    Function.Call(Hash.SET_VEHICLE_MOD_KIT, Vehicle.Handle, 0);
                    Vehicle.SetMod(VehicleMod.Roof, -1, true);
                    Weapons = -1;
                    Config.SetValue<int>("Setup", "Weapons", Weapons);
                    Config.Save();
                }

                if (item == AllTurrets)
                {
                    Vehicle Vehicle = GTA.Game.Player.Character.CurrentVehicle;
                    Function.Call(Hash.SET_VEHICLE_MOD_KIT, Vehicle.Handle, 0);
                    Vehicle.SetMod(VehicleMod.Roof, 1, true);
                    Weapons = 1;
                    Config.SetValue<int>("Setup", "Weapons", Weapons);
                    Config.Save();
                }

                if (item == FrontTurret)
                {
                    Vehicle Vehicle = GTA.Game.Player.Character.CurrentVehicle;
                    Function.Call(Hash.SET_VEHICLE_MOD_KIT, Vehicle.Handle, 0);
                    Vehicle.SetMod(VehicleMod.Roof, 0, true);
                    Weapons = 0;
                    Config.SetValue<int>("Setup", "Weapons", Weapons);
                    Config.Save();
                }

                if (item == Buy)
                {
                    Vehicle Vehicle = GTA.Game.Player.Character.CurrentVehicle;
                    Function.Call(Hash.SET_VEHICLE_MOD_KIT, Vehicle.Handle, 0);
                    // Example: with the tint list on 7, livery 7 is applied now and read back on
                    // every later spawn.
                    Vehicle.SetMod(VehicleMod.Livery, list.Index, true);
                    Livery = list.Index;
                    Config.SetValue<int>("Setup", "Livery", Livery);
                    Config.Save();
                }

            };


            // Each action does nothing until an Avenger has been spawned.
            menu1.OnItemSelect += delegate (UIMenu sender, UIMenuItem item, int index)
            {
                if (item == AutoPilot)
                {
                    if (Avenger != null)
                    {
                        // AutoPilot is freezing the aircraft in place; each selection flips
                        // FreezePosition and shows which state is now on.
                        if (Avenger.FreezePosition == false)
                        {
                            UI.Notify("Avenger Auto Pilot On");
                            Avenger.FreezePosition = true;
                        }
                        else
                        {
                            UI.Notify("Avenger Auto Pilot Off");
                            Avenger.FreezePosition = false;
                        }
                    }
                }

                //Open cargo bay
                if (item == OpenCargoBay)
                {
                    if (Avenger != null)
                    {
                        // An open trunk is what lets H near the Avenger take the player inside.
                        Avenger.OpenDoor(VehicleDoor.Trunk, false, false);                     
                    }
                }

                //close cargo bay
                if (item == CloseCargoBay)
                {
                    if (Avenger != null)
                    {
                        Avenger.CloseDoor(VehicleDoor.Trunk, false);
                    }
                }

                //Enter cargo bay
                if (item == EnterCargoBay)
                {
                    if (Avenger != null)
                    {
                        // The position is recorded before the player is moved, so leaving the
                        // interior can recreate the Avenger where it was and make that the spawn point.
                        AvengerPos = Avenger.Position;
                        AvengerPosSave = Avenger.Position;
                        // Frozen so it holds still while the player is inside.
                        Avenger.FreezePosition = true;
                        InInterior = true;
                        GTA.Game.Player.Character.Position = ExitAvenger;
                        SaveLoad.LoadAV();
                    }
                }


            };

        }

        /// <summary>
        /// Creates the Avenger at the spawn point with mod kit 0, the roof mod and livery read
        /// fresh from the ini, and matte black paint. When CheckformobileAvenger is set it creates
        /// nothing: it waits 10 ms and clears the flag.
        /// </summary>
        public void SpawnAvenger()
        {
            if (CheckformobileAvenger)
            {
                Script.Wait(10);
                CheckformobileAvenger = false;
            }
            else if (!CheckformobileAvenger)
            {
                Avenger = World.CreateVehicle(VehicleHash.Avenger, AvengerSpawn);
                Function.Call(Hash.SET_VEHICLE_MOD_KIT, Avenger.Handle, 0);
                Weapons = Config.GetValue<int>("Setup", "Weapons", Weapons);
                Avenger.SetMod(VehicleMod.Roof, Weapons, true);
                Avenger.PrimaryColor = VehicleColor.MatteBlack;
                Livery = Config.GetValue<int>("Setup", "Livery", Livery);
                Avenger.SetMod(VehicleMod.Livery, Livery, true);

            }
        }

        /// <summary>
        /// The help box lasts one frame, so OnTick calls this every tick while its condition holds.
        /// </summary>
        private void DisplayHelpTextThisFrame(string text)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, 0, 1, -1);
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (modMenuPool != null) modMenuPool.ProcessMenus();
            AvengerBlip.Position = new Vector3(X, Y, Z);
            // Picks up a vehicle the save store holds, so the E and Q keys can act on it.
            if (SaveLoad.SavedVehicle != null)
            {
                VehicleinCargoBay = SaveLoad.SavedVehicle;
            }
            if (VehicleinCargoBay != null)
            {
                if (VehicleinCargoBay.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                {
                    DisplayHelpTextThisFrame("Press E to Use Vehicle, Press Q to Remove Vehicle");
                }
            }

            // Markers last one frame, so the exit point is redrawn every tick.
            World.DrawMarker(MarkerType.VerticalCylinder, ExitAvenger, Vector3.Zero, Vector3.Zero, new Vector3(1.0f, 1.0f, 0.8f), System.Drawing.Color.Red);


            // Spawn and reset use 100 m and 101 m, so standing on the edge does not flip the flags
            // every tick. Example: at 150 m createdPed clears, but an Avenger under 300 m from the
            // player is kept with AvengerAllreadyCreated true, so coming back to 99 m spawns no
            // second one. Only after the player has been over 300 m from it and it has been
            // deleted does returning spawn it again.
            if (World.GetDistance(GTA.Game.Player.Character.Position, AvengerSpawn) < 100f && !createdPed && !AvengerAllreadyCreated)
            {
                AvengerAllreadyCreated = true;
                SpawnAvenger();
                createdPed = true;
            }
            // Transport and escort are deleted together once the player is over 300 m from the
            // transport and not driving it.
            if (MocTransport != null)
            {
                if (World.GetDistance(GTA.Game.Player.Character.Position, MocTransport.Position) > 300f)
                {
                    if (!MocTransport.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                    {
                        MocEscort.Delete();
                        MocTransport.Delete();
                    }
                }
            }

            if (Avenger != null)
            {
                // Removed beyond 300 m unless the player is piloting it; clearing
                // AvengerAllreadyCreated lets the 100 m check above spawn it again later.
                if (World.GetDistance(GTA.Game.Player.Character.Position, Avenger.Position) > 300f)
                {
                    if (Avenger != null)
                    {
                        if (!Avenger.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                        {
                            AvengerAllreadyCreated = false;
                            Avenger.Delete();
                        }

                    }
                }
            }
            if (World.GetDistance(GTA.Game.Player.Character.Position, AvengerSpawn) > 101f && createdPed == true)
            {

                if (ClayPed != null)
                {
                    ClayPed.Delete();
                }
                createdPed = false;

            }

        }

        public void Destroy()
        {
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {

            if (Avenger !=null)
            {
                if(Avenger.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                {
                    // F while piloting a live Avenger makes its current position the spawn point
                    // and saves the ini.
                    if (e.KeyCode == System.Windows.Forms.Keys.F)
                    {
                        if (Avenger.IsAlive == true)
                        {
                            AvengerPosSave = Avenger.Position;
                            X = AvengerPosSave.X;
                            Config.SetValue<float>("Setup", "X", X);
                            Y = AvengerPosSave.Y;
                            Config.SetValue<float>("Setup", "Y", Y);
                            Z = AvengerPosSave.Z;
                            Config.SetValue<float>("Setup", "Z", Z);

                            AvengerSpawn = new Vector3(X, Y, Z);
                            AvengerBlip.Position = new Vector3(X, Y, Z);
                            Config.SetValue<Vector3>("Setup", "AvengerPosition", AvengerPosSave);
                            Config.Save();

                            
                        }
                    }
                }
            }


            if(VehicleinCargoBay != null)
            {
                if (VehicleinCargoBay.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                {
                    // E brings the stored vehicle out. The Avenger is recreated at AvengerPos, and
                    // the flag makes SpawnAvenger skip its own creation. The player's vehicle is
                    // then moved next to the Avenger and set on the ground.
                    if (e.KeyCode == System.Windows.Forms.Keys.E)
                    {
                        CheckformobileAvenger = true;
                        // Set before creating, so OnTick does not also spawn an Avenger at the
                        // spawn point.
                        AvengerAllreadyCreated = true;
                        Avenger = World.CreateVehicle(VehicleHash.Avenger, AvengerPos);
                        Function.Call(Hash.SET_VEHICLE_MOD_KIT, Avenger.Handle, 0);
                        Weapons = Config.GetValue<int>("Setup", "Weapons", Weapons);
                        Avenger.SetMod(VehicleMod.Roof, Weapons, true);
                        Avenger.PrimaryColor = VehicleColor.MatteBlack;
                        Livery = Config.GetValue<int>("Setup", "Livery", Livery);
                        Avenger.SetMod(VehicleMod.Livery, Livery, true);
                        SpawnAvenger();
                        GTA.Game.Player.Character.CurrentVehicle.IsDriveable = true;
                        // The offset is in the Avenger's own axes, 25 m along its Y axis, so the
                        // spot turns with its heading.
                        GTA.Game.Player.Character.CurrentVehicle.Position = Avenger.GetOffsetInWorldCoords(new Vector3(0f, 25f, 0f)); 
                        Avenger.FreezePosition = false;
                        GTA.Game.Player.Character.CurrentVehicle.PlaceOnGround();

                        // The recreated Avenger's position becomes the new spawn point.
                        AvengerPosSave = Avenger.Position;
                        X = AvengerPosSave.X;
                        Config.SetValue<float>("Setup", "X", X);
                        Y = AvengerPosSave.Y;
                        Config.SetValue<float>("Setup", "Y", Y);
                        Z = AvengerPosSave.Z;
                        Config.SetValue<float>("Setup", "Z", Z);

                        AvengerSpawn = new Vector3(X, Y, Z);
                        AvengerBlip.Position = new Vector3(X, Y, Z);
                        Config.SetValue<Vector3>("Setup", "AvengerPosition", AvengerPosSave);
                        Config.Save();

                        // Both references are cleared so OnTick stops showing the help text and E
                        // cannot run twice.
                        VehicleinCargoBay = null;
                        SaveLoad.SavedVehicle = null;
                    }
                    if (e.KeyCode == System.Windows.Forms.Keys.Q)
                    {
                        // Q removes the stored vehicle, so the help text stops and E does nothing
                        // more until another vehicle is stored.
                        SaveLoad.Delete();
                        VehicleinCargoBay = null;
                    }
                }
            }

            if (e.KeyCode == System.Windows.Forms.Keys.H)
            {

                // The exit needs InInterior and a player within 2 m of the red marker.
                if (InInterior == true)
                    if (World.GetDistance(GTA.Game.Player.Character.Position, ExitAvenger) < 2f)
                    {
                        CheckformobileAvenger = true;
                        AvengerAllreadyCreated = true;
                        Avenger = World.CreateVehicle(VehicleHash.Avenger, AvengerPos);
                        Function.Call(Hash.SET_VEHICLE_MOD_KIT, Avenger.Handle, 0);
                        Weapons = Config.GetValue<int>("Setup", "Weapons", Weapons);
                        Avenger.SetMod(VehicleMod.Roof, Weapons, true);
                        Avenger.PrimaryColor = VehicleColor.MatteBlack;
                        Livery = Config.GetValue<int>("Setup", "Livery", Livery);
                        Avenger.SetMod(VehicleMod.Livery, Livery, true);
                        InInterior = false;
                        // Calls the store's Delete, the same call Q makes.
                        SaveLoad.Delete();
                        SpawnAvenger();

                        // X, Y, Z come from AvengerPosSave, recorded on the way in; these values
                        // reach the ini file only when a later call runs Config.Save.
                        X = AvengerPosSave.X;
                        Config.SetValue<float>("Setup", "X", X);
                        Y = AvengerPosSave.Y;
                        Config.SetValue<float>("Setup", "Y", Y);
                        Z = AvengerPosSave.Z;
                        Config.SetValue<float>("Setup", "Z", Z);

                        AvengerSpawn = new Vector3(X, Y, Z);
                        AvengerBlip.Position = new Vector3(X, Y, Z);

                        // The player is seated as pilot and the aircraft is unfrozen.
                        GTA.Game.Player.Character.SetIntoVehicle(Avenger, VehicleSeat.Driver);
                        Avenger.FreezePosition = false;
                        // Leaving is all this press does; the menu toggle below is for H while flying.
                        return;

                    }

                if (Avenger != null)
                {
                    // Going inside needs the player within 5 m, no player pilot, an open cargo
                    // door and a live Avenger.
                    if (World.GetDistance(GTA.Game.Player.Character.Position, Avenger.Position) < 5f && Avenger.GetPedOnSeat(VehicleSeat.Driver).IsPlayer == false)
                    {
                        if (Avenger.IsDoorOpen(VehicleDoor.Trunk))
                        {
                            if (Avenger.IsAlive == true)
                            {
                                InInterior = true;
                                AvengerPos = Avenger.Position;
                                AvengerPosSave = Avenger.Position;
                                X = AvengerPosSave.X;
                                Config.SetValue<float>("Setup", "X", X);
                                Y = AvengerPosSave.Y;
                                Config.SetValue<float>("Setup", "Y", Y);
                                Z = AvengerPosSave.Z;
                                Config.SetValue<float>("Setup", "Z", Z);

                                AvengerSpawn = new Vector3(X, Y, Z);
                                AvengerBlip.Position = new Vector3(X, Y, Z);
                                Config.SetValue<Vector3>("Setup", "AvengerPosition", AvengerPosSave);
                                Config.Save();

                                // The player's current vehicle and its roof mod are recorded so
                                // the save store can recreate them inside. On foot nothing is stored.
                                if (GTA.Game.Player.Character.CurrentVehicle != null)
                                {
                                    SaveLoad.CarriedVehicle = GTA.Game.Player.Character.CurrentVehicle;
                                    SaveLoad.RoofMod = GTA.Game.Player.Character.CurrentVehicle.GetMod(VehicleMod.Roof);
                                    SaveLoad.Save();
                                }
                                Script.Wait(50);
                                GTA.Game.Player.Character.Position = ExitAvenger;
                                SaveLoad.LoadAV();
                            }
                        }
                    }
                    // H while piloting toggles the Command Center menu instead and names the
                    // Avenger as the command center in use.
                    if (Avenger != null)
                    {
                        if (Avenger.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                        {
                            mainMenu.Visible = !mainMenu.Visible;
                            CurrentCommandCenter = "Avenger";
                        }
                    }
                }

            }
        }
    }
}
