using GTA;
using GTA.Math;
using GTA.Native;

namespace WorkingAvenger
{
    /// <summary>
    /// Carries one vehicle into the Avenger: Save takes it out of the world, and LoadAV puts the same
    /// model, with its roof mod, in the cargo bay.
    /// </summary>
    public class AvengerSaveStore
    {
        // The spot in the cargo bay, a few units from the interior point ExitAvenger.
        static readonly Vector3 CargoBay = new Vector3(509.432f, 4756.900f, -70.000f);

        public Vehicle CarriedVehicle;
        public int RoofMod;
        public Vehicle SavedVehicle;

        Model? savedModel;

        public void Save()
        {
            savedModel = CarriedVehicle.Model;
            CarriedVehicle.Delete();
        }

        public void LoadAV()
        {
            if (savedModel == null) return;
            SavedVehicle = World.CreateVehicle(savedModel.Value, CargoBay);
            Function.Call(Hash.SET_VEHICLE_MOD_KIT, SavedVehicle.Handle, 0);
            SavedVehicle.SetMod(VehicleMod.Roof, RoofMod, true);
            savedModel = null;
        }

        public void Delete()
        {
            if (SavedVehicle == null) return;
            SavedVehicle.Delete();
            SavedVehicle = null;
        }
    }
}
