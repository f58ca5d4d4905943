/*
 * Enums naming the applications, editions, window modes and license-check outcomes that the
 * licensing types exchange.
 */
namespace Licensing
{
    public enum GalroTixApplications
    {
        Core,
        Sketch,
        Write,
        Capture,
        Brainstorm,
        Remote,
        Any
    }

    public enum EditionType
    {
        Device,
        Personal
    }

    /// <summary>
    /// The values are powers of two so that modes can be combined; for example, Desktop | Display
    /// is 5.
    /// </summary>
    [System.Flags]
    public enum WindowModes : byte
    {
        Desktop = 1,
        Wall = 2,
        Display = 4
    }

    public enum CheckLicenseResults
    {
        OK,
        NoLicenseApplicable,
        InvalidLicense,
        RetryWithGUIDialog,
        RetryWithoutGUIDialog
    }
}
