/*
 * A user control showing one TextBlock, whose text ContentText reads and writes.
 */
using System.Windows.Controls;

namespace HDTGUI.UserControls
{
    public class DiagnosticsText : UserControl
    {
        private readonly TextBlock block = new TextBlock();

        public DiagnosticsText()
        {
            Content = block;
        }

        public string ContentText
        {
            get => block.Text;
            set => block.Text = value;
        }
    }
}
