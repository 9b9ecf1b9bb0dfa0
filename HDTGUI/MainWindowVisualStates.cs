/*
 * Paints the main window's four step panels and its diagnostic texts from the current State.
 * Setting CurrentState recolours every step's border and label and enables the Send button only in
 * step 4 active or error; ClubEnabled switches the club check boxes together; Init puts the window
 * in step 1 with every diagnostic shown as Unknown. The check-box and diagnostic arrays are built
 * afresh from the window's controls on each read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HDTGUI.UserControls;

namespace HDTGUI
{
    public class MainWindowVisualStates
    {
        private readonly MainWindow window;
        private State state;
        private bool clubEnabled;

        public MainWindowVisualStates(MainWindow window)
        {
            this.window = window;
        }

        public CheckBox[] BallCheckBoxes => new[] { window.CB_Ball_Launch, window.CB_Ball_Speed, window.CB_Ball_Spin, window.CB_Ball_Elevation, window.CB_Ball_Azimuth, window.CB_Ball_Other };

        public CheckBox[] ClubCheckBoxes => new[] { window.CB_Club_Data, window.CB_Club_Speed, window.CB_Club_AoA, window.CB_Club_LoftLie, window.CB_Club_Face, window.CB_Club_Path, window.CB_Club_Other };

        private DiagnosticsText[] Diagnostics => new[] { window.FwVersionContainer, window.GamesContainer, window.CurrentGameContainer, window.StatusCodesContainer, window.InternetContainer, window.ConnectionContainer, window.ValidationContainer };

        public bool ClubEnabled
        {
            get => clubEnabled;
            set
            {
                clubEnabled = value;
                foreach (var box in ClubCheckBoxes) box.IsEnabled = value;
            }
        }

        // Steps before the current one look done, the current one its state, later ones default and disabled
        public State CurrentState
        {
            get => state;
            set
            {
                state = value;
                // The step number is the fifth character of the state's name: Step3_Active gives
                // '3' - '0' = 3, so names must keep the StepN_ form with one digit.
                int step = value.ToString()[4] - '0';
                var borders = new[] { window.Step1Border, window.Step2Border, window.Step3Border, window.Step4Border };
                var labels = new[] { window.StepLabelCol1, window.StepLabelCol2, window.StepLabelCol3, window.StepLabelCol4 };
                for (int n = 1; n <= 4; n++)
                {
                    // The text after StepN_ is the look, e.g. Step2_Error gives Error; for
                    // Step3_Progress steps 1 and 2 show Success, 3 shows Progress and 4 nothing.
                    string look = n < step ? "Success" : n > step ? "" : value.ToString().Substring(6);
                    // Success, Active and Progress share the active colour; only Error is red and
                    // an empty look grey.
                    Brush brush = look == "Error" ? BlockColors.BlockColorError : look == "" ? BlockColors.BorderColorDefault : BlockColors.BlockColorActive;
                    labels[n - 1].ContentText = $"Step {n} {look}";
                    labels[n - 1].Foreground = brush;
                    borders[n - 1].BorderBrush = brush;
                    borders[n - 1].BorderThickness = new Thickness(2);
                    // The current step and those before it stay enabled.
                    borders[n - 1].IsEnabled = n <= step;
                }
                window.SendButton.IsEnabled = value == State.Step4_Active || value == State.Step4_Error;
            }
        }

        public void Init()
        {
            CurrentState = State.Step1_Active;
            UpdateAllDiagnosticsUnknown(BlockColors.BorderColorDefault);
        }

        public void SetDiagnosticTextColor(Brush brush, DiagnosticsText text)
        {
            text.Foreground = brush;
        }

        public void UpdateAllDiagnosticsUnknown(Brush brush)
        {
            foreach (var text in Diagnostics)
            {
                text.ContentText = "Unknown";
                SetDiagnosticTextColor(brush, text);
            }
        }
    }
}
