/*
 * Dialog that sets Registros.UrlApiIntranet to the public URL, the mock URL, or a custom URL. A
 * custom URL is also written to api_intranet.url in the current directory and reloaded into the
 * text box the next time the dialog opens.
 */
using System;
using System.IO;
using System.Windows;

namespace GerenciadorQUAVOTO.Views
{
    public partial class SelecionarAPI : Window
    {
        public SelecionarAPI()
        {
            InitializeComponent();

            if (File.Exists("api_intranet.url"))
            {
                txtAPIOutra.Text = File.ReadAllText("api_intranet.url");
            }

        }

        // salvar
        private void btnSalvar_Click(object sender, RoutedEventArgs e)
        {
            // api intranet
            if (rdbAPIIntranet.IsChecked == true)
            {
                // Salvar a URL
                Registros.UrlApiIntranet = Registros.UrlApiIntranetPublica;
                // The public and mock choices do not touch the file, so a saved custom URL is
                // still offered later.
                this.DialogResult = true;
                return;
            }

            // api mockup
            if (rdbAPIMockup.IsChecked == true)
            {
                // Salvar a URL
                Registros.UrlApiIntranet = Registros.UrlApiIntranetMock;
                this.DialogResult = true;
                return;            
            }

            // outra opção

            if(txtAPIOutra.Text == "") {

                // Only a fully empty box is caught here. Whitespace falls through to the http
                // prefix check.
                MessageBox.Show(@"Informe a URL da API.");

                return;
            }

            if (!txtAPIOutra.Text.StartsWith("http"))
            {
                MessageBox.Show(@"A URL da API deve começar com http ou https.");

                return;
            }

            // se chegou aqui
            // salvar a url customizada
            File.WriteAllText("api_intranet.url", txtAPIOutra.Text);

            // The file is written before the assignment, so if the write throws, the setting is
            // left unchanged and the dialog stays open.
            Registros.UrlApiIntranet = txtAPIOutra.Text;
            this.DialogResult = true;

        }
    }
}
