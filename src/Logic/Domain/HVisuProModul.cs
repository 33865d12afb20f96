/*
 * Lists the application modules; UserSettings.ActiveModules records which ones are enabled.
 */
namespace HVisuPro.Logic.Domain
{
    public enum HVisuProModul
    {
        Core = 0,
        Log = 1,
        Notification = 2,
        Visualization = 3
    }
}
