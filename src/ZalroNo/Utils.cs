using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace GerenciadorQUAVOTO.ZalroNo
{
    public static class Utils
    {
        /// <summary>
        /// Readable name of a package id: separators become spaces and each word is capitalised,
        /// e.g. "srvcusto_enterprise" gives "Srvcusto Enterprise".
        /// </summary>
        public static string NomeAmigavel(string pacote)
        {
            if (string.IsNullOrEmpty(pacote)) return "";
            string palavras = pacote.Replace('_', ' ').Replace('-', ' ').Replace('.', ' ').ToLowerInvariant();
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(palavras);
        }

        /// <summary>
        /// Runs the command line through the Windows command interpreter; true on exit code 0.
        /// </summary>
        public static bool ExecutaComando(string comando) => ExecutaComando(comando, out _);

        public static bool ExecutaComando(string comando, out string saida)
        {
            var info = new ProcessStartInfo("cmd.exe", "/c " + comando)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            using Process processo = Process.Start(info)!;
            saida = processo.StandardOutput.ReadToEnd();
            processo.WaitForExit();
            return processo.ExitCode == 0;
        }

        public static string Base64Decode(string texto) => Encoding.UTF8.GetString(Convert.FromBase64String(texto));

        /// <summary>
        /// The [Description] text of an enum value, or its name when it has none.
        /// </summary>
        public static string DescricaoEnum(Enum valor)
        {
            var campo = valor.GetType().GetField(valor.ToString());
            var descricao = campo == null ? null : (DescriptionAttribute?)Attribute.GetCustomAttribute(campo, typeof(DescriptionAttribute));
            return descricao?.Description ?? valor.ToString();
        }
    }
}
