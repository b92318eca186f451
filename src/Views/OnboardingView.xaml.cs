/*
 * The first-run wizard; its DataContext is an OnboardingViewModel.
 */
using System.Windows.Controls;

namespace MinoMex.Desktop.Views;

public partial class OnboardingView : UserControl
{
    public OnboardingView()
    {
        InitializeComponent();
    }
}
