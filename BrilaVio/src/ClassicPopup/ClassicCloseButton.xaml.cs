/*
 * User control for a close button; DataContext is itself so its XAML can bind to these brush
 * properties, which raise no change notification.
 */
using System.Windows.Controls;
using System.Windows.Media;
namespace BrilaVio.ClassicPopup;

public partial class ClassicCloseButton : UserControl
{
    public Brush BackgoundFill { get; set; } = null!;

    public Brush StrokeColor { get; set; } = null!;

    public Brush BackgroundOvalFill { get; set; } = null!;

    public ClassicCloseButton()
    {
        InitializeComponent();
        DataContext = this;
    }
}
