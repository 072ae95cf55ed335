using System.ComponentModel;

namespace Alvovio.Installation.WPF.Controls.WebBrowserControl
{
    /// <summary>
    /// HTML a page shows in its web browser control; the view binds to Html and renders it on
    /// each change (WebBrowser.NavigateToString).
    /// </summary>
    public class HTMLContent : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Html { get; private set; }

        public void SetHTML(string html)
        {
            Html = html;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Html"));
        }
    }
}
