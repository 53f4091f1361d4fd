namespace Qualero.LineGene.Communications
{
    public static class AppConsts
    {
        /// <summary>
        /// The TCP port that client users log in to; TcpPortConfig sets it from user.properties.
        /// </summary>
        public static int ServiceListenPort = 9000;
    }
}
