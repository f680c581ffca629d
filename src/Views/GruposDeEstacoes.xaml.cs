using System.Windows;
using System.Windows.Controls;

namespace GerenciadorQUAVOTO.Views
{
    public partial class GruposDeEstacoes : Window
    {
        /// <summary>
        /// Columns hold the groups, the catalogued stations and the stations in the group. The &gt;
        /// and &lt; buttons sit between the last two.
        /// </summary>
        public GruposDeEstacoes()
        {
            InitializeComponent();
        }

        private void btnAdicionar_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnAdicionaGrupo_Click(object sender, RoutedEventArgs e)
        {
            var novoGrupoEstacoes = InputBox.ObterValor("Novo Grupo de Estações","Nome:");
        }

        private void btnRemoveGrupo_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnRemover_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancela_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
