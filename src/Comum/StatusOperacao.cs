/*
 * Declares the StatusOperacao enum with two members, SUCESSO and ERRO.
 */
namespace GerenciadorQUAVOTO.Comum;

public enum StatusOperacao
{
    SUCESSO,
    ERRO
}
