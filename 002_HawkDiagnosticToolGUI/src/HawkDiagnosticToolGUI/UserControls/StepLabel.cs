using System.Windows.Controls;

namespace HDTGUI.UserControls
{
    public class StepLabel : UserControl
    {
        private readonly TextBlock block = new TextBlock();

        public StepLabel()
        {
            Content = block;
        }

        public string Text
        {
            get => block.Text;
            set => block.Text = value;
        }
    }
}
