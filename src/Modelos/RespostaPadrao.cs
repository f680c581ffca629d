/*
 * Common response: execution status, a success flag and an optional message.
 */
namespace GerenciadorQUAVOTO.Modelos
{
    public class RespostaPadrao
    {
        public StatusDeExecucao status_de_execucao { get; set; }

        public bool sucesso { get; set; }

        public string? mensagem { get; set; }
    }
}
