/*
 * Builds a pen-driven on-screen keyboard from a WPF canvas design and routes pen events to
 * handlers chosen by the first underscore-separated token of each child canvas name. The
 * constructor loads the design from the keyboard control, adds a red cursor dot, registers one
 * handler per key token, initialises "set" canvases first and then the rest, and hides any child
 * that matches no handler. HandleTUIEvent then forwards each pen event to the handler registered
 * under the event's identifier and moves or hides the dot.
 */
using InputFramework.Tangibles;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Core.GUI.Tangibles
{
    public class T31_1_TUIHandlerManager : TangibleHandlerManagerBase
    {
        private T31_1_Keyboard keyboard;
        Ellipse mPenCursor = new Ellipse();
        /// <summary>
        /// The init calls must keep this order: InitCursor needs TUIDesignRoot, and InitSetter and
        /// Init both index mIdentfierList, which InitIdentifier creates.
        /// </summary>
        public T31_1_TUIHandlerManager(string func)
            : base(func)
        {
            keyboard = new T31_1_Keyboard();
            TUIDesignRoot = keyboard.TUI_Design;
            TUIDesignRoot.Arrange(new Rect(new Size(keyboard.Width, keyboard.Height)));
            TUIDesignRoot.Measure(new Size(keyboard.Width, keyboard.Height));

            InitCursor();
            InitIdentifier();
            InitSetter();
            Init();

        }
        /// <summary>
        /// Up looks up the handler by UpIdentifier, while Down, Drag, Repeat and UpOut use
        /// DownIdentifier, so a pen lifted outside its start area is reported to the handler where
        /// it went down. Identifiers with no registered handler are ignored, but the dot is still
        /// updated.
        /// </summary>
        protected override void HandleTUIEvent(TUIEventArgs e)
        {
            switch (e.CurrentEventType)
            {
                case TUIPointEventType.Up:
                    if (e.UpIdentifier != null && mIdentfierList.ContainsKey(e.UpIdentifier))
                    {
                        mIdentfierList[e.UpIdentifier].OnPenUp(e.PointDevice);
                    }
                    mPenCursor.Visibility = Visibility.Hidden;
                    break;
                case TUIPointEventType.Down:
                    if (e.DownIdentifier != null && mIdentfierList.ContainsKey(e.DownIdentifier))
                    {
                        mIdentfierList[e.DownIdentifier].OnPenDown(e.PointDevice);

                    }
                    // Offsetting by half the dot size centres it on the pen: at (100, 40) with the
                    // 5-pixel dot the margin is 97.5 left and 37.5 top.
                    mPenCursor.Margin = new Thickness(e.LastPosition.X - (mPenCursor.Width / 2.0), e.LastPosition.Y - (mPenCursor.Height / 2.0), 0, 0);
                    mPenCursor.Visibility = Visibility.Visible;
                    break;
                case TUIPointEventType.Drag:
                    if (e.DownIdentifier != null && mIdentfierList.ContainsKey(e.DownIdentifier))
                    {
                        mIdentfierList[e.DownIdentifier].OnPenDrag(e.PointDevice);
                    }
                    // Drag only moves the dot and leaves the visibility that Down set.
                    mPenCursor.Margin = new Thickness(e.LastPosition.X - (mPenCursor.Width / 2.0), e.LastPosition.Y - (mPenCursor.Height / 2.0), 0, 0);
                    break;
                case TUIPointEventType.Repeat:
                    if (e.DownIdentifier != null && mIdentfierList.ContainsKey(e.DownIdentifier))
                    {
                        mIdentfierList[e.DownIdentifier].OnPenOver(e.PointDevice);
                    }
                    break;
                case TUIPointEventType.UpOut:
                    if (e.DownIdentifier != null && mIdentfierList.ContainsKey(e.DownIdentifier))
                    {
                        mIdentfierList[e.DownIdentifier].OnPenUpOutside(e.PointDevice);
                    }
                    mPenCursor.Visibility = Visibility.Hidden;
                    break;

            }
        }
        private void InitCursor()
        {
            mPenCursor.Width = 5;
            mPenCursor.Height = 5;
            mPenCursor.Fill = Brushes.Red;

            mPenCursor.Visibility = Visibility.Hidden;


            // With hit testing off, the dot never takes pointer input from the keys beneath it,
            // and z-index 5000 keeps it above the canvases, which InitSetter and Init set to 0.
            mPenCursor.IsHitTestVisible = false;
            Panel.SetZIndex(mPenCursor, 5000);
            (TUIDesignRoot as Canvas).Children.Add(mPenCursor);

            mPenCursor.Margin = new Thickness(100);
            mPenCursor.VerticalAlignment = VerticalAlignment.Top;
            mPenCursor.HorizontalAlignment = HorizontalAlignment.Left;
        }

        protected override void InitIdentifier()
        {
            mIdentfierList = new Dictionary<string, IdentifierDelegateHandler>();
            mIdentfierList.Add("print", new TUIPrintHandler(this));
            // "pattern" maps to the plain base handler, so such canvases stay visible in Init and
            // receive only base-class callbacks.
            mIdentfierList.Add("pattern", new IdentifierDelegateHandler());
            mIdentfierList.Add("border", new TUIBorderHandler(this));
            mIdentfierList.Add("set", new TUISetHandler(this));
            mIdentfierList.Add("key", new TUIKeyHandler(this));
            mIdentfierList.Add("mod", new TUIModHandler(this));
            mIdentfierList.Add("special", new TUISpecialHandler(this));
            mIdentfierList.Add("state", new TUIStateHandler(this));
            mIdentfierList.Add("mouse", new TUIMouseHandler(this));
            mIdentfierList.Add("scroll", new TUIScrollHandler(this));
        }

        /// <summary>
        /// Runs before Init so every "set" canvas is initialised ahead of the others; Init skips
        /// "set" so these are not initialised twice.
        /// </summary>
        private void InitSetter()
        {
            foreach (var child in (TUIDesignRoot as Canvas).Children)
            {
                Canvas canvas = child as Canvas;

                if (canvas == null)
                {
                    continue;
                }
                Panel.SetZIndex(canvas, 0);

                if (canvas.Name == null || canvas.Name.Length <= 0)
                {
                    continue;
                }

                // The key is the first underscore-separated token, lowercased, so "Key_A" and
                // "_key__A" both give "key".
                var key = canvas.Name.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries)[0].ToLower();
                if (key == "set")
                {
                    // Direct indexing cannot miss, because InitIdentifier always registers "set".
                    mIdentfierList[key].OnInit(canvas);
                }
            }
        }
        /// <summary>
        /// Each child that is not a named Canvas with a registered key is hidden and removed from
        /// hit testing; this includes the cursor Ellipse, which was already hidden and is shown
        /// again by HandleTUIEvent.
        /// </summary>
        private void Init()
        {
            foreach (FrameworkElement child in (TUIDesignRoot as Canvas).Children)
            {
                Canvas canvas = child as Canvas;
                bool visible = false;
                if (canvas != null)
                {

                    Panel.SetZIndex(canvas, 0);
                    if (canvas.Name != null && canvas.Name.Length > 0)
                    {
                        var key = canvas.Name.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries)[0].ToLower();
                        if (mIdentfierList.ContainsKey(key))
                        {
                            if (key != "set")
                                mIdentfierList[key].OnInit(canvas);
                            visible = true;
                        }
                    }
                }
                if (!visible)
                {
                    child.Visibility = Visibility.Hidden;
                    child.IsHitTestVisible = false;
                }
            }
        }
    }
}
