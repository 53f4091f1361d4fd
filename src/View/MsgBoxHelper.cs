/*
 * Shows error text in a modal message box titled PcrServer, with one OK button, through a shared
 * instance.
 */
using System.Windows;

namespace Qualero.LineGene.View
{
    public class MsgBoxHelper
    {
        public static readonly MsgBoxHelper MsgBox = new MsgBoxHelper();

        public void ShowError(string text)
        {
            MessageBox.Show(text, "PcrServer", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
