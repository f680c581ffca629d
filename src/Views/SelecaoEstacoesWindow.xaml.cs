/*
 * Dialog that lists stations in a grid. Each station is wrapped in a view model that carries a
 * checkbox flag. The select-all handlers set every flag at once. Confirmar gathers the checked
 * stations into EstacoesSelecionadas and closes with DialogResult true. Cancelar closes with false
 * and leaves that list null, so callers should read it only after a true result.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GerenciadorQUAVOTO.Modelos;

namespace GerenciadorQUAVOTO.Views
{
    public partial class SelecaoEstacoesWindow : Window
    {
        public List<Estacao> EstacoesSelecionadas { get; private set; }
        private readonly List<EstacaoViewModel> _estacoesViewModel;
        /// <summary>
        /// Keeps a select-all handler from running again while another is still setting items.
        /// </summary>
        private bool _isUpdatingSelection = false;

        private class EstacaoViewModel : INotifyPropertyChanged
        {
            public Estacao EstacaoOriginal { get; }
            public string Nome => EstacaoOriginal.ObterNome();
            public string EnderecoIP => EstacaoOriginal.enderecoIP;

            private bool _isSelected;
            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    _isSelected = value;
                    // Raises the event on every set, even when the value is unchanged, so the
                    // bound grid checkbox refreshes after a select-all.
                    OnPropertyChanged(nameof(IsSelected));
                }
            }

            public EstacaoViewModel(Estacao estacao)
            {
                EstacaoOriginal = estacao;
                _isSelected = false;
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public SelecaoEstacoesWindow(List<Estacao> estacoes)
        {
            InitializeComponent();
            // Each wrapper starts unselected. A null list throws here.
            _estacoesViewModel = estacoes.Select(e => new EstacaoViewModel(e)).ToList();
            EstacoesGrid.ItemsSource = _estacoesViewModel;
        }

        private void SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (_isUpdatingSelection) return;
            _isUpdatingSelection = true;
            foreach (var vm in _estacoesViewModel) vm.IsSelected = true;
            _isUpdatingSelection = false;
        }

        private void SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_isUpdatingSelection) return;
            _isUpdatingSelection = true;
            foreach (var vm in _estacoesViewModel) vm.IsSelected = false;
            _isUpdatingSelection = false;
        }

        private void Confirmar_Click(object sender, RoutedEventArgs e)
        {
            // The stations keep the order of the input list. If nothing is checked, the list is
            // empty rather than null.
            EstacoesSelecionadas = _estacoesViewModel.Where(vm => vm.IsSelected).Select(vm => vm.EstacaoOriginal).ToList();
            DialogResult = true;
            Close();
        }

        private void Cancelar_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
