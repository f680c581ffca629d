/*
 * A settings menu window where each of four buttons opens a separate tool window as a modal
 * dialog, and pressing Escape closes the menu.
 */
using GerenciadorQUAVOTO.Views;
using System.Windows;
using System.Windows.Input;

namespace GerenciadorQUAVOTO.Views
{
    public partial class MenuConfiguracoes : Window
    {
        public MenuConfiguracoes()
        {
            InitializeComponent();
            // PreviewKeyDown tunnels down from the window before the focused button sees the key,
            // so Escape closes the menu whichever control has focus.
            PreviewKeyDown += new KeyEventHandler(PreverTeclas);
            // The window's height follows its content, while its width stays as set elsewhere.
            this.SizeToContent = SizeToContent.Height;
        }

        private void ExibeJanela(Window janela)
        {
            // ShowDialog blocks until the tool window closes, so only one tool at a time can be
            // opened from this menu.
            janela.ShowDialog();
        }

        private void btnCatalogadorDeEstacoes_Click(object sender, RoutedEventArgs e)
        {
            ExibeJanela(new CatalogoQUAVOTO());
        }

        private void btnConfiguradorDeFiltros_Click(object sender, RoutedEventArgs e)
        {
            ExibeJanela(new ConfiguradorDeFiltros());
        }

        private void btnCompositorDeFiltros_Click(object sender, RoutedEventArgs e)
        {
            ExibeJanela(new FiltrosDeVersoes());
        }

        private void btnCompositorDeGrupos_Click(object sender, RoutedEventArgs e)
        {
            ExibeJanela(new GruposDeEstacoes());
        }

        private void PreverTeclas(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) this.Close();
        }
    }
}
