// Stand-in for the WPF toolkit's DateTimePicker (Xceed.Wpf.Toolkit), written from what
// WindowControlCharts.xaml and its code use: the control under the toolkit's XAML namespace and
// its Value, bound two-way to a DateTime. It is compiled for the chart window, never run here.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>A control holding one date/time Value that a binding reads and writes.</summary>
    public class DateTimePickerBase : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(DateTimePickerBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : Primitives.DateTimePickerBase
    {
    }
}
