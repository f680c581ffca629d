/*
 * Declares AcaoQUAVOTO with explicit values, from NENHUMA = 0 to ALTERAR = 3.
 */
namespace GerenciadorQUAVOTO.Modelos;

public enum AcaoQUAVOTO
{
    NENHUMA = 0,
    INSTALAR = 1,
    DESINSTALAR = 2,
    ALTERAR = 3
}
