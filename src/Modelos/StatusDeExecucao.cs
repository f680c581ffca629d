/*
 * Declares StatusDeExecucao, whose members carry Description attributes holding Portuguese display
 * texts.
 */
namespace GerenciadorQUAVOTO.Modelos;

using System.ComponentModel;

public enum StatusDeExecucao
{
    [Description("Falha ao iniciar.")]
    NAO_INICIADO = -1,
    [Description("Em espera")]
    PRONTO = 0,
    /// <summary>
    /// CORRENDO takes the implicit value 1 and each later member adds one, so MORTO is 6.
    /// </summary>
    [Description("Em execução")]
    CORRENDO,
    [Description("Concluído")]
    CONCLUIDO,
    [Description("Concluído com erros")]
    CONCLUIDO_COM_ERROS,
    [Description("Cancelamento solicitado")]
    CANCELAMENTO_SOLICITADO,
    [Description("Cancelado")]
    CANCELADO,
    [Description("Morto")]
    MORTO
}
