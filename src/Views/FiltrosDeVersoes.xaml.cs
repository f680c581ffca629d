/*
 * Lets the user build named version filters and remove them, editing a copy of the client settings
 * loaded when the window opens. The filter list box and the package combo are filled from that
 * copy and from the package catalogue. Choosing a package lists its FTP versions so that some of
 * them can be picked. Add and Remove change the copy's lists and then refresh the list box. OK
 * writes the whole copy back, and Cancel just closes, so the copy is dropped.
 */
using GerenciadorQUAVOTO.Comum.Filtram;
using GerenciadorQUAVOTO.Modelos;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GerenciadorQUAVOTO.Views
{
    /// <summary>
    /// Composes the version filters: a name, a catalogue package and the versions allowed out of
    /// its FTP versions. Nothing is saved until OK.
    /// </summary>
    public partial class FiltrosDeVersoes : Window
    {
        /// <summary>
        /// Loaded once per window. The list boxes are bound to this object's own lists, so Add and
        /// Remove change what is shown.
        /// </summary>
        private readonly ConfiguracoesCliente configuracoes = Registros.CarregaConfiguracoes();

        public FiltrosDeVersoes()
        {
            InitializeComponent();
            lbFiltros.ItemsSource = configuracoes.filtros;
            // When the catalogue is null the combo stays empty, and Add can never pass its check.
            cbPacote.ItemsSource = Registros.pacotesMU?.pacotes;
        }

        private void cbPacote_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lbVersoes.ItemsSource = (cbPacote.SelectedItem as PacoteMU)?.versoes_no_ftp;
        }

        private void btnAdicionar_Click(object sender, RoutedEventArgs e)
        {
            string nome = txtNome.Text.Trim();
            // The name is trimmed before the check. The uniqueness check is an exact,
            // case-sensitive match against the filters already in the copy.
            if (nome == "" || cbPacote.SelectedItem == null || lbVersoes.SelectedItems.Count == 0 || configuracoes.filtros.Any(f => f.nome == nome))
            {
                MessageBox.Show("Informe um nome ainda não usado, o pacote e as versões permitidas.", Title);
                return;
            }
            configuracoes.filtros.Add(new FiltroDeVersoes
            {
                nome = nome,
                pacote = ((PacoteMU)cbPacote.SelectedItem).nome,
                versoes = lbVersoes.SelectedItems.Cast<string>().ToList()
            });
            // The bound list does not update the list box by itself, so it is re-read here.
            lbFiltros.Items.Refresh();
            txtNome.Text = "";
        }

        /// <summary>
        /// The removed filter is also taken from the groups it was assigned to.
        /// </summary>
        private void btnRemover_Click(object sender, RoutedEventArgs e)
        {
            if (lbFiltros.SelectedItem is FiltroDeVersoes filtro)
            {
                configuracoes.filtros.Remove(filtro);
                // Groups refer to filters by name, so the name is removed from every group's list.
                configuracoes.grupos.ForEach(g => g.filtros.Remove(filtro.nome));
                lbFiltros.Items.Refresh();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Registros.SalvaConfiguracoes(configuracoes);
            Close();
        }

        private void btnCancela_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
