/*
 * Mirrors a slider's position into a text box as a whole number. When the slider moves, its
 * handler writes the integer string into the sValue property, and a binding set up in the
 * constructor shows sValue in the Numeric text box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TSCAN_Manager.Controls
{
	/// <summary>
	/// Interaction logic for SlideControl.xaml
	/// </summary>
	public partial class SlideControl : UserControl
	{
        /// <summary>
        /// Defaults to an empty string, so the text box stays blank until the slider first moves.
        /// </summary>
        public static readonly DependencyProperty sValueProperty =
        DependencyProperty.RegisterAttached(
            "sValue",
            typeof(string),
            typeof(SlideControl),
            new FrameworkPropertyMetadata(
                string.Empty,
                FrameworkPropertyMetadataOptions.AffectsArrange
            )
        );

        public string sValue
        {
            get { return (string)GetValue(sValueProperty); }
            set { SetValue(sValueProperty, value); }
        }

        public SlideControl()
        {
            InitializeComponent();

            // Source is set to this control so the binding does not depend on the DataContext;
            // this must follow InitializeComponent, which creates Numeric.
            Binding MyBinding = new Binding("sValue");
            MyBinding.Source = this;
            BindingOperations.SetBinding(Numeric, TextBox.TextProperty, MyBinding);
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The int cast truncates, so a slider value of 3.7 shows as "3".
            this.sValue = ((int)Slider.Value).ToString();
        }
    }
}
