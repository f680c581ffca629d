/*
 * Shows one station's status and lets the user change its two force-update flags. The constructor
 * that takes an Estacao fills a label/value list from the station's status, sets the two check
 * boxes from its stored flags and builds a tree of installed systems. The shared check-box handler
 * enables the apply button only while a box differs from its stored flag. The apply handler sends
 * a change only for each flag that differs, then copies the boxes into the status, passes the
 * station to Registros.SalvaEstacao and disables the button. The stored flags are the baseline
 * that both handlers compare against.
 */
using GerenciadorQUAVOTO.CasosDeUso;
using GerenciadorQUAVOTO.ZalroNo;
using GerenciadorQUAVOTO.Modelos;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;

namespace GerenciadorQUAVOTO.Views
{
    /// <summary>
    /// Interaction logic for GerenciadorDeEstacao.xaml
    /// </summary>
    public partial class GerenciadorDeEstacao : Window
    {
        /// <summary>
        /// Set by the constructor that takes an Estacao; the parameterless constructor leaves it
        /// unset.
        /// </summary>
        private Estacao? estacao;

        /// <summary>
        /// Reads through estacao on every access, so flags written in the apply handler are what
        /// later comparisons see.
        /// </summary>
        private StatusDaEstacaoCompleto statusDaEstacao => estacao.status;

        public GerenciadorDeEstacao()
        {
            InitializeComponent();

        }

        /// <summary>
        /// estacao must be assigned before the list, check boxes and tree are filled, because all
        /// of them read statusDaEstacao.
        /// </summary>
        public GerenciadorDeEstacao(Estacao estacao)
        {
            InitializeComponent();
            this.estacao = estacao;

            // One anonymous row per status field, in this fixed order; each row exposes Metadata
            // as the label and Valor as the value.
            lvStatusDaEstacao.ItemsSource = (new List<object> {
                new {Metadata="Nome da estação",Valor=statusDaEstacao.nome_da_estacao},
                new {Metadata="Endereços IPv4",Valor=statusDaEstacao.enderecos_ipv4},
                new {Metadata="Endereço preferencial IPv4",Valor=statusDaEstacao.endereco_preferencial_ipv4},
                new {Metadata="Versão SRVCusto",Valor=statusDaEstacao.versao_srvcusto},
                new {Metadata="Última operação bem-sucedida",Valor=statusDaEstacao.ultima_operacao_bem_sucedida},
                new {Metadata="Data última operação",Valor=statusDaEstacao.data_ultima_operacao},
                new {Metadata="Usando catálogo fixo",Valor=statusDaEstacao.usando_catalogo_fixo},
                new {Metadata="Usando filtros de pacotes",Valor=statusDaEstacao.usando_filtros_de_pacotes},
                new {Metadata="Serviço TS ativo",Valor=statusDaEstacao.servico_ts_ativo},
                new {Metadata="Servidor de download",Valor=statusDaEstacao.servidor_de_download},
                new {Metadata="Porta servidor de download",Valor=statusDaEstacao.porta_servidor_de_download},
                new {Metadata="Versão do QUAVOTO",Valor=statusDaEstacao.versao_do_quavoto},
                new {Metadata="Versão pacotes MU",Valor=statusDaEstacao.versao_pacotes_mu},
                new {Metadata="Versão programas",Valor=statusDaEstacao.versao_programas},
                new {Metadata="Versão runtime",Valor=statusDaEstacao.versao_runtime}
            });

            // The boxes start equal to the stored flags, so cbsForcarOperacoesClick sees no
            // difference until the user toggles one.
            cbForcarSRVCusto.IsChecked = statusDaEstacao.forcar_atualizacao_srvcusto;
            cbForcarEnterprise.IsChecked = statusDaEstacao.forcar_atualizacao_enterprise;

            listarSistemasInstalados();
        }

        /// <summary>
        /// One root node per installation location. Its children are the systems in the location's
        /// root directory, followed by one node for each subdirectory that holds that
        /// subdirectory's systems. Folder nodes keep their name in Tag, and system nodes keep the
        /// raw sistema value.
        /// </summary>
        private void listarSistemasInstalados()
        {
            var instalacoes = estacao.status.instalacoes;

            // Clearing first means a second call rebuilds the tree instead of appending
            // duplicates.
            tvSistemasInstalados.Items.Clear();

            foreach (var localizacao in instalacoes)
            {

                var item = new TreeViewItem();

                item.Header = localizacao.raiz.nome;
                item.Tag = localizacao.raiz.nome;

                foreach (var sistema in localizacao.raiz.sistemas)
                {
                    var itemSistema = new TreeViewItem();

                    // The header joins the friendly name and the version, e.g. a system at version
                    // 2.1 shows "<friendly name> - 2.1".
                    itemSistema.Header = Utils.NomeAmigavel(sistema.sistema) + " - " + sistema.versao;
                    itemSistema.Tag = sistema.sistema;
                    item.Items.Add(itemSistema);
                }

                foreach (var subdiretorio in localizacao.subdiretorios)
                {
                    var itemSubdiretorio = new TreeViewItem();
                    itemSubdiretorio.Header = subdiretorio.nome;
                    itemSubdiretorio.Tag = subdiretorio.nome;
                    foreach (var sistema in subdiretorio.sistemas)
                    {
                        var itemSistema = new TreeViewItem();
                        itemSistema.Header = Utils.NomeAmigavel(sistema.sistema) + " - " + sistema.versao;
                        itemSistema.Tag = sistema.sistema;
                        itemSubdiretorio.Items.Add(itemSistema);
                    }
                    item.Items.Add(itemSubdiretorio);
                }

                tvSistemasInstalados.Items.Add(item);
            }
        }

        private void btnAplicarConfiguracoesEstacao_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A change is sent to the station's address only when its box differs from the
                // stored flag, so an unchanged flag makes no call.
                if (statusDaEstacao.forcar_atualizacao_srvcusto != cbForcarSRVCusto.IsChecked.Value)
                {
                    new AlterarForcarAtualizacaoSRVCusto(estacao.enderecoIP).Alterar( cbForcarSRVCusto.IsChecked.Value);
                }
                if (statusDaEstacao.forcar_atualizacao_enterprise != cbForcarEnterprise.IsChecked.Value)
                {
                    new AlterarForcarAtualizacaoEnterprise(estacao.enderecoIP).Alterar(cbForcarEnterprise.IsChecked.Value);
                }

                // These run only after both calls return. If either call throws, the catch runs
                // and neither stored flag is updated, so the button logic still sees a difference.
                statusDaEstacao.forcar_atualizacao_srvcusto = cbForcarSRVCusto.IsChecked.Value;
                statusDaEstacao.forcar_atualizacao_enterprise = cbForcarEnterprise.IsChecked.Value;

                Registros.SalvaEstacao(estacao);

                System.Windows.MessageBox.Show("Configurações aplicadas com sucesso!","Sucesso",MessageBoxButton.OK,MessageBoxImage.Information);

                // After the update the boxes match the stored flags again, so there is nothing
                // left to apply.
                btnAplicarConfiguracoesEstacao.IsEnabled = false;

            }
            catch(Exception ex)
            {
                // Any exception from the change calls or the save is shown with its message, and
                // the button keeps its current state.
                System.Windows.MessageBox.Show("Erro ao aplicar configurações: " + ex.Message,"Erro",MessageBoxButton.OK,MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shared by both check boxes: the button is enabled while at least one box differs from
        /// its stored flag, so toggling the same box twice disables it again.
        /// </summary>
        private void cbsForcarOperacoesClick(object sender, RoutedEventArgs e)
        {
            btnAplicarConfiguracoesEstacao.IsEnabled = (
                cbForcarSRVCusto.IsChecked.Value != statusDaEstacao.forcar_atualizacao_srvcusto ||
                cbForcarEnterprise.IsChecked.Value != statusDaEstacao.forcar_atualizacao_enterprise
            );
        }
    }
}
