// Working replacement for the input framework's list box: a plain WPF list box under the framework's name.
namespace InputFramework.MultiUserControls.Controls
{
    public class ListBox : System.Windows.Controls.ListBox
    {
    }
}
