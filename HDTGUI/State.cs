/*
 * Steps of the main window; each name must keep the StepN_Look form that MainWindowVisualStates
 * parses.
 */
namespace HDTGUI
{
    public enum State
    {
        Step1_Active,
        Step2_Progress,
        Step2_Error,
        Step3_Active,
        Step3_Progress,
        Step4_Active,
        Step4_Progress,
        Step4_Error,
        Step4_Success
    }
}
