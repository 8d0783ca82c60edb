/*
 * Implements a Windows Forms button that keeps its own on/off state and repaints its text and
 * colours for that state. Mouse releases, RemoteClick and the On property all go through SetState,
 * which applies the group rule and then the visuals. When the button is on, SetState clears its
 * sibling buttons that share its GroupName. A held press, Ctrl-click or right-click raises
 * ButtonOptions instead. That path uses HoldTimer and the IgnoreMouseUp flag, so the release after
 * a hold, Ctrl-click or right-click does not also toggle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace QAControls
{
    public class QAButton : Button
    {
        /// <summary>
        /// A System.Windows.Forms timer, so its Tick runs on the UI thread; it is armed in
        /// MouseDown and disarmed on release or when it fires.
        /// </summary>
        Timer HoldTimer = new Timer();
        Random Rand = new Random();
        Timer FlickerTimer = new Timer();

        [Description("Indicates duration for one-shot")]
        [Category("IxveFen")] 
        public int OneShotInterval { get; set; } = 100;    // ms

        /// <summary>
        /// Backing state read by SetState and the group helpers; TurnOffOthersInTheGroup writes it
        /// on sibling buttons directly.
        /// </summary>
        private bool _On = false;
        private bool _Enabled = true;
   
        [Description("Name of group")]
        [Category("IxveFen")] 
        public string GroupName { get; set; } = "";


        private string _TextWhenOn = "";
        private string _TextWhenOff = "";

        public QAButton()
        {
            // The designer method sets an 800x450 client size; the Size assignment below replaces
            // it with 70x35.
            InitializeComponent();
            ColorOn = Color.FromArgb(255, 96, 211, 96);
            ColorOff = Color.FromArgb(255, 52, 128, 1);
            // ColorOff must be assigned before this line because the disabled colour is ColorOff
            // at alpha 128.
            ColorOnDisabled = Color.FromArgb(128, ColorOff);

            Size = new Size(70, 35);
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderColor = Color.Gray;
            this.FlatAppearance.BorderSize = 1;
            this.Font = new Font("Arial", 11, FontStyle.Regular);
            // Runs SetState while GroupName is still empty and OneShot false, so the group check
            // cannot throw here; ButtonPressed has no subscribers yet.
            On = false;
            this.Text = TextWhenOff;
            this.MouseDown += QAButton_MouseDown;
            this.MouseUp += QAButton_MouseUp;

            // A press must last 1000 ms for the hold to count as a long press.
            HoldTimer.Interval = 1000;
            HoldTimer.Tick += HoldTimer_Tick;

            FlickerTimer.Interval = Rand.Next(100, 500);
            FlickerTimer.Tick += FlickerTimer_Tick;
        }

        private void FlickerTimer_Tick(object sender, EventArgs e)
        {
            if(_On)
            {
                // If we're ON
                if(this.BackColor != ColorOn)
                {
                    // BackColor is darkenned. Light it up
                    this.BackColor = ColorOn;
                    FlickerTimer.Interval = Rand.Next(50, 3000);
                }
                else
                {
                    // BackColor is lit. Darken it
                    this.BackColor = ControlPaint.Dark(ColorOn, 0.5f);
                    FlickerTimer.Interval = Rand.Next(50, 100);
                }
            }
        }

        private event EventHandler onHoldEvent;
        [Description("LongPressEvent")]
        [Category("IxveFen")] 
        public event EventHandler ButtonOptions
        {
            add
            {
                onHoldEvent += value;
            }
            remove
            {
                onHoldEvent -= value;
            }
        }

        private event EventHandler onButtonPressedEvent;
        [Description("Called when button is pressed")]
        [Category("IxveFen")] 
        public event EventHandler ButtonPressed
        {
            add
            {
                onButtonPressedEvent += value;
            }
            remove
            {
                onButtonPressedEvent -= value;
            }
        }

        private Color _ColorOn = new Color();
        private Color _ColorOnDisabled = new Color();

        [Description("Sets the color of the button when the button is ON")]
        [Category("IxveFen")] 
        public Color ColorOn
        {
            get
            {
                return _ColorOn;
            }
            set
            {
                // A one-shot button keeps its pressed colour in step with ColorOn.
                _ColorOn = value;
                if (OneShot)
                    this.FlatAppearance.MouseDownBackColor = ColorOn;
            }
        }

        public Color ColorOnDisabled
        {
            get
            {
                return _ColorOnDisabled;
            }
            set
            {
                _ColorOnDisabled = value;
            }
        }

        // Auto property
        [Description("Sets the color of the button when the button is OFF")]
        [Category("IxveFen")] 
        public Color ColorOff { get; set; }

        [Description("Indicates whether the control has a context menu")]
        [Category("IxveFen")] 
        public bool OptionMenuIndicator { get; set; }

        private bool _OneShot = false;
        [Description("Indicates whether the control is a toggle")]
        [Category("IxveFen")] 
        public bool OneShot
        {
            get
            {
                return _OneShot;
            }
            set
            {
                // Only turning the mode on changes the flat appearance colours; turning it off
                // leaves them as they were.
                _OneShot = value;
                if (_OneShot)
                {
                    this.FlatAppearance.MouseOverBackColor = Color.LightGray;
                    this.FlatAppearance.MouseDownBackColor = ColorOn;
                }
            }
        }

        [Description("Get or Set button state")]
        [Category("IxveFen")] 
        public bool On
        {
            get
            {
                return _On;
            }
            set
            {
                // The stored state can differ from value, because SetState may refuse to turn off
                // the last button of a group.
                SetState(value);
                // Raised on every assignment, even when the state did not change; its EventArgs
                // argument is null.
                onButtonPressedEvent?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Hides the base property, so code that sets Enabled through a Control or Button reference
        /// skips the colour update.
        /// </summary>
        public new bool Enabled
        {
            get
            {

                return _Enabled;
            }
            set
            {
                _Enabled = value;
                base.Enabled = value;
                // Reapplies the current state so an on button switches between ColorOn and
                // ColorOnDisabled; it does not raise ButtonPressed.
                SetState(On);
            }
        }

        /// <summary>
        /// Click control from external
        /// </summary>
        public void RemoteClick()
        {
            // Goes through the On setter, so ButtonPressed fires just as it does for a mouse
            // click.
            On = !On;
        }

        public void SetState(bool newState)
        {
            // Check the name of the group is valid 
            if (OneShot && GroupName != null && GroupName != "")
            {
                // Checked on every state change, so setting a GroupName on a OneShot button makes
                // the next SetState call throw.
                throw new Exception("OneShot buttons should not be part of a group");
            }

            // Example: A, B and C share a group, only A is on and AllowAllOff is false. Clicking A
            // asks for off, but no other button is on, so A stays on and only its visuals are
            // reapplied.
            if (_On == true && AllowAllOff == false)
            {
                // If we're already on...
                if(IsEveryoneElseInTheGroupOff() == true)
                {
                    // don't turn ourselve OFF
                }
                else
                {
                    // Another group member is on, or the button has no group (the helper then
                    // returns false), so the requested state is taken.
                    _On = newState;
                }
            }
            else
            {
                _On = newState;
            }

            // A button with no parent or no group name turns off no other buttons.
            if (_On)
                TurnOffOthersInTheGroup();

            if(_On)
            {
                this.Text = TextWhenOn;
                if (_Enabled)
                    this.BackColor = _ColorOn;
                else
                    this.BackColor = _ColorOnDisabled;
               
                this.ForeColor = Color.Black;

                if(OneShot)
                {
                    // Paints the on colour, blocks the UI thread for OneShotInterval ms, then
                    // falls back to off, so the next click fires the one-shot again.
                    this.Refresh();
                    System.Threading.Thread.Sleep(OneShotInterval);
                    this.Text = TextWhenOff;
                    this.BackColor = ColorOff;
                    this.ForeColor = Color.Black;
                    _On = false;
                }
            }
            else
            {
                this.Text = TextWhenOff;
                this.BackColor = ColorOff;
                this.ForeColor = Color.Black;
            }

        }

        [Description("Determines if all buttons in a group can be off")]
        [Category("IxveFen")] 
        public bool AllowAllOff { get; set; }

        [Description("Text when control is ON")]
        [Category("IxveFen")] 
        public string TextWhenOn
        {
            get {
                return _TextWhenOn;
            }
            set
            {
                _TextWhenOn = value;
                if (_On) this.Text = _TextWhenOn;
            }
        }

        [Description("Text when control is OFF")]
        [Category("IxveFen")]
        public string TextWhenOff
        {
            get
            {
                return _TextWhenOff;
            }
            set
            {
                _TextWhenOff = value;
                if (!_On) this.Text = TextWhenOff;
            }
        }

        private void HoldTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the hold raises the options event only once per press.
            HoldTimer.Stop();
            onHoldEvent?.Invoke(this, e);
            // Set so the release that ends this hold skips the toggle.
            IgnoreMouseUp = true;
        }

        private void QAButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Right-click always raises the options event at once; Ctrl-click does so only when
            // the options indicator is enabled. Either way the release that follows skips the toggle.
            if ((OptionMenuIndicator && Control.ModifierKeys.HasFlag(Keys.Control)) || e.Button == MouseButtons.Right)
            {
                HoldTimer.Stop();
                this.onHoldEvent?.Invoke(this, e);
                IgnoreMouseUp = true;
            }
            else
            {
                // Without the indicator no hold is timed, so a long press is treated as an
                // ordinary click.
                if (OptionMenuIndicator)
                {
                    HoldTimer.Stop();
                    // Stopping before starting restarts the full 1000 ms count from this press.
                    HoldTimer.Start();
                }
            }
        }

        bool IgnoreMouseUp = false;
        private void QAButton_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing before the timer ticks cancels the pending long press.
            HoldTimer.Stop();
            if(!IgnoreMouseUp)
            {
                // Uses the On setter, so the group rule applies and ButtonPressed fires.
                On = !On;
            }
            else
            {
                // Skip it just once
                IgnoreMouseUp = false;
            }
        }

        protected override void OnPaint(PaintEventArgs paintEvent)
        {
            base.OnPaint(paintEvent);

            // Draw a dot if we're to indicate a context menu is available for this button
            if (OptionMenuIndicator)
                paintEvent.Graphics.FillEllipse(On ? Brushes.Black : Brushes.White, 4, 4, 5, 5);
        }

        // Go through all controls in the parent.. For any control on the same layer AND the same group, 
        // turn them off
        private void TurnOffOthersInTheGroup()
        {
            Control _parent = this.Parent;
            if (_parent == null) return;

            if (GroupName != null && GroupName != "")
            {
                // Only direct children of the same parent are scanned; buttons inside nested
                // containers are not reached.
                foreach (Control c in _parent.Controls)
                {
                    if (c is QAButton)
                    {
                        QAButton q = (QAButton)c;

                        // toggle this button if it's in a group with the sender, but isn't the sender
                        if (q.GroupName != "" && q.GroupName == GroupName && q != this)
                        {
                            // Colours, text and _On are written directly, so the sibling's
                            // SetState and ButtonPressed never run.
                            q.BackColor = q.ColorOff;
                            q.ForeColor = Color.Black;
                            q.Text = q.TextWhenOff;
                            q._On = false;
                        }
                    }
                }
            }
        }

        // Go through all controls in the parent.. For any control on the same layer AND the same group, 
        // are they all off?
        private bool IsEveryoneElseInTheGroupOff()
        {
            Control _parent = this.Parent;
            // With no parent the button counts as the only member, so SetState keeps an on button
            // on.
            if (_parent == null) return true;

            if (GroupName != null && GroupName != "")
            {
                foreach (Control c in _parent.Controls)
                {
                    if (c is QAButton)
                    {
                        QAButton q = (QAButton)c;
                        if (q.GroupName != "" && q.GroupName == GroupName && q != this)
                        {
                            // Reads through the On getter, which only returns _On and raises no
                            // event.
                            if (q.On == true)
                                return false;
                        }
                    }
                }
                // Reached when no other member with the same non-empty group name is on, including
                // when the group has only this button.
                return true;
            }
            else
            {
                // Return false if it's not part of a group
                return false;
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is only the designer container; the timers are not added to it and are
            // not disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ClientSize = new System.Drawing.Size(800, 450);
        }

        #endregion
    }
}
