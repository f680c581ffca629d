using System;
using System.Collections.Generic;
using GerenciadorQUAVOTO.CasosDeUso;

namespace GerenciadorQUAVOTO.Comum;

/// <summary>
/// Error carried by a failed operation.
/// </summary>
public class ErroSistema
{
    public string Mensagem { get; set; }
}

/// <summary>
/// Result of an operation: a value on success, an error on failure.
/// </summary>
public class ResultadoOperacao<T> where T : new()
{
    public StatusOperacao Status { get; private set; }
    public T Valor { get; private set; }
    public ErroSistema? Erro { get; private set; }

    public static ResultadoOperacao<T> Sucesso(T valor) => new() { Status = StatusOperacao.SUCESSO, Valor = valor };

    public static ResultadoOperacao<T> Falha(ErroSistema erro) => new() { Status = StatusOperacao.ERRO, Erro = erro };

    /// <summary>
    /// The value of a success; a failure gives a new, empty T instead of throwing.
    /// </summary>
    public T RBang() => Status == StatusOperacao.SUCESSO ? Valor : new T();
}

/// <summary>
/// Turns an exception into a failed result carrying its message.
/// </summary>
public static class ObterResultadoOperacaoParaExcecao<T> where T : new()
{
    public static ResultadoOperacao<T> Obter(Exception ex) =>
        ResultadoOperacao<T>.Falha(new ErroSistema() { Mensagem = ex.GetBaseException().Message });
}

/// <summary>
/// Picks the value of the first true case, else the default.
/// </summary>
public class Switch<T>
{
    private readonly List<(bool condicao, T valor)> casos = new();
    private T padrao;

    public Switch<T> Case(bool condicao, T valor)
    {
        casos.Add((condicao, valor));
        return this;
    }

    public Switch<T> Default(T valor)
    {
        padrao = valor;
        return this;
    }

    public T Executar()
    {
        foreach (var caso in casos)
            if (caso.condicao)
                return caso.valor;
        return padrao;
    }
}

public static class Extensoes
{
    /// <summary>
    /// x.Pipe(f) is f(x).
    /// </summary>
    public static R Pipe<T, R>(this T valor, Func<T, R> funcao) => funcao(valor);
}

/// <summary>
/// Writes the messages of one origin to the client's log file.
/// </summary>
public class Log
{
    private readonly string origem;

    public Log(string origem)
    {
        this.origem = origem;
    }

    public void Warn(string mensagem) => GravarLog.LogToFile($"AVISO {origem}: {mensagem}");
}
