/*
 * Windows Phone page code-behind whose constructor only builds the layout declared in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;


namespace FenbeTec.Views
{
    public partial class Explorer : PhoneApplicationPage
    {
        // Constructor
        public Explorer()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
