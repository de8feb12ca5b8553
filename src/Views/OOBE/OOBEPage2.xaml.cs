/*
 * Page that plays a slide transition before each navigation. The button slides left to NewEntry,
 * and the Back key slides right to OOBEPage1. Url holds the target so that the shared completion
 * handler knows where to go.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using Microsoft.Phone.Shell;

namespace FenbeTec.Views.OOBE
{
    public partial class OOBEPage2 : PhoneApplicationPage
    {
        private Microsoft.Phone.Controls.ITransition transition;
        private string Url = "";

        public OOBEPage2()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Url = "/Views/OOBE/NewEntry.xaml";
            transition = new SlideTransition() { Mode = SlideTransitionMode.SlideLeftFadeOut }.GetTransition(((PhoneApplicationFrame)App.Current.RootVisual).Content as PhoneApplicationPage);
            transition.Completed += HandleCompleted;
            transition.Begin();
        }
        private void HandleCompleted(object sender, EventArgs e)
        {
            // Unsubscribes after navigating so repeated transitions do not stack handlers and
            // navigate twice.
            NavigationService.Navigate(new Uri(Url, UriKind.Relative));
            transition.Completed -= HandleCompleted;
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            Url = "/Views/OOBE/OOBEPage1.xaml";
            transition = new SlideTransition() { Mode = SlideTransitionMode.SlideRightFadeOut }.GetTransition(((PhoneApplicationFrame)App.Current.RootVisual).Content as PhoneApplicationPage);
            transition.Completed += HandleCompleted;
            transition.Begin();
            // Cancelling the default Back navigation keeps the page on screen for the transition.
            // OOBEPage1 is then opened by a new forward navigation.
            e.Cancel = true;
            base.OnBackKeyPress(e);
        }
    }
}
