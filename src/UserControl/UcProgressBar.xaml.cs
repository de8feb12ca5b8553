namespace FenbeTec
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    public partial class UcProgressBar : UserControl
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the UcProgressBar class.
        /// </summary>
        public UcProgressBar()
        {
            InitializeComponent();
        }

        #endregion constructor

        #region addition & new

        //! <summary>
        /// Gets Popup control
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup PopupControl { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the completion percentage of the System.Windows.Controls.ProgressBar
        /// is indicated by a repeating glowing animation.
        /// </summary>
        public bool IsIndeterminate
        {
            get { return progressBar1.IsIndeterminate; }
            set { progressBar1.IsIndeterminate = value; }
        }

        /// <summary>
        /// 輸出進度(數值0~100)
        /// </summary>
        public int ProgressValue
        {
            set { progressBar1.Value = value; }
        }

        /// <summary>
        /// 顯示progress bar
        /// </summary>
        /// <param name="Text">顯示文字</param>
        /// <param name="VericalOffset">垂直偏移量</param>
        /// <param name="HorizontalOffset">水平偏移量</param>
        public void ShowProgress(string Text, int VericalOffset, int HorizontalOffset)
        {
            // Initial
            progressBar1.Value = 0;

            if (PopupControl == null)
            {
                PopupControl = new System.Windows.Controls.Primitives.Popup();
                PopupControl.Child = this;
            }

            // Initialize
            if (PopupControl != null)
            {
                PopupControl.IsOpen = true;
                progressBar1.IsIndeterminate = true;
                PopupControl.Width = 300;
            }


        }

        /// <summary>
        /// 隱藏progress bar
        /// </summary>
        public void HideProgress()
        {
            progressBar1.IsIndeterminate = false;
            // Hide progress UI
            PopupControl.IsOpen = false;
        }
        #endregion addition & new
    }
}
