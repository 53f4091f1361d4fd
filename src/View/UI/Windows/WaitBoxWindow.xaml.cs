/*
 * Code-behind for the wait window; it only loads its XAML layout.
 */
using System.Windows;

namespace Qualero.LineGene.View.UI.Windows
{
    public partial class WaitBoxWindow : Window
    {
        public WaitBoxWindow()
        {
            InitializeComponent();
        }
    }
}
