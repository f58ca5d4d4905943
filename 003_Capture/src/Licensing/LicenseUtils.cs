using System;

namespace Licensing
{
    [Flags]
    public enum WindowModes : byte
    {
        Desktop = 1,
        Wall = 2,
        Display = 4
    }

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

    /// <summary>
    ///  Specifies the edition of a license.
    /// </summary>
    public enum EditionType
    {
        /// <summary>
        ///  Device edition.
        /// </summary>
        Device,
        /// <summary>
        ///  Personal edition.
        /// </summary>
        Personal
    }

}
