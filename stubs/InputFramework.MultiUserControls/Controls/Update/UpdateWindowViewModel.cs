// Working replacement for the input framework's update offer: shows the newer version that the update
// check found; Install hands over to the updater SelnoRix.exe beside the running program.
using System.Diagnostics;
using System.IO;
using System.Reflection;
using InputFramework.MultiUserControls.Utilities;

namespace InputFramework.MultiUserControls.Controls.Update
{
    public class UpdateWindowViewModel : BindableObject
    {
        private string _title;
        private bool _allowPostpone;

        /// <summary>
        /// The newer version on offer, e.g. "Jalnezo Central 3.11.2".
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Whether the user may put the update off (the Later button).
        /// </summary>
        public bool AllowPostpone
        {
            get => _allowPostpone;
            set
            {
                _allowPostpone = value;
                OnPropertyChanged(nameof(AllowPostpone));
            }
        }

        /// <summary>
        /// Starts SelnoRix.exe from the running program's folder with the program's path, which the updater
        /// relaunches after the update.
        /// </summary>
        public void Install()
        {
            var program = Assembly.GetEntryAssembly().Location;
            Process.Start(Path.Combine(Path.GetDirectoryName(program), "SelnoRix.exe"), "\"" + program + "\"");
        }
    }
}
