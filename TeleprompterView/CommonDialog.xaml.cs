/*
 * Builds a dialog window whose title and message come from the constructor and whose buttons come
 * from a label-to-callback dictionary. Each button runs its callback with the dialog as the
 * argument, then closes the dialog. The first button enumerated is drawn with the accent colors. A
 * null or empty dictionary becomes a single "OK" button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Teleprompter.View
{
    /// <summary>
    /// CommonDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CommonDialog : Window
    {

        public static readonly Thickness ButtonPadding = new Thickness(10, 5, 10, 5);
        public static readonly Thickness ButtonMargin = new Thickness(20, 5, 20, 5);

        public static readonly SolidColorBrush ButtonBackgroundBrush = new SolidColorBrush(Colors.WhiteSmoke);
        public static readonly SolidColorBrush ButtonBorderBrush = new SolidColorBrush(Color.FromRgb(91, 124, 253));
        public static readonly SolidColorBrush ButtonForegroundBrush = new SolidColorBrush(Colors.White);

        public Style ButtonStyle;

        public CommonDialog(string title, string conent, Dictionary<string, Action<object>> btns)
        {
            InitializeComponent();
            // The "as" cast yields null if the resource is not a Style; the buttons then keep only
            // their inline settings.
            ButtonStyle = FindResource("ButtonStyle") as Style;
            Title = title;
            _contentTB.Text = conent;
            // The fallback action closes the window itself, so even a dialog built with no buttons
            // can be dismissed.
            if (btns == null || btns.Count <= 0)
            {
                btns = new Dictionary<string, Action<object>>
                {
                    {"OK",(e) =>
                    {
                        Close();
                    } }
                };
            }

            // Counts the buttons added so far; only the one added when this is 0 gets the accent
            // colors.
            int flag = 0;
            foreach (var item in btns)
            {
                var btn = new Button()
                {
                    MinHeight = 30,
                    MinWidth = 80,
                    Padding = ButtonPadding,
                    Background = ButtonBackgroundBrush,
                    Content = item.Key,
                    BorderBrush = ButtonBorderBrush,
                    Margin = ButtonMargin,
                };
                if (ButtonStyle != null)
                {
                    btn.Style = ButtonStyle;
                }

                // The callback gets the dialog as its object, and the dialog closes after any
                // callback that returns normally.
                btn.Click += (sender, arg) =>
                {
                    item.Value.Invoke(this);
                    this.Close();
                };
                _stackPanel.Children.Add(btn);
                if (flag == 0)
                {
                    // Local values override Style setters, so this accent survives even when
                    // ButtonStyle is applied.
                    btn.Background = ButtonBorderBrush;
                    btn.Foreground = ButtonForegroundBrush;
                }

                flag++;
            }


        }
    }
}
