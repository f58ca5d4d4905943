using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Core;
using Point = System.Windows.Point;


namespace Core.GUI
{
    /// <summary>
    /// Interaction logic for T31_1_Keyboard.xaml
    /// Layout: Germany/DE
    /// </summary>
    public partial class T31_1_Keyboard : Window
    {
    }
}
