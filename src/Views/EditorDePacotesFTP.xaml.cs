/*
 * Window with no behavior beyond loading its markup-defined layout.
 */
using System.Windows;

namespace GerenciadorQUAVOTO.Views
{
	public partial class EditorDePacotesFTP : Window
	{
		public EditorDePacotesFTP()
		{
			InitializeComponent();
		}
	}
}
