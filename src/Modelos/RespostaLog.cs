/*
 * Response that carries a log as a list of text lines.
 */
using System.Collections.Generic;

namespace GerenciadorQUAVOTO.Modelos
{
    public class RespostaLog
    {
        public List<string> log { get; set; }
    }
}
