/*
 * Callback signature for the services' progress events, carrying a percent and a description.
 */
namespace JALRANIX.BIT.COBie.Revit.API.Services {
    public delegate void ProgressChangedDelegate(double percent, string description);
}
