/*
 * Fields of an authentication reply: token, oidCliente number, nome, login and a usuarioGalraro
 * flag.
 */
namespace GerenciadorQUAVOTO.Modelos
{
    public class RespostaAutenticacaoIntranet
    {
        public string token { get; set; }
        public int oidCliente { get; set; }
        public string nome { get; set; }
        public string login { get; set; }
        public bool usuarioGalraro { get; set; }
    }
}
