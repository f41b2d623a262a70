/*
 * Adds a map blip, a red marker and a help prompt at a fixed reset point, and a "Command Center"
 * menu the player can toggle there with E. The constructor builds everything through Setup before
 * the tick and key handlers are attached. The menu's only action calls Save on its own
 * AvengerScript instance with the stored original Avenger coordinates. Each tick processes the
 * menus and redraws the marker and prompt by the player's distance to the reset point. Disposing
 * removes this script's blip and the AvengerScript's blip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using NativeUI;

namespace WorkingAvenger {
    class ResetAvengerLOC : Script {
        MenuPool modMenuPool;
        UIMenu mainMenu;
        UIMenu Options;
        public AvengerScript AvengerMain;
        public Blip ResetBlip;

        /// <summary>
        /// AvengerOriginalpos is only what gets passed to Save, while ResetPos anchors the blip,
        /// the marker and every distance check.
        /// </summary>
        public Vector3 AvengerOriginalpos = new Vector3(-1857.09f, -3134.29f, 15.59f);
        public Vector3 ResetPos = new Vector3(-1677.84f, -3103.36f, 12.6f);

        public ResetAvengerLOC() {
            Setup();
            Tick += OnTick;
            KeyDown += OnKeyDown;
            // The marker and help text last only one frame, so OnTick must run as often as
            // possible to keep them on screen.
            Interval = 1;
        }

        void Setup() {
            AvengerMain = new AvengerScript();
            modMenuPool = new MenuPool();
            mainMenu = new UIMenu("Command Center", "Select an Option");
            modMenuPool.Add(mainMenu);
            // OptionsFun nests a second "Options" menu under this one, so the reset item sits two
            // levels below the main menu.
            Options = modMenuPool.AddSubMenu(mainMenu, "Options");
            OptionsFun();
            setupMarker();
        }

        public void setupMarker() {
            ResetBlip = World.CreateBlip(ResetPos);
            ResetBlip.Sprite = (BlipSprite)569;
            ResetBlip.Name = "Reset Avenger Position";
            ResetBlip.Color = BlipColor.Blue;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Both blips this script made, its own and its AvengerScript's, go with it.
                ResetBlip.Remove();
                AvengerMain.AvengerBlip.Remove();
            }
        }

        public void OptionsFun() {
            UIMenu Spawn = modMenuPool.AddSubMenu(Options, "Options");
            var ResetPosition = new UIMenuItem("Reset Avenger Position");
            Spawn.AddItem(ResetPosition);
            // Items are matched by reference, so only the reset item triggers Save.
            Spawn.OnItemSelect += delegate (UIMenu sender, UIMenuItem item, int index) {
                if (item == ResetPosition) {
                    AvengerMain.Save(AvengerOriginalpos.X, AvengerOriginalpos.Y, AvengerOriginalpos.Z);
                }
            };
        }
        void DisplayHelpTextThisFrame(string text) {
            Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, text);
            Function.Call(Hash._DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
        }

        void OnTick(object sender, EventArgs e) {
            if (modMenuPool != null) modMenuPool.ProcessMenus();

            // Three radii apply: under 60 the marker is drawn, under 4 the prompt shows, and E
            // only works under 2.
            if (World.GetDistance(Game.Player.Character.Position, ResetPos) < 60.0f) {
                World.DrawMarker(MarkerType.VerticalCylinder, ResetPos, Vector3.Zero, Vector3.Zero, new Vector3(0.8f, 0.8f, 1.0f), Color.Red);
            }
            if (World.GetDistance(Game.Player.Character.Position, ResetPos) < 4.0f) {
                DisplayHelpTextThisFrame("Press E open Avenger Reset Options");
            }
        }

        void OnKeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.E) {
                if (World.GetDistance(Game.Player.Character.Position, ResetPos) < 2.0f) {
                    // Each press flips visibility, so a second E inside the radius closes the
                    // menu.
                    mainMenu.Visible = !mainMenu.Visible;
                }
            }
        }
    }
}
