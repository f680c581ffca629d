/*
 * A package catalog: a version string and the PacoteMU entries it holds.
 */
using System.Collections.Generic;

namespace GerenciadorQUAVOTO.Modelos
{
    public class PacotesMU
    {
        public string versao { get; set; }
        public List<PacoteMU> pacotes { get; set; }
    }
}
