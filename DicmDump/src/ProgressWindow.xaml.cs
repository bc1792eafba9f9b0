/*
 * Empty code-behind; the window only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace DicmDump
{
    /// <summary>
    /// ProgressWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
