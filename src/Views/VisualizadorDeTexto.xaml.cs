/*
 * Window whose code only loads its XAML components.
 */
using System.Windows;
using System.Windows.Controls;

namespace GerenciadorQUAVOTO.Views
{
    public partial class VisualizadorDeTexto : Window
    {
        public VisualizadorDeTexto()
        {
            InitializeComponent();
        }
    }
}
