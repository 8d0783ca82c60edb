/*
 * Runs xUnit tests against QAButton. Each test adds buttons to a shared, shown Form, drives them
 * with synthetic mouse events or property setters, and then checks On, Text, colours and how often
 * ButtonPressed and ButtonOptions were raised. xUnit builds a new instance, and so a new Form, for
 * every test, and Dispose frees that Form afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QAControls;
using Xunit;

namespace QAControls.Tests
{
    /// <summary>
    /// Drives the real QAButton on a real Form; mouse input goes through the control's own
    /// OnMouseDown/OnMouseUp.
    /// </summary>
    public class QAButtonTests : IDisposable
    {
        /// <summary>
        /// The subclass gives the tests access to the protected mouse handlers. Its counters are
        /// attached in the constructor, so they count every event from the first press onward.
        /// </summary>
        class MouseButton : QAButton
        {
            public int Pressed, Options;

            public MouseButton()
            {
                ButtonPressed += (s, e) => Pressed++;
                ButtonOptions += (s, e) => Options++;
            }

            public void Down(MouseButtons b = MouseButtons.Left) => OnMouseDown(new MouseEventArgs(b, 1, 10, 10, 0));
            public void Up(MouseButtons b = MouseButtons.Left) => OnMouseUp(new MouseEventArgs(b, 1, 10, 10, 0));
            /// <summary>
            /// Left is the default button, so calling Press() with no argument is a plain click.
            /// </summary>
            public void Press(MouseButtons b = MouseButtons.Left) { Down(b); Up(b); }
        }

        readonly Form form = new Form();

        public void Dispose() => form.Dispose();

        /// <summary>
        /// The form is shown on every add, so each button is on a visible form before it is pressed
        /// or drawn.
        /// </summary>
        MouseButton Add(string group = "", string on = "ON", string off = "OFF")
        {
            var b = new MouseButton { GroupName = group, TextWhenOn = on, TextWhenOff = off };
            form.Controls.Add(b);
            form.Show();
            return b;
        }

        [Fact]
        public void LeftClickTogglesStateTextAndColours()
        {
            var b = Add();
            b.Press();
            Assert.True(b.On);
            // The first press should switch Text to TextWhenOn, the background to ColorOn and the
            // foreground to black, and it should count one ButtonPressed.
            Assert.Equal(("ON", b.ColorOn, Color.Black, 1), (b.Text, b.BackColor, b.ForeColor, b.Pressed));
            b.Press();
            Assert.False(b.On);
            Assert.Equal(("OFF", b.ColorOff, 2), (b.Text, b.BackColor, b.Pressed));
        }

        [Fact]
        public void RemoteClickAndOnSetterRaisePressedEvenWithoutChange()
        {
            var b = Add();
            b.RemoteClick();
            Assert.True(b.On);
            Assert.Equal("ON", b.Text);
            // Setting On to the value it already has still counts as a press, so the count reaches
            // 2 while the state stays the same.
            b.On = true;
            Assert.True(b.On);
            Assert.Equal(2, b.Pressed);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GroupIsRadioAndAllowAllOffDecidesTheLastOne(bool allowAllOff)
        {
            var a = Add("g", "A on", "A off");
            var b = Add("g");
            var other = Add("h");
            // Only b gets the flag, so b's own setting decides whether the last lit button in
            // group g may go dark.
            b.AllowAllOff = allowAllOff;
            a.Press();
            other.Press();
            b.Press();
            // When b's press switches a off, a's ButtonPressed is not raised again. The button
            // other, in group h, is not affected.
            Assert.Equal((false, "A off", a.ColorOff, 1), (a.On, a.Text, a.BackColor, a.Pressed));
            Assert.True(b.On);
            Assert.True(other.On);
            b.Press();
            Assert.Equal(!allowAllOff, b.On);
            Assert.Equal(allowAllOff ? "OFF" : "ON", b.Text);
        }

        [Fact]
        public void OneShotFlashesColorOnThenFallsBackToColorOff()
        {
            var b = Add();
            b.OneShot = true;
            // Press blocks for the interval. The test checks that at least 300 ms passed, and that
            // a Paint during the press saw red before the background fell back to ColorOff.
            b.OneShotInterval = 300;
            b.ColorOn = Color.Red;
            // Setting ColorOn also sets the flat mouse-down colour.
            Assert.Equal(Color.Red, b.FlatAppearance.MouseDownBackColor);
            var painted = Color.Empty;
            b.Paint += (s, e) => painted = b.BackColor;
            var started = DateTime.Now;
            b.Press();
            Assert.True(DateTime.Now - started >= TimeSpan.FromMilliseconds(300));
            Assert.Equal((Color.Red, b.ColorOff, 1), (painted, b.BackColor, b.Pressed));
            painted = Color.Empty;
            b.Press();
            // The second press flashes red again but ends off, so a one-shot button never stays
            // on.
            Assert.Equal((Color.Red, false, "OFF", 2), (painted, b.On, b.Text, b.Pressed));
        }

        [Fact]
        public void OneShotInAGroupThrowsAtTheNextStateChange()
        {
            var b = Add();
            b.OneShot = true;
            b.GroupName = "g";
            // Setting GroupName itself does not throw. The plain Exception is thrown at the next
            // state change, here RemoteClick.
            var e = Assert.Throws<Exception>(() => b.RemoteClick());
            Assert.Equal("OneShot buttons should not be part of a group", e.Message);
        }

        [Fact]
        public void RightClickRaisesOptionsInsteadOfToggling()
        {
            var b = Add();
            b.Press(MouseButtons.Right);
            Assert.Equal((1, false, 0), (b.Options, b.On, b.Pressed));
            b.Press();
            Assert.Equal((1, true, 1), (b.Options, b.On, b.Pressed));
        }

        [Fact]
        public void HeldPressRaisesOptionsAndItsReleaseDoesNotToggle()
        {
            var b = Add();
            b.OptionMenuIndicator = true;
            b.Down();
            var deadline = DateTime.Now.AddSeconds(5);
            while (b.Options == 0 && DateTime.Now < deadline)
                Application.DoEvents();
            // The deadline is 5 s after Down, so requiring more than 3.5 s to remain means Options
            // had to arrive within about 1.5 s.
            Assert.True(DateTime.Now < deadline.AddSeconds(-3.5));
            b.Up();
            // Releasing after a held press neither toggles the button nor counts a press. The next
            // ordinary press toggles as usual.
            Assert.Equal((1, false, 0), (b.Options, b.On, b.Pressed));
            b.Press();
            Assert.Equal((1, true), (b.Options, b.On));
        }

        [Fact]
        public void IndicatorDotIsWhiteWhenOffAndBlackWhenOn()
        {
            var b = Add();
            b.OptionMenuIndicator = true;
            using (var bmp = new Bitmap(b.Width, b.Height))
            {
                b.DrawToBitmap(bmp, new Rectangle(Point.Empty, b.Size));
                // Pixel (6,6) is expected to fall inside the indicator dot.
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(6, 6).ToArgb());
                b.On = true;
                b.DrawToBitmap(bmp, new Rectangle(Point.Empty, b.Size));
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(6, 6).ToArgb());
            }
        }

        [Fact]
        public void EnabledSwitchesColoursWithoutRaisingPressed()
        {
            var b = Add();
            b.On = true;
            b.Enabled = false;
            // While disabled, the background is ColorOff at alpha 128 even though On stays true. A
            // count of 1 shows that only the On setter raised ButtonPressed.
            Assert.Equal((Color.FromArgb(128, b.ColorOff), true), (b.BackColor, b.On));
            b.Enabled = true;
            Assert.Equal((b.ColorOn, 1), (b.BackColor, b.Pressed));
        }

        [Fact]
        public void TextSettingsChangeTheTextOfTheCurrentStateOnly()
        {
            var b = Add();
            // While the button is off, changing TextWhenOff updates Text at once. While it is on,
            // only TextWhenOn changes the visible text.
            b.TextWhenOff = "off 2";
            Assert.Equal("off 2", b.Text);
            b.On = true;
            b.TextWhenOff = "off 3";
            b.TextWhenOn = "on 2";
            Assert.Equal("on 2", b.Text);
        }
    }
}
