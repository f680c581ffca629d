/*
 * Sends the entered user name and password to AutenticarUsuario. When the response carries a
 * token, its token, client oid and user fields are stored in Registros.autenticacaoAtual and the
 * window closes.
 */
using GerenciadorQUAVOTO.CasosDeUso;
using GerenciadorQUAVOTO.Modelos;
using System.Windows;
using System.Windows.Controls;

namespace GerenciadorQUAVOTO.Views
{
    public partial class LoginIntranet : Window
    {
        public LoginIntranet()
        {
            InitializeComponent();
        }

        private void btnAutenticar_Click(object sender, RoutedEventArgs e)
        {
            var reposta = new CasosDeUso.Intranet.AutenticarUsuario(null)
                .Autenticar(txtUsuario.Text, txtSenha.Password)
                .RBang();
            // A null or empty token leaves the window open and stores nothing, so the user can try
            // again.
            if (!string.IsNullOrEmpty(reposta.Token))
            {
                Registros.autenticacaoAtual = new RespostaAutenticacaoIntranet
                {
                    token = reposta.Token,
                    oidCliente = reposta.OidCliente,
                    usuarioGalraro = reposta.UsuarioGalraro
                };
                Close();
            }
        }
    }
}
