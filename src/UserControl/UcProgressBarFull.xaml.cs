/*
 * Progress overlay that hosts itself inside a Popup. ShowProgress resets the bar, sets the
 * caption, creates the popup on first use and opens it in indeterminate mode. HideProgress stops
 * the animation and closes the popup. Callers can switch to a determinate bar by setting
 * IsIndeterminate to false and pushing values through ProgressValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenbeTec
{
    public partial class UcProgressBarFull : UserControl
    {
        internal Popup PopupControl { get; private set; }
        public bool IsIndeterminate
        {
            set { progressBar1.IsIndeterminate = value; }
            get { return progressBar1.IsIndeterminate; }
        }
        public int ProgressValue
        {
            set { this.progressBar1.Value = value; }
        }
        public UcProgressBarFull()
        {
            InitializeComponent();
        }
        public void ShowProgress(string Text, int VericalOffset, int HorizontalOffset)
        {
            this.progressBar1.Value = 0;
            this.ProgressText.Text = Text;

            // The popup is created once, with this control as its child, and reused, so later
            // calls only reopen and reposition it.
            if (this.PopupControl == null)
            {
                this.PopupControl = new Popup();
                this.PopupControl.Child = this;
            }

            if (this.PopupControl != null)
            {
                this.PopupControl.IsOpen = true;
                this.progressBar1.IsIndeterminate = true;
                this.PopupControl.Width = 300;
                this.PopupControl.VerticalOffset = VericalOffset;
                this.PopupControl.HorizontalOffset = HorizontalOffset;
                this.PopupControl.Opacity = 0.7;
            }
        }
        /// <summary>
        /// ShowProgress must have run first, because PopupControl stays null until then.
        /// </summary>
        public void HideProgress()
        {
            this.progressBar1.IsIndeterminate = false;
            this.PopupControl.IsOpen = false;
        }
    }
}
