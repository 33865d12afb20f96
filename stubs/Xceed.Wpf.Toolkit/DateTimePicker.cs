// Stand-in for the DateTimePicker of the Extended WPF Toolkit, which no registry serves here: a
// text box that shows Value, takes over a changed text when it loses focus, and keeps the value
// within Minimum..Maximum.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : TextBox
    {
        private DateTime? value;

        public DateTime? Minimum { get; set; }

        public DateTime? Maximum { get; set; }

        public DateTime? Value
        {
            get { return value; }
            set
            {
                this.value = value < Minimum ? Minimum : value > Maximum ? Maximum : value;
                Text = this.value?.ToString() ?? string.Empty;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Only a changed text is parsed, so an untouched value keeps its fractions of a second;
            // text that is no date brings the previous value back.
            if (Text != (value?.ToString() ?? string.Empty))
            {
                Value = DateTime.TryParse(Text, out DateTime parsed) ? parsed : value;
            }
        }
    }
}
