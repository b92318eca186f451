/*
 * The settings screen; its DataContext is a SettingsViewModel.
 */
using System.Windows.Controls;

namespace MinoMex.Desktop.Views;

public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
