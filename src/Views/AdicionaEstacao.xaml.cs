/*
 * Lets the user type an IP address, checks on a worker thread that it is reachable and runs
 * QUAVOTO, and then fills in the station name from the validated station. The estacao field is
 * shared: the worker sets it, and the UI-thread continuation and the save path read it to decide
 * whether validation succeeded. Saving hands the station to the caller's callback, which accepts
 * or refuses it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GerenciadorQUAVOTO.ZalroNo;
using GerenciadorQUAVOTO.Modelos;
using System.Threading.Tasks;
using System.Threading;

namespace GerenciadorQUAVOTO.Views;

public partial class AdicionaEstacao : Window
{
    /// <summary>
    /// Null until a validation succeeds, and set back to null at the start of each validation and
    /// after a successful add.
    /// </summary>
    private Estacao? estacao;
    public event Func<Estacao, bool>? adicionarEstacaoCallback;

    public AdicionaEstacao(Func<Estacao, bool>? adicionarCallBack)
    {
        InitializeComponent();
        adicionarEstacaoCallback = adicionarCallBack;
    }


    private void btnValida_Click(object _sender, RoutedEventArgs _e)
    {
        validarEstacaoInformada(null);
    }

    private void validarEstacaoInformada(Action? callback = null)
    {
        pbWait.Visibility = Visibility.Visible;
        // The address is read here on the UI thread because WPF controls cannot be read from the
        // Task.Run worker.
        string ip = edEnderecoIP.IpAddress;

        Task.Run(() =>
        {
            // Reset so a failed or throwing validation leaves null for the continuation and the
            // save callback to test.
            estacao = null;
            try
            {
                bool alcancavel = NetworkBrowser.ehAlcancavel(ip);
                if (alcancavel && NetworkBrowser.ehServidorQUAVOTO(ip))
                {
                    estacao = NetworkBrowser.ValidaEstacao(ip);
                    MessageBoxWrapper.Show("Estação QUAVOTO validada com sucesso.", "Validar estação/endereço", MessageBoxButton.OK, MessageBoxImage.Information, this);
                }
                else
                {
                    MessageBoxWrapper.Show($"Não foi possível validar a estação. Motivo: {(alcancavel ? "Sem QUAVOTO" : "Não ancançável" )}.", "Validar estação/endereço", MessageBoxButton.OK, MessageBoxImage.Error, this);
                }
            }
            catch (Exception ex)
            {
                MessageBoxWrapper.Show("Falhou com a seguinte mensagem de erro: " + ex.Message + ".", "Validar estação/endereço", MessageBoxButton.OK, MessageBoxImage.Error, this);
            }

        }).ContinueWith(_ =>
        {
            // Runs on the UI thread through FromCurrentSynchronizationContext, so this method must
            // be called from the UI thread; the optional callback runs after every validation,
            // successful or not.
            pbWait.Visibility = Visibility.Hidden;
            if (estacao != null)
            {
                edNomeEstacao.Text = estacao.status!.nome_da_estacao;
            }
            Focus();
            callback?.Invoke();
        },
        CancellationToken.None,
        TaskContinuationOptions.ExecuteSynchronously,
        TaskScheduler.FromCurrentSynchronizationContext());
    }



    private void btnSalva_Click(object sender, RoutedEventArgs e)
    {

        // Saving without a prior validation of the address now typed first validates, and saves
        // only if that validation produced a station.
        if (estacao == null || estacao.enderecoIP != edEnderecoIP.IpAddress)
        {
            validarEstacaoInformada(() =>
            {
                if (estacao == null)
                {
                    MessageBox.Show("Não foi possível validar a estação");
                    return;
                }


                salvar();
            });
        }
        else
        {
            salvar();
        }
    }

    private void salvar()
    {
        // A station the callback refuses (already in the list) is reported and the window stays.
        if (adicionarEstacaoCallback?.Invoke(estacao!) == false)
        {
            MessageBoxWrapper.Show("Não foi possível incluir a estação.", "Adicionar estação", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        // With no callback the conditional Invoke yields null, which is not false, so the station
        // counts as accepted and this prompt appears.
        if (MessageBoxWrapper.Show("Estação incluída com sucesso. Adicionar outra?", "Adicionar estação", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        {
            // Yes clears the form and the stored station, so the next save validates again.
            edEnderecoIP.Clear();
            edNomeEstacao.Text = "";
            estacao = null;
            edEnderecoIP.Focus();
        }
        else
        {
            Close();
        }
    }
    private void btnFechar_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

}
