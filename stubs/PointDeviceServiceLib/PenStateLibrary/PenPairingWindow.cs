// Plain stand-in for the pen pairing dialog: pairing pens needs the pens' Bluetooth hardware, so it
// says so and returns.
using System.Windows;

namespace PenStateLibrary
{
    public static class PenPairingWindow
    {
        public static void ShowPairingWindow(Window owner)
        {
            MessageBox.Show("Pairing pens needs the pen hardware, which this build does not drive.", "Pen pairing");
        }
    }
}
