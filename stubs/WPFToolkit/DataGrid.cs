// Stand-in for the WPF Toolkit (assembly WPFToolkit), which no package registry here serves:
// its DataGrid and DataGridTextColumn hand on to WPF's own.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }

    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
    }
}
