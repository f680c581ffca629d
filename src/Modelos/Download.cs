/*
 * Plain data holder for a download, with urn, nome and extensao strings.
 */
namespace GerenciadorQUAVOTO.Modelos
{
    public class Download
    {
        public string urn { get; set; }
        public string nome { get; set; }
        public string extensao { get; set; }
    }
}
