/*
 * Shared brushes for the step panels: the active colour also marks finished steps, red marks an
 * error and grey the default.
 */
using System.Windows.Media;

namespace HDTGUI
{
    public static class BlockColors
    {
        public static readonly Brush BlockColorActive = Brushes.SteelBlue;
        public static readonly Brush BlockColorError = Brushes.Red;
        public static readonly Brush BorderColorDefault = Brushes.Gray;
    }
}
