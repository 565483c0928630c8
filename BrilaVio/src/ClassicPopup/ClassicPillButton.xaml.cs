/*
 * Button that shows HoverColor while the pointer is over it and restores the Background it had
 * when it loaded. DataContext is itself so its XAML can bind to these properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrilaVio.ClassicPopup;

public partial class ClassicPillButton : Button
{
    public Brush StrokeColor { get; set; } = null!;

    public SolidColorBrush HoverColor { get; set; } = null!;
    public string Title { get; set; } = "text";

    private Brush InternalColor { get; set; } = null!;
    
    public ClassicPillButton()
    {
        InitializeComponent();
        DataContext = this;
        
        MouseEnter += (_, _) =>
        {
            Background = HoverColor;
        };
        
        MouseLeave += (sender, args) =>
        {
            Background = InternalColor;
        };

        Loaded += (sender, args) =>
        {
            // Captured at Loaded rather than in the constructor, so a Background the owning window
            // assigns after construction is the one restored on MouseLeave.
            InternalColor = Background;
        };
    }
}
