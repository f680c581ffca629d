using System.Windows.Controls;

namespace GerenciadorQUAVOTO.UserControls
{
    /// <summary>
    /// Text box where an IP address is typed; Clear() and Focus() come from TextBox.
    /// </summary>
    public class IpField : TextBox
    {
        public string IpAddress
        {
            get => Text.Trim();
            set => Text = value;
        }
    }
}
