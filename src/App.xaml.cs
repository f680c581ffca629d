using GerenciadorQUAVOTO.CasosDeUso.Intranet;
using GerenciadorQUAVOTO.Views;
using System;
using System.Windows;

namespace GerenciadorQUAVOTO
{
    public partial class App : Application
    {
        /// <summary>
        /// Without a working intranet session the login opens first; closing it without signing
        /// in ends the program. Then the main window opens.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (!SessaoValida())
            {
                Registros.autenticacaoAtual = null;
                new LoginIntranet().ShowDialog();
            }
            if (!Registros.autenticadoNaIntranet)
            {
                Shutdown();
                return;
            }
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow = new JanelaPrincipal();
            MainWindow.Show();
        }

        private static bool SessaoValida()
        {
            if (!Registros.autenticadoNaIntranet) return false;
            try
            {
                return new ObterDadosUsuarioAtual().Obter();
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
