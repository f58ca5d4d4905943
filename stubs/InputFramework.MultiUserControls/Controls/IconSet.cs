// Working replacement for the input framework's icon identifiers: the icons of the app menu and quick-access bar.
namespace InputFramework.MultiUserControls.Controls
{
    public enum IconSet
    {
        Camera,
        Cancel,
        Help,
        HomeOverview,
        Info,
        Left,
        Right,
        Settings,
        Tv,
        WindowFullscreen
    }
}
