// Stand-in for the data grid of the WPF Toolkit, which is not served here. The framework's own
// DataGrid is the same control taken into WPF, so this adds nothing to it.
namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }
}
