// Handlers of a tangible's canvases, one per canvas-name prefix (_Key_F1_, _Mod_Shift_, ...).
// Working replacement for their logic; key, mouse and scroll injection is a plain stand-in for the
// operating system's input: they trace what they would send instead of sending it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace InputFramework.Tangibles
{
    /// <summary>Handles nothing; the base of the handlers.</summary>
    public class IdentifierDelegateHandler
    {
        public virtual void OnInit(Canvas element)
        {
        }

        public virtual void OnPenDown(TUIPointDevice device)
        {
        }

        public virtual void OnPenDrag(TUIPointDevice device)
        {
        }

        public virtual void OnPenOver(TUIPointDevice device)
        {
        }

        public virtual void OnPenUp(TUIPointDevice device)
        {
        }

        public virtual void OnPenUpOutside(TUIPointDevice device)
        {
        }

        /// <summary>What the canvas the pen went down on stands for: its name's second '_'-separated part (F1, 0x20, Shift).</summary>
        protected static string Target(TUIPointDevice device)
        {
            return device.DownElement.Name.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries)[1];
        }

        protected static void Send(string input)
        {
            Trace.WriteLine("Tangible input (not injected): " + input);
        }
    }

    /// <summary>Visual only: the printed area.</summary>
    public class TUIPrintHandler : IdentifierDelegateHandler
    {
        public TUIPrintHandler(TangibleHandlerManagerBase manager)
        {
        }
    }

    /// <summary>Visual only: the border.</summary>
    public class TUIBorderHandler : IdentifierDelegateHandler
    {
        public TUIBorderHandler(TangibleHandlerManagerBase manager)
        {
        }
    }

    /// <summary>Visual only: the colour sets of the printed layout.</summary>
    public class TUISetHandler : IdentifierDelegateHandler
    {
        public TUISetHandler(TangibleHandlerManagerBase manager)
        {
        }
    }

    /// <summary>A key: down when the pen goes down on it, up when the pen lifts.</summary>
    public class TUIKeyHandler : IdentifierDelegateHandler
    {
        public TUIKeyHandler(TangibleHandlerManagerBase manager)
        {
        }

        public override void OnPenDown(TUIPointDevice device)
        {
            Send("key down " + Target(device));
        }

        public override void OnPenUp(TUIPointDevice device)
        {
            Send("key up " + Target(device));
        }

        public override void OnPenUpOutside(TUIPointDevice device)
        {
            OnPenUp(device);
        }
    }

    /// <summary>A special key (Win, media, volume, ...).</summary>
    public class TUISpecialHandler : TUIKeyHandler
    {
        public TUISpecialHandler(TangibleHandlerManagerBase manager)
            : base(manager)
        {
        }
    }

    /// <summary>A lock key (Capslock); the system toggles its state.</summary>
    public class TUIStateHandler : TUIKeyHandler
    {
        public TUIStateHandler(TangibleHandlerManagerBase manager)
            : base(manager)
        {
        }
    }

    /// <summary>A modifier (Shift, Ctrl, Alt): each tap presses or releases it.</summary>
    public class TUIModHandler : IdentifierDelegateHandler
    {
        private readonly HashSet<string> mPressed = new HashSet<string>();

        public TUIModHandler(TangibleHandlerManagerBase manager)
        {
        }

        public override void OnPenDown(TUIPointDevice device)
        {
            string key = Target(device);
            bool press = mPressed.Add(key);
            if (!press)
            {
                mPressed.Remove(key);
            }
            Send((press ? "key down " : "key up ") + key);
        }
    }

    /// <summary>A touchpad (_Mouse_Move_: dragging moves the mouse) or a button (_Mouse_LeftClick_).</summary>
    public class TUIMouseHandler : IdentifierDelegateHandler
    {
        private Point mLast;

        public TUIMouseHandler(TangibleHandlerManagerBase manager)
        {
        }

        public override void OnPenDown(TUIPointDevice device)
        {
            mLast = device.Position;
            if (Target(device) != "Move")
            {
                Send("mouse " + Target(device) + " down");
            }
        }

        public override void OnPenDrag(TUIPointDevice device)
        {
            if (Target(device) == "Move")
            {
                Send("mouse move by " + (device.Position - mLast));
            }
            mLast = device.Position;
        }

        public override void OnPenUp(TUIPointDevice device)
        {
            if (Target(device) != "Move")
            {
                Send("mouse " + Target(device) + " up");
            }
        }

        public override void OnPenUpOutside(TUIPointDevice device)
        {
            OnPenUp(device);
        }
    }

    /// <summary>A scroll strip: dragging along it turns the mouse wheel.</summary>
    public class TUIScrollHandler : IdentifierDelegateHandler
    {
        private Point mLast;

        public TUIScrollHandler(TangibleHandlerManagerBase manager)
        {
        }

        public override void OnPenDown(TUIPointDevice device)
        {
            mLast = device.Position;
        }

        public override void OnPenDrag(TUIPointDevice device)
        {
            Send("mouse wheel by " + (device.Position.Y - mLast.Y));
            mLast = device.Position;
        }
    }
}
