/*
 * Window that checks three IPv4 fields (destination, mask and gateway) and asks
 * Route.AdicionaSubrede to add the route. It reports the result in a message box and stays open
 * either way.
 */
using GerenciadorQUAVOTO.ZalroNo;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Windows;

namespace GerenciadorQUAVOTO.Views
{
	public partial class AdicionarSubRede : Window
	{
		public AdicionarSubRede()
		{
			InitializeComponent();
        }

        private void btnAdicionar_Click(object sender, RoutedEventArgs e)
        {
            // Text that is not an address fails TryParse and gets the same message as a non-IPv4 one.
            if (!IPAddress.TryParse(ipfEnderecoIP.IpAddress, out IPAddress endereco) || endereco.AddressFamily != AddressFamily.InterNetwork)
            {
                MessageBox.Show("Endereço de IP inválido!");
                // Focus goes to the first field that fails, so the user can correct it. Later
                // fields are not checked until it passes.
                ipfEnderecoIP.Focus();
                return;
            }

            if (!IPAddress.TryParse(ipfMascaraSubrede.IpAddress, out IPAddress mascara) || mascara.AddressFamily != AddressFamily.InterNetwork)
            {
                MessageBox.Show("Máscara de rede inválida!");
                ipfMascaraSubrede.Focus();
                return;
            }

            if (!IPAddress.TryParse(ipfRoteadorSubrede.IpAddress, out IPAddress roteador) || roteador.AddressFamily != AddressFamily.InterNetwork)
            {
                MessageBox.Show("Endereço de gateway inválido!");
                ipfRoteadorSubrede.Focus();
                return;
            }

            // The raw field text is passed on, not the parsed addresses. Route parses it again and
            // builds the command from the parsed values.
            if (Route.AdicionaSubrede(ipfEnderecoIP.IpAddress, ipfMascaraSubrede.IpAddress, ipfRoteadorSubrede.IpAddress))
            {
                MessageBox.Show("Sub-rede adicionada com sucesso!");
                return;
            }else{
                MessageBox.Show("Erro ao adicionar sub-rede!");
                return;
            }
        }

	}
}
