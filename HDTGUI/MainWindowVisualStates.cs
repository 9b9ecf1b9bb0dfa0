using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HDTGUI.UserControls;

namespace HDTGUI
{
    public class MainWindowVisualStates
    {
        private readonly MainWindow w;
        private State state;
        private bool clubEnabled;

        public MainWindowVisualStates(MainWindow w)
        {
            this.w = w;
        }

        public CheckBox[] BallCheckBoxes => new[] { w.CB_Ball_Launch, w.CB_Ball_Speed, w.CB_Ball_Spin, w.CB_Ball_Elevation, w.CB_Ball_Azimuth, w.CB_Ball_Other };

        public CheckBox[] ClubCheckBoxes => new[] { w.CB_Club_Data, w.CB_Club_Speed, w.CB_Club_AoA, w.CB_Club_LoftLie, w.CB_Club_Face, w.CB_Club_Path, w.CB_Club_Other };

        private DiagnosticsText[] Diagnostics => new[] { w.FwVersionContainer, w.GamesContainer, w.CurrentGameContainer, w.StatusCodesContainer, w.InternetContainer, w.ConnectionContainer, w.ValidationContainer };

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
                int step = value.ToString()[4] - '0';
                var borders = new[] { w.Step1Border, w.Step2Border, w.Step3Border, w.Step4Border };
                var labels = new[] { w.StepLabelCol1, w.StepLabelCol2, w.StepLabelCol3, w.StepLabelCol4 };
                for (int n = 1; n <= 4; n++)
                {
                    string look = n < step ? "Success" : n > step ? "" : value.ToString().Substring(6);
                    Brush brush = look == "Error" ? BlockColors.BlockColorError : look == "" ? BlockColors.BorderColorDefault : BlockColors.BlockColorActive;
                    labels[n - 1].ContentText = $"Step {n} {look}";
                    labels[n - 1].Foreground = brush;
                    borders[n - 1].BorderBrush = brush;
                    borders[n - 1].BorderThickness = new Thickness(2);
                    borders[n - 1].IsEnabled = n <= step;
                }
                w.SendButton.IsEnabled = value == State.Step4_Active || value == State.Step4_Error;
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
