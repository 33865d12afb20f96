/*
 * Shows the about dialog with a localized title and the version of the executing assembly in the
 * ApplicationVersion label.
 */
using System.Reflection;
using System.Windows;
using HVisuPro.Resources;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Interaction logic for AboutApplicationWindow.xaml
    /// </summary>
    public partial class AboutApplicationWindow : Window
    {
        public AboutApplicationWindow()
        {
            InitializeComponent();
            Title = HVisuPro.Resources.Resources.AboutApplicationWindow_Title;
            ApplicationVersion.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
