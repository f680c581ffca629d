/*
 * Holds one station's IP address and name as a data grid row.
 */
namespace GerenciadorQUAVOTO.Views.Modelos
{
    public class EstacaoDataGridItem
    {
        public string EnderecoIP {get; set;}
        public string Nome {get; set;}
        
    }
}
