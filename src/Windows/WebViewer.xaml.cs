/*
 * Opens a window that sets its title and navigates its browser control to the given address, which
 * may be relative or absolute.
 */
using System;
using System.Windows;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Interaction logic for WebViewer.xaml
    /// </summary>
    public partial class WebViewer : Window
    {
        public WebViewer(string title, string uriAddress)
        {
            InitializeComponent();

            this.Title = title;
            var uri = new Uri(uriAddress, UriKind.RelativeOrAbsolute);
            WebViewerBrowser.Navigate(uri);
        }
    }
}
