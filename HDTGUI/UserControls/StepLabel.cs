/*
 * Adds nothing to DiagnosticsText; only its type name differs.
 */
namespace HDTGUI.UserControls
{
    public class StepLabel : DiagnosticsText
    {
    }
}
