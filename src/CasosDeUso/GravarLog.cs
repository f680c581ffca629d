using System;
using System.IO;
using System.Text;

namespace GerenciadorQUAVOTO.CasosDeUso
{
    public static class GravarLog
    {
        /// <summary>
        /// Appends one dated line to the client's log file, creating its folder first.
        /// </summary>
        public static void LogToFile(string texto)
        {
            Directory.CreateDirectory(Registros.DIR_LOG);
            File.AppendAllText(Registros.ARQUIVO_LOG, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {texto}{Environment.NewLine}");
        }
    }

    public static class ObterStackTraceCompleta
    {
        /// <summary>
        /// Type, message and stack trace of the exception and of each inner exception.
        /// </summary>
        public static string Obter(Exception ex)
        {
            StringBuilder texto = new();
            for (Exception? atual = ex; atual != null; atual = atual.InnerException)
                texto.AppendLine($"{atual.GetType().FullName}: {atual.Message}").AppendLine(atual.StackTrace);
            return texto.ToString();
        }
    }
}
