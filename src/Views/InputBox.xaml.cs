/*
 * Modal one-field prompt. ObterValor builds the window, sets its title, label and default text,
 * and blocks in ShowDialog. It then returns the typed text, or the default if Cancel was pressed.
 */
using System.Windows;
using System.Windows.Controls;

namespace GerenciadorQUAVOTO.Views
{
    public partial class InputBox : Window
    {
        /// <summary>
        /// Only Cancel sets this. Closing with OK or the window's own close button leaves it false,
        /// so the typed text is returned.
        /// </summary>
        private bool cancelado = false;

        public InputBox()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnCancela_Click(object sender, RoutedEventArgs e)
        {
            cancelado = true;
            Close();
        }

        public static string ObterValor(string Titulo, string Label = "", string ValorPadrao = "")
        {
            var inputBox = new InputBox();

            // With no label the title is reused, e.g. ObterValor("Nome") shows the label "Nome:".
            if (Label == "") { 
                Label = Titulo; 

            }
            inputBox.Title = Titulo;
            inputBox.txtValor.Text = ValorPadrao;
            inputBox.lbNomeDoDadoSolicitado.Content = Label + ":";
            inputBox.ShowDialog();

            return inputBox.cancelado ? ValorPadrao : inputBox.txtValor.Text;
        }
    }
}
