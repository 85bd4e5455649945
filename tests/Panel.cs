/*
 * Hosts a shown Form1 for the tests on its own STA thread and reaches its private controls by
 * field name through reflection. Run builds a fresh panel, runs the test body and disposes the
 * form even when an assert throws. OnSta carries any exception back to the calling thread, and
 * Open performs the usual scan, select and open sequence.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

// One panel at a time: the drawing library under Mono is not safe across threads.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace UCM_PANEL.Tests
{
    /// <summary>
    /// A shown Form1 on an STA thread of its own, driven through its controls as a user drives
    /// them: clicks, checks, selections and timer ticks reach the handlers that the designer joined.
    /// </summary>
    sealed class Panel
    {
        public readonly Form1 Form;

        Panel()
        {
            Module1.UCMhandle = 0;
            Form = new Form1();
            Form.Show();
            // Lets the Shown event and pending layout run before the body touches the controls.
            Application.DoEvents();
        }

        public static void Run(Action<Panel> body)
        {
            OnSta(() =>
            {
                Panel panel = new Panel();
                try
                {
                    body(panel);
                }
                finally
                {
                    // Disposing closes the form, and with it any open board, even after a failing
                    // assert.
                    panel.Form.Dispose();
                }
            });
        }

        public static void OnSta(Action body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // Rethrown on the calling thread with its original stack, so the test fails with the
            // real assert message.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Get<T>(Form1 form, string name)
        {
            // An unknown name makes GetField return null and the call throw; a field of another
            // type throws on the cast.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public T Get<T>(string name) => Get<T>(Form, name);

        public CheckBox Box(string name) => Get<CheckBox>(name);

        public string Text(string name) => Get<Control>(name).Text;

        /// <summary>
        /// Buttons and tool strip items have PerformClick; other controls, such as the XMB value
        /// box, get their protected OnClick invoked.
        /// </summary>
        public void Click(string name)
        {
            object control = Get<object>(name);
            if (control is Button button)
                button.PerformClick();
            else if (control is ToolStripItem item)
                item.PerformClick();
            else
                Raise(control, "OnClick");
        }

        /// <summary>
        /// Runs the timer's handler at once instead of waiting for the 100 ms interval.
        /// </summary>
        public void Tick() => Raise(Get<System.Windows.Forms.Timer>("timer1"), "OnTick");

        static void Raise(object target, string method)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, new object[] { EventArgs.Empty });
        }

        public void Select(int board) => Get<ToolStripComboBox>("BoardSelection").SelectedIndex = board;

        /// <summary>
        /// The scan fills BoardSelection so the index exists, and the reset flag is set before the
        /// open that reads it.
        /// </summary>
        public void Open(int board, bool resetAfterOpen = false)
        {
            Click("button1");
            Select(board);
            Get<ToolStripMenuItem>("CHECKResetAfterOpen").Checked = resetAfterOpen;
            Click("OpenDriver");
        }

        public string Status => Get<ToolStripStatusLabel>("toolStripStatusLabel1").Text;

        public System.Drawing.Color StatusColor => Get<StatusStrip>("statusStrip").BackColor;
    }
}
