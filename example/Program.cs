/*
 * Builds a 330 by 110 window, lays out two rows of three buttons with a local helper, and runs the
 * window on an STA thread until it is closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QAControls;

namespace QAButtonExample
{
    /// <summary>
    /// Hosts six QAButtons on a Form and prints one line per ButtonPressed and ButtonOptions.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var form = new Form { Text = "QAButton example", ClientSize = new Size(330, 110) };
            // The helper captures form, wires and adds each button, then returns it so the caller
            // can set one more property. The handlers read TextWhenOff, so each console line names
            // the button that raised the event.
            QAButton Add(string on, string off, int x, int y)
            {
                var b = new QAButton { TextWhenOn = on, TextWhenOff = off, Location = new Point(x, y), Size = new Size(100, 35) };
                b.ButtonPressed += (s, e) => Console.WriteLine($"pressed {b.TextWhenOff} on={b.On}");
                b.ButtonOptions += (s, e) => Console.WriteLine($"options {b.TextWhenOff}");
                form.Controls.Add(b);
                return b;
            }

            Add("A on", "A off", 10, 10).GroupName = "abc";
            Add("B on", "B off", 115, 10).GroupName = "abc";
            Add("C on", "C off", 220, 10).GroupName = "abc";
            Add("Shot", "Shot", 10, 60).OneShot = true;
            Add("Menu on", "Menu off", 115, 60).OptionMenuIndicator = true;
            var disabled = Add("Dis on", "Dis off", 220, 60);
            // On is set before Enabled is cleared, so the disabled button keeps its on state.
            disabled.On = true;
            disabled.Enabled = false;

            Application.Run(form);
        }
    }
}
