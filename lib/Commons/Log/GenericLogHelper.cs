/*
 * Holds one shared logger whose lines are tagged with the name Generic.
 */
namespace Qualero.LineGene.Commons.Log
{
    public static class GenericLogHelper
    {
        public static readonly ILogger Logger = new SimpleLogger("Generic");
    }
}
