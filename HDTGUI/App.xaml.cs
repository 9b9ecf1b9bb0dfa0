namespace HDTGUI
{
    public partial class App : System.Windows.Application
    {
    }
}
