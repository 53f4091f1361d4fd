/*
 * Contract for anything that reports the name of the current theme.
 */
namespace Qualero.LineGene.Services
{
    public interface IThemeNamable
    {
        string GetThemeName();
    }
}
