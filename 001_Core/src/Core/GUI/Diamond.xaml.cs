/*
 * A user control with four Brush dependency properties named for the corners, so styles, bindings
 * and animations can set each fill. Each property defaults to DarkGray.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Core.GUI
{
    /// <summary>
    /// Interaction logic for Diamond.xaml
    /// </summary>
    public partial class Diamond : UserControl
    {
        /// <summary>
        /// Registered with the property system as TopLeftFill; the default is the shared, frozen
        /// Brushes.DarkGray instance, and the other three follow the same pattern.
        /// </summary>
        public static readonly DependencyProperty TopLeftFillProperty = 
            DependencyProperty.Register("TopLeftFill", 
                typeof(Brush), 
                typeof(Diamond), 
                new PropertyMetadata(Brushes.DarkGray));

        public Brush TopLeftFill
        {
            // The wrapper only forwards to GetValue and SetValue. Bindings and styles go through
            // the property system directly, so any logic added here would be skipped for them.
            get { return (Brush) GetValue(TopLeftFillProperty); }
            set { SetValue(TopLeftFillProperty, value); }
        }

        
        public static readonly DependencyProperty TopRightFillProperty =
            DependencyProperty.Register("TopRightFill",
                typeof(Brush),
                typeof(Diamond),
                new PropertyMetadata(Brushes.DarkGray));

        public Brush TopRightFill
        {
            get { return (Brush)GetValue(TopRightFillProperty); }
            set { SetValue(TopRightFillProperty, value); }
        }



        public static readonly DependencyProperty BottomRightFillProperty = DependencyProperty.Register("BottomRightFill",
                typeof(Brush),
                typeof(Diamond),
                new PropertyMetadata(Brushes.DarkGray));

        public Brush BottomRightFill
        {
            get { return (Brush)GetValue(BottomRightFillProperty); }
            set { SetValue(BottomRightFillProperty, value); }
        }

        

        public static readonly DependencyProperty BottomLeftFillProperty = DependencyProperty.Register("BottomLeftFill",
                typeof(Brush),
                typeof(Diamond),
                new PropertyMetadata(Brushes.DarkGray));

        public Brush BottomLeftFill
        {
            get { return (Brush)GetValue(BottomLeftFillProperty); }
            set { SetValue(BottomLeftFillProperty, value); }
        }
        
        

        public Diamond()
        {
            InitializeComponent();
        }
    }
}
