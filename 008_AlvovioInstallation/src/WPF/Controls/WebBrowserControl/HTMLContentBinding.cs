using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Installation.WPF.Controls.WebBrowserControl
{
    /// <summary>
    /// WebBrowser has no bindable content: this attached property shows the bound HTML
    /// (HTMLContent.Html) in the browser on every change.
    /// </summary>
    public static class HTMLContentBinding
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.RegisterAttached(
            "Content", typeof(string), typeof(HTMLContentBinding), new PropertyMetadata(null, OnContentChanged));

        public static string GetContent(DependencyObject browser)
        {
            return (string)browser.GetValue(ContentProperty);
        }

        public static void SetContent(DependencyObject browser, string value)
        {
            browser.SetValue(ContentProperty, value);
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WebBrowser)d).NavigateToString((string)e.NewValue ?? string.Empty);
        }
    }
}
