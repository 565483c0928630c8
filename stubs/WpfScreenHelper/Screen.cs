/*
 * Stand-in for WpfScreenHelper, which no registry here serves: the primary screen's working area
 * is handed on to WPF's SystemParameters.WorkArea.
 */
using System.Windows;

namespace WpfScreenHelper
{
    public class Screen
    {
        public static Screen PrimaryScreen { get; } = new Screen();

        public Rect WorkingArea => SystemParameters.WorkArea;
    }
}
