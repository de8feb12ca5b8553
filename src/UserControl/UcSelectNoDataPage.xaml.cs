/*
 * Code-behind for a user control whose content is defined entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenbeTec
{
    public partial class UcSelectNoDataPage : UserControl
    {
        public UcSelectNoDataPage()
        {
            InitializeComponent();
        }
    }
}
