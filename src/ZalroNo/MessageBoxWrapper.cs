using System.Windows;

namespace GerenciadorQUAVOTO.ZalroNo
{
    public static class MessageBoxWrapper
    {
        /// <summary>
        /// Shows the box on the owner's dispatcher, so a worker thread may call it.
        /// </summary>
        public static MessageBoxResult Show(string texto, string titulo, MessageBoxButton botoes, MessageBoxImage imagem, Window? dono = null)
        {
            if (dono == null)
                return MessageBox.Show(texto, titulo, botoes, imagem);
            return dono.Dispatcher.Invoke(() => MessageBox.Show(dono, texto, titulo, botoes, imagem));
        }
    }
}
