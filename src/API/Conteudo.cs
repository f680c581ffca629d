/*
 * Declares the Conteudo enum with two members, JSON and TEXTO.
 */
using Flurl.Http;
using GerenciadorQUAVOTO.Comum;
using Newtonsoft.Json;

namespace GerenciadorQUAVOTO.API;

public enum Conteudo
{
    JSON,
    TEXTO
}
