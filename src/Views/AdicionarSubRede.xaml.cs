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
            // IPAddress.Parse throws on text it cannot read, so only parseable input reaches the
            // IPv4 check below.
            if (IPAddress.Parse(ipfEnderecoIP.IpAddress).AddressFamily != AddressFamily.InterNetwork)
            {
                MessageBox.Show("Endereço de IP inválido!");
                ipfEnderecoIP.Focus();
                return;
            }

            if (IPAddress.Parse(ipfMascaraSubrede.IpAddress).AddressFamily != AddressFamily.InterNetwork)
            {
                MessageBox.Show("Máscara de rede inválida!");
                ipfMascaraSubrede.Focus();
                return;
            }

            if (IPAddress.Parse(ipfRoteadorSubrede.IpAddress).AddressFamily != AddressFamily.InterNetwork)
            {
                MessageBox.Show("Endereço de gateway inválido!");
                ipfRoteadorSubrede.Focus();
                return;
            }

            // Success or failure is whatever the route command reports; the window stays open
            // either way so the user can add another route.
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
