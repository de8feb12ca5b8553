/*
 * The first out-of-box page. Its button plays a slide-left fade-out on the frame's current content
 * and navigates to OOBEPage2 only after the transition completes, while the back key exits the
 * app.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace FenbeTec.Views.OOBE
{
    public partial class OOBEPage1 : PhoneApplicationPage
    {
        ITransition transition;

        public OOBEPage1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {           
            SlideTransition slideTransition = new SlideTransition() { Mode = SlideTransitionMode.SlideLeftFadeOut };
            // The transition is kept in a field, and navigation waits for its Completed event, so
            // the slide finishes before the page changes.
            transition = slideTransition.GetTransition((UIElement)((PhoneApplicationFrame)Application.Current.RootVisual).Content);
            transition.Completed += new EventHandler(HandleCompleted);
            transition.Begin();
        }
        void HandleCompleted( object sender, EventArgs e )
        {
            this.NavigationService.Navigate( new Uri( "/Views/OOBE/OOBEPage2.xaml", UriKind.Relative ) );            
        }
        protected override void OnBackKeyPress( System.ComponentModel.CancelEventArgs e )
        {
            // Creating an XNA Game and calling Exit ends the application instead of performing a
            // normal back navigation.
            Microsoft.Xna.Framework.Game g = new Microsoft.Xna.Framework.Game();
            g.Exit();
        }
    }
}
