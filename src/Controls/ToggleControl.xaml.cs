/*
 * Draws an on/off switch from a shape named Back and an element named Dot. The state is held in
 * the IsControlEnabled dependency property, which binds two-way by default. Its change callback
 * sets the fill colour and the dot's margin. A mouse handler flips the property, so clicks are
 * written back to any bound source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Lógica de interacción para ToggleControl.xaml
    /// </summary>
    public partial class ToggleControl : UserControl
    {

        public ToggleControl()
        {
            InitializeComponent();
            // Field initializers run before this body, so the brushes and margins already exist
            // here. The off look is set directly because the default value false never triggers
            // the change callback.
            Back.Fill = DisabledColor;
            Dot.Margin = Disabled;
        }
        #region Variables
        /// <summary>
        /// Negative margins shift Dot 110 units left when off and right when on, and each pairs
        /// with one of the brushes below.
        /// </summary>
        Thickness Disabled = new Thickness(-110, 0, 0, 0);
        Thickness Enabled = new Thickness(0, 0, -110, 0);
        SolidColorBrush DisabledColor = new SolidColorBrush(Color.FromRgb(125, 125, 125));
        SolidColorBrush EnabledColor = new SolidColorBrush(Color.FromRgb(127, 193, 124));
        #endregion

        public bool IsControlEnabled
        {
            get { return (bool)GetValue(ControlEnabledProperty); }
            set { SetValue(ControlEnabledProperty, value); }
        }

        /// <summary>
        /// Registered with RegisterAttached, but read and written through the instance wrapper
        /// above. The default is false.
        /// </summary>
        public static readonly DependencyProperty ControlEnabledProperty =
            DependencyProperty.RegisterAttached("IsControlEnabled", typeof(bool), typeof(ToggleControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsControlEnabledChanged));

        private static void IsControlEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The cast expects the property to be set on a ToggleControl.
            ToggleControl s = (ToggleControl)obj;
            if (s.IsControlEnabled)
            {
                s.Back.Fill = s.EnabledColor;
                s.Dot.Margin = s.Enabled;
            }
            else
            {
                s.Back.Fill = s.DisabledColor;
                s.Dot.Margin = s.Disabled;
            }
        }

        private void Switch_Button(object sender, MouseButtonEventArgs e)
        {
            if (!IsControlEnabled)
            {
                Back.Fill = EnabledColor;
                // Setting the property also runs IsControlEnabledChanged, which applies the same
                // fill and margin.
                IsControlEnabled = true;
                Dot.Margin = Enabled;
            }
            else
            {
                // Both branches set the same fill and margin that the callback applies, before and
                // after changing the property.
                Back.Fill = DisabledColor;
                IsControlEnabled = false;
                Dot.Margin = Disabled;
            }
        }
    }
}
