/*
 * Lists UserService's user names, saves the typed name and password, and deletes the selected
 * name; after each change the list is reloaded from UserService so it shows the stored state.
 */
using System.Windows;
using Qualero.LineGene.Services;

namespace Qualero.LineGene.View.UI.Windows
{
    /// <summary>
    /// Lists the users of UserService, saves a user (a new one, or a new password) and deletes the
    /// selected one.
    /// </summary>
    public partial class UserManagementWindow : Window
    {
        public UserManagementWindow()
        {
            InitializeComponent();
            // InitializeComponent must run first so that listUsers exists.
            ShowUsers();
        }

        private void ShowUsers()
        {
            listUsers.ItemsSource = UserService.GetUserNames();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string name = txtName.Text.Trim();
            // Because the name is trimmed first, a name of only spaces counts as empty and nothing
            // is saved; the password is passed on untrimmed.
            if (name.Length == 0)
            {
                MsgBoxHelper.MsgBox.ShowError(I18nHelper.GetMessage("UserManagementWindow.EmptyName"));
                return;
            }
            UserService.Save(name, txtPassword.Password);
            ShowUsers();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            string name = listUsers.SelectedItem as string;
            // With nothing selected, SelectedItem is null and nothing is deleted.
            if (name == null)
                return;
            UserService.Delete(name);
            ShowUsers();
        }
    }
}
