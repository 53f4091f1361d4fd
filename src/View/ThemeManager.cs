using System;
using System.Drawing;
using System.IO;
using System.Windows;
using Qualero.LineGene.Services;

namespace Qualero.LineGene.View
{
    /// <summary>
    /// The theme in use: its resource dictionary (Themes/Default/Theme.xaml) and its embedded icons.
    /// </summary>
    public class ThemeManager : IThemeNamable
    {
        public static readonly ThemeManager Provider = new ThemeManager();

        public string GetThemeName()
        {
            return "Default";
        }

        public void ApplyApplicationThemes()
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Qualero.LineGene.Server;component/Themes/" + GetThemeName() + "/Theme.xaml")
            });
        }

        /// <summary>
        /// The theme's icon of that name, such as "TaskbarIcons.StopIcon.ico", at that size.
        /// </summary>
        public Icon GetIcon(string name, System.Drawing.Size size)
        {
            using (Stream stream = typeof(ThemeManager).Assembly.GetManifestResourceStream(
                "Qualero.LineGene.Server.Themes." + GetThemeName() + "." + name))
            {
                return new Icon(stream, size);
            }
        }
    }
}
