// Part of the stand-in for the Windows Phone 7.1 platform: the Coding4Fun toolkit's prompts and
// RoundButton (Coding4Fun.Phone.Controls) and the WatermarkedTextBox control library.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PhoneStandIn;

namespace Coding4Fun.Phone.Controls
{
    public enum PopUpResult { Cancelled, NoResponse, Ok, UserDismissed }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public T Result { get; set; }
        public TPopUpResult PopUpResult { get; set; }
    }

    public abstract class ActionPopUp<T, TPopUpResult> : Control
    {
        protected ActionPopUp() { ActionPopUpButtons = new List<Button>(); IsCancelVisible = true; IsAppBarVisible = true; }

        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsCancelVisible { get; set; }
        public bool IsAppBarVisible { get; set; }
        public List<Button> ActionPopUpButtons { get; set; }
        public bool IsOpen { get; internal set; }

        public event EventHandler<PopUpEventArgs<T, TPopUpResult>> Completed;

        internal void RaiseCompleted(PopUpEventArgs<T, TPopUpResult> e)
        {
            EventHandler<PopUpEventArgs<T, TPopUpResult>> h = Completed;
            if (h != null) h(this, e);
        }
    }

    /// <summary>Asks for a line of text; the host answers with `input TEXT` or `input-cancel`.</summary>
    public class InputPrompt : ActionPopUp<string, PopUpResult>
    {
        public string Value { get; set; }

        /// <summary>
        /// Show only records the prompt in the shared World list and marks it open, and nothing is
        /// drawn. Coding4Fun instead displays the prompt over the page. Here the answer arrives
        /// later through Complete.
        /// </summary>
        public void Show()
        {
            World w = World.Current;
            w.InputPrompts.Remove(this);
            w.InputPrompts.Add(this);
            IsOpen = true;
        }

        internal void Complete(string result)
        {
            World.Current.InputPrompts.Remove(this);
            IsOpen = false;
            RaiseCompleted(new PopUpEventArgs<string, PopUpResult>
            {
                Result = result,
                PopUpResult = result == null ? PopUpResult.Cancelled : PopUpResult.Ok
            });
        }
    }

    /// <summary>Shows its Body over the page until hidden; the Body's named buttons can be tapped.</summary>
    public class MessagePrompt : ActionPopUp<string, PopUpResult>
    {
        object body;
        public object Body { get { return body; } set { body = value; Adopt(value); } }

        public void Show()
        {
            World w = World.Current;
            w.MessagePrompts.Remove(this);
            w.MessagePrompts.Add(this);
            IsOpen = true;
        }

        public void Hide()
        {
            World.Current.MessagePrompts.Remove(this);
            IsOpen = false;
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get
            {
                foreach (FrameworkElement c in base.LogicalChildren) yield return c;
                FrameworkElement fe = body as FrameworkElement;
                if (fe != null) yield return fe;
            }
        }
    }

    public class RoundButton : Button
    {
        public ImageSource ImageSource { get; set; }
    }
}

namespace WatermarkedTextBoxControl
{
    public class WatermarkedTextBox : TextBox { }
}
