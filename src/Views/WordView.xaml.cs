/*
 * Shows one word; its DataContext is a WordEntry, or null when there is none.
 */
using System.Windows.Controls;

namespace MinoMex.Desktop.Views;

public partial class WordView : UserControl
{
    public WordView()
    {
        InitializeComponent();
    }
}
