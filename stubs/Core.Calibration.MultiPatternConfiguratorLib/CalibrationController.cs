// Stand-in for the screen calibration program (the multi-pattern configurator, which calibrates
// the screens with the pens and writes calibration.pcf.xml and screensetup.scf.xml): Start
// reports back that it has finished without writing a calibration.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Core.Calibration.MultiPatternConfigurator
{
    public class CalibrationController
    {
        public string ScreenCalibrationPath { get; set; }

        public string ScreenSetupPath { get; set; }

        public string ConfigurationDirectory { get; set; }

        public bool UseExtendedPatterns { get; set; }

        public bool SkipStartupDialog { get; set; }

        public int MaxNumberOfScreens { get; set; }

        /// <summary>
        /// Calls onFinished on a worker thread, as the configurator process ending would.
        /// </summary>
        public void Start(Action onFinished)
        {
            Trace.TraceWarning("Calibration program not present: " + ScreenCalibrationPath + " was not written.");
            Task.Run(onFinished);
        }
    }
}
