/*
 * Install settings for a package: destino, extensao, diretorio, metodo and senha, all plain
 * strings.
 */
namespace GerenciadorQUAVOTO.Modelos
{
    public class Instalacao
    {
        public string destino { get; set; }
        public string extensao { get; set; }
        public string diretorio { get; set; }
        public string metodo { get; set; }
        public string senha { get; set; }
    }
}
