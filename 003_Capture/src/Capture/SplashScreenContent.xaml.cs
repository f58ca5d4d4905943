using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace Capture
{
  /// <summary>
  ///   Interaction logic for SplashScreenContent.xaml
  /// </summary>
  public partial class SplashScreenContent : UserControl
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="SplashScreenContent" /> class.
    /// </summary>
    public SplashScreenContent()
    {
      SplashScreenPath = "pack://application:,,,/Resources/Splash_Capture.png";
      HideSplashContent = false;

      // Look in %CommonAppData%\jalnezo\splash for a Capture splash image.
      try
      {
        var splashScreen = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "jalnezo", "splash"), "*capture*.png", SearchOption.TopDirectoryOnly).FirstOrDefault();
        if (splashScreen != null)
        {
          SplashScreenPath = splashScreen;
          HideSplashContent = true;
        }
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        // Cannot access the splash screen directory - use the default.
      }
      InitializeComponent();
    }

    /// <summary>
    ///   Gets or sets the path to the splash screen shown at the top of the content control.
    /// </summary>
    public string SplashScreenPath { get; set; }

    /// <summary>
    ///   Gets or sets a value indicating whether to hide the application name and branding.
    /// </summary>
    /// <remarks>
    ///  Should only be hidden when a custom SplashScreen is in use.
    /// </remarks>
    /// <value>
    ///   <c>true</c> if Hide Splash Control content; otherwise, <c>false</c>.
    /// </value>
    public bool HideSplashContent { get; set; }
  }
}
