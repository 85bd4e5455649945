/*
 * Drives Form1 through its controls and checks what the panel shows against the UCM driver calls
 * in Module1. Most tests run in Panel.Run on a fresh form with no board open. In those tests,
 * index 0 of the board list is the UCM-SSC and index 1 the UCM-IO16. The first test instead starts
 * the program through its entry point, checking that the form scans on its own and that closing it
 * ends the message loop.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UCM_PANEL.Tests
{
    public class BoardTests
    {
        [Fact]
        public void StartsAsProgramStartsIt_ScansByItself_AndEndsWhenClosed()
        {
            // Stays null if the Idle handler never closes the form, so the final assert fails
            // instead of passing on an empty list.
            string[] boards = null;
            Panel.OnSta(() =>
            {
                Module1.UCMhandle = 0;
                var clock = System.Diagnostics.Stopwatch.StartNew();
                // Application.Run blocks this thread, so the check runs from the Idle event: once
                // the scan has filled BoardSelection, or after 10 seconds, it records the list and
                // closes the form, which ends Application.Run.
                Application.Idle += (sender, e) =>
                {
                    if (Application.OpenForms.Count == 0)
                        return;
                    Form1 form = (Form1)Application.OpenForms[0];
                    var selection = Panel.Get<ToolStripComboBox>(form, "BoardSelection");
                    if (selection.Items.Count > 0 || clock.ElapsedMilliseconds > 10000)
                    {
                        boards = selection.Items.Cast<string>().ToArray();
                        form.Close();
                    }
                };
                // Main takes no arguments, hence the null argument array; the call returns only
                // when the form is closed.
                typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
            });
            Assert.Equal(new[] { "UCM-SSC", "UCM-IO16" }, boards);
        }

        [Fact]
        public void Scan_ListsTheBoards_AndPutsTheStatusColourBack() => Panel.Run(panel =>
        {
            // The status strip is turned Tomato first, so the assert shows that a scan puts the
            // normal colour back.
            Color normal = panel.StatusColor;
            panel.Get<StatusStrip>("statusStrip").BackColor = Color.Tomato;
            panel.Click("sCANToolStripMenuItem");
            Assert.Equal(new[] { "UCM-SSC", "UCM-IO16" }, panel.Get<ToolStripComboBox>("BoardSelection").Items.Cast<string>());
            Assert.Equal(normal, panel.StatusColor);
        });

        [Fact]
        public void Open_SSCBoard_GetsSSCCaptions_EnablesButtons_AndShowsTheBoard() => Panel.Run(panel =>
        {
            Assert.False(panel.Box("OUT0").Enabled);
            Color normal = panel.Get<ToolStripTextBox>("BoardInfo").BackColor;
            panel.Open(0);
            Assert.Equal("CSM CONTROL", panel.Text("DescOD"));
            Assert.Equal("24V-SYS", panel.Text("LOD0_1"));
            Assert.True(panel.Box("OUT0").Enabled);
            Assert.True(panel.Get<Button>("XMBScan").Enabled);
            Assert.Contains("UCM-SSC", panel.Get<ToolStripTextBox>("BoardInfo").Text);
            Assert.NotEqual(normal, panel.Get<ToolStripTextBox>("BoardInfo").BackColor);
            Assert.Equal("UCM PANEL - UCM-SSC", panel.Form.Text);
        });

        [Fact]
        public void ChangingTheBoard_ClosesIt_ResetsThePanel_AndTheOtherOpensWithDefaultCaptions() => Panel.Run(panel =>
        {
            panel.Open(0);
            int handle = Module1.UCMhandle;
            panel.Box("OUT2").Checked = true;
            panel.Select(1);
            // Selecting another board closes the open one: the handle goes to 0, and the driver
            // refuses the old handle with a nonzero result.
            Assert.Equal(0, Module1.UCMhandle);
            Assert.NotEqual(0, Module1.UCM_SetIsolatedOUT(handle, 1, 1));
            Assert.False(panel.Box("OUT2").Checked);
            Assert.False(panel.Box("OUT0").Enabled);
            Assert.Equal("OD-OUT", panel.Text("DescOD"));
            panel.Click("OpenDriver");
            Assert.Equal("OD0", panel.Text("LOD0_1"));
            Assert.Equal("UCM PANEL - UCM-IO16", panel.Form.Text);
        });

        [Fact]
        public void Open_ShowsThePresentOutputs_OrSwitchesThemOffWithResetAfterOpen() => Panel.Run(panel =>
        {
            // Outputs set here stay on the board across the close caused by Select(0); reopening
            // without the reset flag shows them checked, and reopening with it switches them off.
            panel.Open(1, resetAfterOpen: true);
            panel.Box("OUT3").Checked = true;
            panel.Box("OD4").Checked = true;
            panel.Select(0);
            panel.Open(1);
            Assert.True(panel.Box("OUT3").Checked);
            Assert.True(panel.Box("OD4").Checked);
            panel.Select(0);
            panel.Open(1, resetAfterOpen: true);
            Assert.False(panel.Box("OUT3").Checked);
            // A tick reads the inputs, which must be clear once the outputs have been reset.
            panel.Tick();
            Assert.False(panel.Box("IN3").Checked);
            Assert.False(panel.Box("S4").Checked);
        });

        [Fact]
        public void IsolatedOutputs_ReachTheBoard_AndComeBackOnTheInputs() => Panel.Run(panel =>
        {
            panel.Open(0, resetAfterOpen: true);
            panel.Box("OUT5").Checked = true;
            panel.Box("OUT15").Checked = true;
            // Inputs are read only on a timer tick, so each check of IN follows a Tick; each
            // isolated output n comes back on input n.
            panel.Tick();
            Assert.True(panel.Box("IN5").Checked);
            Assert.True(panel.Box("IN15").Checked);
            Assert.False(panel.Box("IN4").Checked);
            panel.Box("OUT15").Checked = false;
            panel.Tick();
            Assert.False(panel.Box("IN15").Checked);
            // OUTOff clears the boxes at once, while IN5 clears only at the next read.
            panel.Click("OUTOff");
            Assert.False(panel.Box("OUT5").Checked);
            panel.Tick();
            Assert.False(panel.Box("IN5").Checked);
        });

        [Fact]
        public void OpenDrainOutputs_ReachTheBoard_AndComeBackOnStatusAndTTL() => Panel.Run(panel =>
        {
            panel.Open(0, resetAfterOpen: true);
            panel.Box("OD1").Checked = true;
            panel.Box("OD9").Checked = true;
            // Sixteen OD outputs come back on eight Status and eight TTL boxes; the test checks
            // only that S1 and T1 light with OD1 and OD9 on and that S0 stays dark.
            panel.Tick();
            Assert.True(panel.Box("S1").Checked);
            Assert.True(panel.Box("T1").Checked);
            Assert.False(panel.Box("S0").Checked);
            panel.Click("ODOff");
            Assert.False(panel.Box("OD9").Checked);
            panel.Tick();
            Assert.False(panel.Box("S1").Checked);
            Assert.False(panel.Box("T1").Checked);
        });

        [Fact]
        public void Open_WithNothingSelected_ShowsTheDriversMessageOnTomato() => Panel.Run(panel =>
        {
            // With no board selected the driver refuses the open; its message shows on Tomato and
            // no handle is kept.
            panel.Click("OpenDriver");
            Assert.Equal("UCM: no such board", panel.Status);
            Assert.Equal(Color.Tomato, panel.StatusColor);
            Assert.Equal(0, Module1.UCMhandle);
            Assert.False(panel.Box("OUT0").Enabled);
        });

        [Fact]
        public void AFailingInputRead_ShowsTheMessage_AndLocksTheButtons() => Panel.Run(panel =>
        {
            panel.Open(1);
            // Closing the handle behind the panel makes the next timer read fail, which must show
            // the message and disable the board's buttons.
            Module1.UCM_Close(Module1.UCMhandle);
            panel.Tick();
            Assert.Equal("UCM: the board is not open", panel.Status);
            Assert.Equal(Color.Tomato, panel.StatusColor);
            Assert.False(panel.Box("OD0").Enabled);
            Assert.False(panel.Get<Button>("XMBRead").Enabled);
        });

        [Fact]
        public void ClosingTheForm_ClosesTheOpenBoard()
        {
            int handle = 0;
            Panel.Run(panel =>
            {
                panel.Open(1);
                handle = Module1.UCMhandle;
            });
            // Panel.Run has disposed the form by now; the driver refusing the old handle shows
            // that the board was closed with it.
            Assert.NotEqual(0, Module1.UCM_SetIsolatedOUT(handle, 1, 1));
        }
    }
}
