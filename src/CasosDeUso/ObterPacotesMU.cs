using Flurl.Http;
using GerenciadorQUAVOTO.Comum;
using GerenciadorQUAVOTO.Modelos;
using System;
using YamlDotNet.Serialization;

namespace GerenciadorQUAVOTO.CasosDeUso
{
    /// <summary>
    /// The vendor's package catalogue.
    /// </summary>
    public class ObterPacotesMU
    {
        private readonly string url;

        public ObterPacotesMU(string url = Registros.URL_PACOTES_MU)
        {
            this.url = url;
        }

        /// <summary>
        /// Downloads the catalogue and saves it; when the download fails, the saved copy is read.
        /// Null when neither can be had.
        /// </summary>
        public PacotesMU? Obter()
        {
            try
            {
                Registros.SalvaPacotesMU(new DeserializerBuilder().Build().Deserialize<PacotesMU>(url.GetStringAsync().Result));
                return Registros.pacotesMU;
            }
            catch (Exception ex)
            {
                new Log(nameof(ObterPacotesMU)).Warn("Falha ao baixar o catálogo de pacotes: " + ex.GetBaseException().Message);
            }
            try
            {
                Registros.CarregaPacotesMU();
                return Registros.pacotesMU;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
