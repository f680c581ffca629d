/*
 * Lists the catalogued stations, lets the user add, edit and remove them, and scans the selected
 * network routes for stations to add. The constructor reads the preferred address and routes from
 * NetworkBrowser, pre-selects the route of the preferred network and loads the stations from
 * Registros into Estacoes. AtualizarGridEstacoes mirrors Estacoes into EstacoesGrid for the grid.
 * Additions and removals change only memory and set ExistemAlteracoesNaoSalvas, and removed
 * stations are queued until Salvar writes the list and deletes the queued ones. A scan runs on a
 * worker task that collects hits in EstacoesEncontradas, while the close button doubles as its
 * cancel through the interromperProcessamento flag.
 */
using Flurl.Http;
using GerenciadorQUAVOTO.Comum;
using GerenciadorQUAVOTO.Modelos;
using GerenciadorQUAVOTO.ZalroNo;
using GerenciadorQUAVOTO.Views.Modelos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace GerenciadorQUAVOTO.Views
{
    public partial class CatalogoQUAVOTO : System.Windows.Window
    {
        /// <summary>
        /// Set by the close button while a scan runs and read by the worker loops; the scan's
        /// continuation sets it back to false so the next scan starts uncancelled.
        /// </summary>
        private bool interromperProcessamento = false;
        public ObservableCollection<EstacaoDataGridItem> EstacoesGrid { get; set; }
        public List<Estacao> Estacoes { get; set; }
        public ObservableCollection<RegistroDeRota> Rotas { get; set; }
        /// <summary>
        /// Filled from the worker task during a scan and moved into Estacoes on the UI thread once
        /// the scan ends; cleared at the start of each scan.
        /// </summary>
        public List<Estacao> EstacoesEncontradas = new List<Estacao>();
        /// <summary>
        /// Stations removed since the last save; their stored copies are deleted only when Salvar
        /// succeeds in writing the current list.
        /// </summary>
        public List<Estacao> EstacoesParaRemoverAoSalvar = new List<Estacao>();
        public bool FechadoPeloUsuario { get; set; }
        public bool ExistemAlteracoesNaoSalvas { get; set; } = false;
        public CatalogoQUAVOTO()
        {
            InitializeComponent();
            // A zero-height row keeps the progress panel hidden until a scan starts.
            rdProgressPanel.Height = new GridLength(0);
            NetworkBrowser.Init();
            RegistroDeIP ripPreferencial = NetworkBrowser.IPPreferencial();
            int cidr = IpHelpers.MaskToCidr(ripPreferencial.mascara.ToString());
            edTimeout.Text = NetworkBrowser.timeoutAtual.ToString();
            edRetentativas.Text = NetworkBrowser.retentativasAtual.ToString();
            lbIpPreferencial.Content = $"IP preferencial: {ripPreferencial.ip}/{cidr}";
            var seg = new IPSegment(ripPreferencial.ip.ToString(), ripPreferencial.mascara.ToString());
            lbRedePreferencial.Content = $"Rede preferencial: {IpHelpers.ToIpString(seg.NetworkAddress)}/{cidr}";
            Rotas = new ObservableCollection<RegistroDeRota>();
            // Only routes whose destination and mask pass DestinoValido are offered, and the one
            // whose destination text equals the preferred network address starts selected, so a
            // scan without changes covers the preferred network.
            foreach (var item in NetworkBrowser.Rotas)
            {
                if (NetworkBrowser.DestinoValido(item.destino, item.mascara))
                {
                    if (item.destino.ToString() == IpHelpers.ToIpString(seg.NetworkAddress))
                    {
                        item.selecionado = true;
                    }
                    Rotas.Add(item);
                }
            }
            dgOutrasRotas.DataContext = this;
            Estacoes = Registros.CarregaEstacoes();
            AtualizarGridEstacoes();
            dgEstacoes.DataContext = this;
        }
        private void AtualizarGridEstacoes()
        {
            // The same collection is cleared and refilled rather than replaced, so the grid bound
            // to it keeps receiving its change notifications.
            EstacoesGrid = EstacoesGrid ?? new ObservableCollection<EstacaoDataGridItem>();
            EstacoesGrid.Clear();
            foreach (Estacao item in Estacoes)
            {
                EstacoesGrid.Add(new EstacaoDataGridItem { EnderecoIP = item.enderecoIP, Nome = item.ObterNome() });
            }
        }
        /// <summary>
        /// Used both by the add dialog and at the end of a scan; returns false for null or for an
        /// address already in Estacoes, so a rescan adds nothing for stations already catalogued,
        /// and true after adding and marking the list unsaved.
        /// </summary>
        private bool AdicionaEstacaoCallBack(Estacao estacao)
        {
            if (estacao == null)
            {
                new Log("CatalogoQUAVOTO.AdicionaEstacaoCallback").Warn("estacao esta null. impossivel adicionar");
                return false;
            }
            if (Estacoes.Count > 0 && Estacoes.Where(e => e.enderecoIP == estacao.enderecoIP).Count() > 0)
            {
                return false;
            }
            Estacoes.Add(estacao);
            AtualizarGridEstacoes();
            ExistemAlteracoesNaoSalvas = true;
            return true;
        }
        private void AtivarControles(bool ativar = true)
        {
            // Showing the panel sizes its row to the panel's current height; while controls are
            // off, the close button is relabelled Cancelar and stops the scan instead of closing.
            rdProgressPanel.Height = ativar ? new GridLength(0) : new GridLength(spProgressPanel.ActualHeight);
            spProgressPanel.Visibility = ativar ? Visibility.Hidden : Visibility.Visible;
            btnLocalizar.IsEnabled = ativar;
            expOpcoes.IsEnabled = ativar;
            btnAdicionar.IsEnabled = ativar;
            btnEditar.IsEnabled = ativar;
            btnRemover.IsEnabled = ativar;
            btnSalvar.IsEnabled = ativar;
            btnLimpar.IsEnabled = ativar;
            dgOutrasRotas.IsEnabled = ativar;
            dgEstacoes.IsEnabled = ativar;
            btnFechar.Content = ativar ? "Fechar" : "Cancelar";
        }
        private void DesativarControles() => AtivarControles(false);
        private void btnLocalizar_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult mbr = MessageBoxWrapper.Show("A auto-detecção consiste na varredura das sub-redes locais para a localização de estações com sistemas do ERP GalraRo instalados, o que, a depender da topologia e número de nós, pode ser um processo demorado. Ela depende ainda de configurações de firewall que permitam o tráfego ICMP e TCP/IP. Por favor, certifique-se de que as condições já estejam atendidas antes de iniciar.\n\nProsseguir?", "Localizar estações QUAVOTO", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, this);
            if (mbr == MessageBoxResult.No)
            {
                return;
            }
            // Runs on a worker thread, so every label and progress bar update is posted through
            // the control's Dispatcher.
            System.Action Buscar = () =>
            {
                Action<uint> AvancaPB = i =>
                {
                    pbAcaoProgresso.Value = i;
                };
                Action<string> SetText = s =>
                {
                    lbAcaoEmProcesso.Content = s;
                };
                lbAcaoEmProcesso.Dispatcher.BeginInvoke(SetText, new[] { "Procuranto estações..." });

                List<uint> _RequestedIPS = new List<uint>();

                // A cancel makes the host loop below break, and this check then ends the scan
                // before the next route starts.
                foreach (var item in this.Rotas)
                {
                    if (interromperProcessamento)
                    {
                        return;
                    }
                    // Counts hits in the current route only, for the status text.
                    uint _numHostsEncontrados = 0;
                    if (item.selecionado)
                    {
                        _RequestedIPS.Clear();

                        var seg = new IPSegment(item.destino.ToString(), item.mascara.ToString());
                        uint contaEnderecosVisitados = 0;
                        int cidr = IpHelpers.MaskToCidr(item.mascara.ToString());
                        pbAcaoProgresso.Dispatcher.BeginInvoke(AvancaPB, new object[] { 0u });
                        foreach (uint host in seg.Hosts())
                        {
                            if (interromperProcessamento)
                            {
                                break;
                            }
                            string ipText = IpHelpers.ToIpString(host);
                            lbAcaoEmProcesso.Dispatcher.BeginInvoke(SetText, new[] { $"Procurando subrede {item.destino}/{cidr}, IP: {ipText}... {_numHostsEncontrados} Encontrada(s)" });
                            contaEnderecosVisitados++;
                            // Progress is an integer percentage of the route's hosts: with
                            // NumberOfHosts 254, the 127th address gives 12700 / 254 = 50.
                            pbAcaoProgresso.Dispatcher.BeginInvoke(AvancaPB, (contaEnderecosVisitados * 100 / seg.NumberOfHosts));
                            if (BuscaEnderecoQUAVOTO(ipText))
                            {
                                _numHostsEncontrados++;
                            }
                        }
                    }
                }
            };

            // Cleared here, on the UI thread, before the worker starts adding to it.
            EstacoesEncontradas.Clear();
            pbAcaoProgresso.Value = 0;
            DesativarControles();
            // The continuation runs on the UI context captured here, whether the scan finished or
            // was cancelled, so stations found before a cancel are still added and the controls
            // come back.
            System.Threading.Tasks.Task.Run(Buscar).ContinueWith(task =>
            {
                interromperProcessamento = false;
                AdicionaEstacoesEncontradas();
                AtivarControles(true);
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.FromCurrentSynchronizationContext());
        }
        private void AdicionaEstacoesEncontradas()
        {
            foreach (var item in EstacoesEncontradas)
            {
                AdicionaEstacaoCallBack(item);
            }
        }
        /// <summary>
        /// Any non-null result of ValidaEstacao counts as a hit and is kept for the end of the
        /// scan; called on the worker thread.
        /// </summary>
        private bool BuscaEnderecoQUAVOTO(string ip)
        {
            Estacao? _estacao = NetworkBrowser.ValidaEstacao(ip);
            if (_estacao != null)
            {
                EstacoesEncontradas.Add(_estacao);
                return true;
            }
            return false;
        }
        private void btnFechar_Click(object sender, RoutedEventArgs e)
        {
            // Only closing asks about unsaved changes; a cancel during a scan goes straight through.
            if (ExistemAlteracoesNaoSalvas && btnLocalizar.IsEnabled)
            {
                var resul = MessageBox.Show("Existem alterações não salvas. Deseja realmente sair?", "Sair", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (resul == MessageBoxResult.No)
                {
                    return;
                }
            }
            // An enabled Localizar button means no scan is running; otherwise the click only
            // raises the cancel flag and the window stays open.
            if (btnLocalizar.IsEnabled)
            {
                FechadoPeloUsuario = true;
                Close();
            }
            else
            {
                interromperProcessamento = true;
            }

        }
        private void btnRemover_Click(object sender, RoutedEventArgs e)
        {
            // Returns the status of the station whose address matches the given grid row's
            // address.
            System.Func<string, StatusDaEstacaoCompleto?> ObtenhaEstacao = (enderecoIp) =>
            {
                return (Estacoes is null ? new List<Estacao>() : Estacoes).First(estacao_ => estacao_.enderecoIP == enderecoIp)?.status;
            };
            if (dgEstacoes.SelectedItem != null && ((dgEstacoes.SelectedItem as EstacaoDataGridItem).EnderecoIP).Pipe(ObtenhaEstacao) != null)
            {
                StatusDaEstacaoCompleto status = ObtenhaEstacao((dgEstacoes.SelectedItem as EstacaoDataGridItem).EnderecoIP);
                // Found by the selected row's address, since a sorted grid's row index does not
                // index Estacoes.
                Estacao estacao = Estacoes.First(estacao_ => estacao_.enderecoIP == (dgEstacoes.SelectedItem as EstacaoDataGridItem).EnderecoIP);
                // The prompt shows the status's station name; on Yes the station leaves the list
                // and is queued so Salvar deletes its stored copy.
                if (dgEstacoes.SelectedIndex >= 0 && MessageBoxWrapper.Show("Confirma a exclusão de " + status.nome_da_estacao + "?", "Excluir", MessageBoxButton.YesNo, MessageBoxImage.Warning, this) == MessageBoxResult.Yes)
                {
                    Estacoes.Remove(estacao);
                    AtualizarGridEstacoes();
                    EstacoesParaRemoverAoSalvar.Add(estacao);
                    ExistemAlteracoesNaoSalvas = true;
                }
            }
        }

        private void btnAdicionar_Click(object sender, RoutedEventArgs e)
        {
            // The dialog adds through AdicionaEstacaoCallBack, which refreshes the grid and marks
            // the list unsaved.
            new AdicionaEstacao(AdicionaEstacaoCallBack).ShowDialog();
        }

        private void btnSalvar_Click(object sender, RoutedEventArgs e)
        {
            // Writes the current list first, then deletes the stations removed since the last
            // save; when a station cannot be written, nothing is deleted and the changes stay unsaved.
            if (!Registros.SalvaEstacoes(new List<Estacao>(Estacoes)))
            {
                MessageBoxWrapper.Show("Não foi possível salvar todas as estações.", "Salvar estações", MessageBoxButton.OK, MessageBoxImage.Error, this);
                return;
            }
            foreach (var item in EstacoesParaRemoverAoSalvar)
            {
                Registros.ExcluiEstacao(item);
            }
            // Cleared only after the deletions ran, so a later save does not repeat them.
            EstacoesParaRemoverAoSalvar.Clear();
            ExistemAlteracoesNaoSalvas = false;
            MessageBoxWrapper.Show("Arquivo salvo com sucesso.", "Salvar estações", MessageBoxButton.OK, MessageBoxImage.Information, this);
        }

        /// <summary>
        /// Empties the list after confirmation; as with Remover, the stored folders go at Salvar.
        /// </summary>
        private void btnLimpar_Click(object sender, RoutedEventArgs e)
        {
            if (Estacoes.Count > 0 && MessageBoxWrapper.Show("Confirma a exclusão de todas as estações?", "Limpar", MessageBoxButton.YesNo, MessageBoxImage.Warning, this) == MessageBoxResult.Yes)
            {
                EstacoesParaRemoverAoSalvar.AddRange(Estacoes);
                Estacoes.Clear();
                AtualizarGridEstacoes();
                ExistemAlteracoesNaoSalvas = true;
            }
        }

        private void edTimeout_LostFocus(object sender, RoutedEventArgs e)
        {
            // A parsed value, zero or negative included, is stored on NetworkBrowser as is; any
            // other text is replaced with the current value.
            if (int.TryParse(edTimeout.Text, out int outValue))
            {
                NetworkBrowser.timeoutAtual = outValue;
            }
            else
            {
                edTimeout.Text = NetworkBrowser.timeoutAtual.ToString();
            }
        }

        private void edRetentativas_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same rule as the timeout field, applied to the retry count.
            if (int.TryParse(edRetentativas.Text, out int outValue))
            {
                NetworkBrowser.retentativasAtual = outValue;
            }
            else
            {
                edRetentativas.Text = NetworkBrowser.retentativasAtual.ToString();
            }
        }
        private void editarEstacaoSelecionada()
        {
            if (dgEstacoes.SelectedItem != null)
            {
                // The dialog receives the Estacao object held in Estacoes, found by the selected
                // row's address.
                var estacao = (Estacoes is null ? new List<Estacao>() : Estacoes).First(estacao_ => estacao_.enderecoIP == (dgEstacoes.SelectedItem as EstacaoDataGridItem).EnderecoIP);
                new GerenciadorDeEstacao(estacao).ShowDialog();

            }
        }
        private void dgEstacoes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            editarEstacaoSelecionada();
        }

        private void btnEditar_Click(object sender, RoutedEventArgs e)
        {
            editarEstacaoSelecionada();
        }
    }
}
