/*
 * Turns a click on any color button into a bubbling SelectedColor routed event that carries the
 * color of that button's background brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        /// <summary>
        /// Bubble routing lets an ancestor element handle the selection without holding a reference
        /// to the picker.
        /// </summary>
        public static readonly RoutedEvent SelectedColorEvent = EventManager.RegisterRoutedEvent(
            "SelectedColor", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public event RoutedPropertyChangedEventHandler<Color> SelectedColor
        {
            add { AddHandler(SelectedColorEvent, value); }
            remove { RemoveHandler(SelectedColorEvent, value); }
        }

        public ColorPicker()
        {
            InitializeComponent();
        }

        private void OnClickColorBtn(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null) { return; }

            // The button's SolidColorBrush background is the color that gets reported.
            var selectedColor = (btn.Background as SolidColorBrush).Color;

            // Old and new values are both the clicked color because no earlier selection is kept.
            var eventArg = new RoutedPropertyChangedEventArgs<Color>(
                selectedColor, selectedColor, SelectedColorEvent);

            RaiseEvent(eventArg);
        }
    }
}
