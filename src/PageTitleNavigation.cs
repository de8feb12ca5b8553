/*
 * Tracks a breadcrumb of page titles with two stacks and exposes the current and parent title as
 * change-notifying properties for data binding. Callers drive it through GetNowTitle. PUSH records
 * a new title, POP discards the top one, and PEEK copies the stack tops into NowTitle and
 * ParentTitle. PUSH and POP leave both titles unchanged, so a PEEK is needed afterwards to refresh
 * them. The folder ID properties are plain storage and raise no notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace FenbeTec
{
    public class PageTitleNavigation : INotifyPropertyChanged
    {
        private string _ParentFolderID;

        public string ParentFolderID
        {
            get { return _ParentFolderID; }
            set { _ParentFolderID = value; }
        }
        private string _NowFolderID;

        public string NowFolderID
        {
            get { return _NowFolderID; }
            set { _NowFolderID = value; }
        }

        private string _OriginalFolderID;

        public string OriginalFolderID
        {
            get { return _OriginalFolderID; }
            set { _OriginalFolderID = value; }
        }

        private string _NowTitle;
        public string NowTitle
        {
            get { return _NowTitle; }
            set
            {
                if (value != _NowTitle)
                { 
                    _NowTitle = value;
                    NotifyPropertyChanged("NowTitle");
                }
            }
        }

        private string _ParentTitle;
        public string ParentTitle
        {
            get { return _ParentTitle; }
            set
            {
                if (value != _ParentTitle)
                {
                    _ParentTitle = value;
                    NotifyPropertyChanged("ParentTitle");
                }
            }
        }

        /// <summary>
        /// For each page above the bottom one, holds the title that was on top when that page was
        /// pushed; while only GetNowTitle changes the stacks, this one stays one entry shorter than
        /// PageTitlestack whenever that stack is nonempty.
        /// </summary>
        private Stack<string> _ParentTitleStack;
        public Stack<string> ParentTitleStack
        {
            get { return _ParentTitleStack; }
            set { _ParentTitleStack = value; }
        }


        private Stack<string> _pageTitlestack;

         public Stack<string> PageTitlestack
        {
            get { return _pageTitlestack; }
            set { _pageTitlestack = value; }
        }

        public enum PAGEEVENT
        {
            PUSH,POP,PEEK
        }
        
        /// <summary>
        /// While the page stack is still null, the call creates both stacks, sets both titles to
        /// title and then pushes it, whatever pageevent was passed; after that, title is used only
        /// by PUSH.
        /// </summary>
        public void GetNowTitle(string title,PAGEEVENT pageevent){

            if (_pageTitlestack == null)
            {
                _pageTitlestack = new Stack<string>();
                ParentTitleStack = new Stack<string>();

                NowTitle = title;
                ParentTitle = title;
                GetNowTitle(title, PAGEEVENT.PUSH);
                return;
            }

                switch (pageevent)
                {

                    case PAGEEVENT.PUSH:
                       
                        #region | PUSH |
                        // The current top becomes the parent entry of the title being pushed; the
                        // first page gets no parent entry.
                        if (PageTitlestack.Count >=1)
                        {
                            ParentTitleStack.Push(PageTitlestack.Peek());
                        }
                        PageTitlestack.Push(title);
                        break;
                        #endregion

                    case PAGEEVENT.PEEK:
                        #region | PEEK |
                        if (ParentTitle == NowTitle)
                        {
                            NowTitle = ParentTitle;
                        }
                        // When the page stack is empty, for example after every title has been
                        // popped, ParentTitle is kept and copied into NowTitle.
                        if (PageTitlestack.Count == 0)
                        {
                            NowTitle = ParentTitle;
                            break;
                        }

                        // After pushing A then B, the stacks are [A] and [A,B], so PEEK gives
                        // ParentTitle A and NowTitle B; after a POP they are [] and [A], so this
                        // fallback gives A for both.
                        if (ParentTitleStack.Count == 0)
                        {
                            ParentTitle = PageTitlestack.Peek();
                        }
                        else
                        {
                            ParentTitle = ParentTitleStack.Peek();
                            
                        }

                       

                        NowTitle = PageTitlestack.Peek();


                      


                        break;
                        #endregion
                    case PAGEEVENT.POP:
                        #region | POP |
                        // Popping an empty page stack does nothing; the parent stack is popped
                        // alongside only when it has an entry, which keeps it one shorter.
                        if (PageTitlestack.Count != 0) { 
                        PageTitlestack.Pop();

                        if (ParentTitleStack.Count != 0)
                        {
                            ParentTitleStack.Pop();
                        }
                  }

                        break;
                        #endregion
                }

        }
        #region INotifyPropertyChanged 成員

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the title setters call it only
        /// when the value actually differs.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
