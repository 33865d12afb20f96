/*
 * Shows a window whose title and multi-line text box are filled from the two constructor
 * arguments.
 */
using System.Windows;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Interaction logic for CustomTextWindow.xaml
    /// </summary>
    public partial class CustomTextWindow : Window
    {
        public CustomTextWindow(string Title, string Text)
        {
            InitializeComponent();

            this.Title = Title;
            textMultiLine.Text = Text;
        }
    }
}
