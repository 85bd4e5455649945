using System.Drawing;
using System.Windows.Forms;

namespace UCM_PANEL
{
    public partial class Form1
    {
        private static readonly Font CaptionFont = new Font(FontFamily.GenericSansSerif, 7f);

        /// <summary>
        /// Builds the panel. The sixteen- and eight-fold rows are laid out by AddRow over arrays
        /// of their fields, column n holding channel n; the controls that EnableButtons switches
        /// start disabled, since no board is open yet.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            timer1 = new System.Windows.Forms.Timer(components);
            SuspendLayout();

            AddRow(DescOUT = new Label(), "ISO-OUT", 12, 32, "OUT", "ISO", OUT_CheckedChanged,
                new[] { OUT0 = new CheckBox(), OUT1 = new CheckBox(), OUT2 = new CheckBox(), OUT3 = new CheckBox(), OUT4 = new CheckBox(), OUT5 = new CheckBox(), OUT6 = new CheckBox(), OUT7 = new CheckBox(), OUT8 = new CheckBox(), OUT9 = new CheckBox(), OUT10 = new CheckBox(), OUT11 = new CheckBox(), OUT12 = new CheckBox(), OUT13 = new CheckBox(), OUT14 = new CheckBox(), OUT15 = new CheckBox() },
                new[] { LOUT0_1 = new Label(), LOUT1_1 = new Label(), LOUT2_1 = new Label(), LOUT3_1 = new Label(), LOUT4_1 = new Label(), LOUT5_1 = new Label(), LOUT6_1 = new Label(), LOUT7_1 = new Label(), LOUT8_1 = new Label(), LOUT9_1 = new Label(), LOUT10_1 = new Label(), LOUT11_1 = new Label(), LOUT12_1 = new Label(), LOUT13_1 = new Label(), LOUT14_1 = new Label(), LOUT15_1 = new Label() },
                new[] { LOUT0_2 = new Label(), LOUT1_2 = new Label(), LOUT2_2 = new Label(), LOUT3_2 = new Label(), LOUT4_2 = new Label(), LOUT5_2 = new Label(), LOUT6_2 = new Label(), LOUT7_2 = new Label(), LOUT8_2 = new Label(), LOUT9_2 = new Label(), LOUT10_2 = new Label(), LOUT11_2 = new Label(), LOUT12_2 = new Label(), LOUT13_2 = new Label(), LOUT14_2 = new Label(), LOUT15_2 = new Label() });
            AddRow(DescOD = new Label(), "OD-OUT", 12, 112, "OD", "OD", OD_CheckedChanged,
                new[] { OD0 = new CheckBox(), OD1 = new CheckBox(), OD2 = new CheckBox(), OD3 = new CheckBox(), OD4 = new CheckBox(), OD5 = new CheckBox(), OD6 = new CheckBox(), OD7 = new CheckBox(), OD8 = new CheckBox(), OD9 = new CheckBox(), OD10 = new CheckBox(), OD11 = new CheckBox(), OD12 = new CheckBox(), OD13 = new CheckBox(), OD14 = new CheckBox(), OD15 = new CheckBox() },
                new[] { LOD0_1 = new Label(), LOD1_1 = new Label(), LOD2_1 = new Label(), LOD3_1 = new Label(), LOD4_1 = new Label(), LOD5_1 = new Label(), LOD6_1 = new Label(), LOD7_1 = new Label(), LOD8_1 = new Label(), LOD9_1 = new Label(), LOD10_1 = new Label(), LOD11_1 = new Label(), LOD12_1 = new Label(), LOD13_1 = new Label(), LOD14_1 = new Label(), LOD15_1 = new Label() },
                new[] { LOD0_2 = new Label(), LOD1_2 = new Label(), LOD2_2 = new Label(), LOD3_2 = new Label(), LOD4_2 = new Label(), LOD5_2 = new Label(), LOD6_2 = new Label(), LOD7_2 = new Label(), LOD8_2 = new Label(), LOD9_2 = new Label(), LOD10_2 = new Label(), LOD11_2 = new Label(), LOD12_2 = new Label(), LOD13_2 = new Label(), LOD14_2 = new Label(), LOD15_2 = new Label() });
            AddRow(DescIN = new Label(), "ISO-IN", 12, 192, "IN", "ISO", null,
                new[] { IN0 = new CheckBox(), IN1 = new CheckBox(), IN2 = new CheckBox(), IN3 = new CheckBox(), IN4 = new CheckBox(), IN5 = new CheckBox(), IN6 = new CheckBox(), IN7 = new CheckBox(), IN8 = new CheckBox(), IN9 = new CheckBox(), IN10 = new CheckBox(), IN11 = new CheckBox(), IN12 = new CheckBox(), IN13 = new CheckBox(), IN14 = new CheckBox(), IN15 = new CheckBox() },
                new[] { LIN0_1 = new Label(), LIN1_1 = new Label(), LIN2_1 = new Label(), LIN3_1 = new Label(), LIN4_1 = new Label(), LIN5_1 = new Label(), LIN6_1 = new Label(), LIN7_1 = new Label(), LIN8_1 = new Label(), LIN9_1 = new Label(), LIN10_1 = new Label(), LIN11_1 = new Label(), LIN12_1 = new Label(), LIN13_1 = new Label(), LIN14_1 = new Label(), LIN15_1 = new Label() },
                new[] { LIN0_2 = new Label(), LIN1_2 = new Label(), LIN2_2 = new Label(), LIN3_2 = new Label(), LIN4_2 = new Label(), LIN5_2 = new Label(), LIN6_2 = new Label(), LIN7_2 = new Label(), LIN8_2 = new Label(), LIN9_2 = new Label(), LIN10_2 = new Label(), LIN11_2 = new Label(), LIN12_2 = new Label(), LIN13_2 = new Label(), LIN14_2 = new Label(), LIN15_2 = new Label() });
            AddRow(DescS = new Label(), "Status", 12, 272, "S", null, null,
                new[] { S0 = new CheckBox(), S1 = new CheckBox(), S2 = new CheckBox(), S3 = new CheckBox(), S4 = new CheckBox(), S5 = new CheckBox(), S6 = new CheckBox(), S7 = new CheckBox() },
                new[] { LS0 = new Label(), LS1 = new Label(), LS2 = new Label(), LS3 = new Label(), LS4 = new Label(), LS5 = new Label(), LS6 = new Label(), LS7 = new Label() }, null);
            AddRow(null, null, 12 + 8 * 52, 272, "T", null, null,
                new[] { T0 = new CheckBox(), T1 = new CheckBox(), T2 = new CheckBox(), T3 = new CheckBox(), T4 = new CheckBox(), T5 = new CheckBox(), T6 = new CheckBox(), T7 = new CheckBox() },
                new[] { label4 = new Label(), label5 = new Label(), label6 = new Label(), label7 = new Label(), label8 = new Label(), label9 = new Label(), label10 = new Label(), label11 = new Label() }, null);

            OUTOff = AddButton(Controls, "OUT off", 844, 64, 76, OUT_OFF_Click);
            ODOff = AddButton(Controls, "OD off", 844, 144, 76, OD_OFF_Click);
            button1 = AddButton(Controls, "SCAN", 844, 350, 76, ReScan_Click);

            groupBox1 = new GroupBox { Text = "XMB", Location = new Point(12, 332), Size = new Size(820, 84) };
            label1 = new Label { Text = "Slot", Location = new Point(10, 24), AutoSize = true };
            XMBSlotNr = new TextBox { Location = new Point(44, 20), Width = 40 };
            label2 = new Label { Text = "Register", Location = new Point(94, 24), AutoSize = true };
            XMBRegNr = new TextBox { Location = new Point(154, 20), Width = 50 };
            label3 = new Label { Text = "Value", Location = new Point(214, 24), AutoSize = true };
            XMBValue = new TextBox { Location = new Point(258, 20), Width = 90 };
            XMBValue.Click += XMBValue_Click;
            XMBSPImode = new ComboBox { Location = new Point(520, 20), Width = 110, DropDownStyle = ComboBoxStyle.DropDownList };
            XMBSPImode.Items.AddRange(new object[] { "SPI mode 0", "SPI mode 1", "SPI mode 2", "SPI mode 3" });
            XMBBoardSelection = new ComboBox { Location = new Point(104, 52), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };
            groupBox1.Controls.AddRange(new Control[] { label1, XMBSlotNr, label2, XMBRegNr, label3, XMBValue, XMBSPImode, XMBBoardSelection });
            XMBRead = AddButton(groupBox1.Controls, "Read", 358, 19, 76, XMBRead_Click);
            XMBWrite = AddButton(groupBox1.Controls, "Write", 438, 19, 76, XMBWrite_Click);
            XMBReadSPI = AddButton(groupBox1.Controls, "Read SPI", 638, 19, 84, XMBReadSPI_Click);
            XMBWriteSPI = AddButton(groupBox1.Controls, "Write SPI", 726, 19, 84, XMBWriteSPI_Click);
            XMBScan = AddButton(groupBox1.Controls, "XMB scan", 10, 51, 86, XMBScan_Click);
            Controls.Add(groupBox1);

            OpenDriver = new ToolStripMenuItem("Open Driver", null, OpenDriver_Click);
            sCANToolStripMenuItem = new ToolStripMenuItem("SCAN", null, ReScan_Click);
            CHECKResetAfterOpen = new ToolStripMenuItem("Reset outputs after open") { CheckOnClick = true };
            toolStripDropDownButton1 = new ToolStripDropDownButton("Driver");
            toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] { OpenDriver, sCANToolStripMenuItem, CHECKResetAfterOpen });
            BoardSelection = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
            BoardSelection.SelectedIndexChanged += BoardSelectionChanged;
            toolStripSeparator2 = new ToolStripSeparator();
            BoardInfo = new ToolStripTextBox { ReadOnly = true, Text = "no board open" };
            BoardInfo.TextBox.MinimumSize = new Size(320, 0);
            toolStrip1 = new ToolStrip();
            toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripDropDownButton1, BoardSelection, toolStripSeparator2, BoardInfo });
            toolStripStatusLabel1 = new ToolStripStatusLabel("Ready");
            statusStrip = new StatusStrip();
            statusStrip.Items.Add(toolStripStatusLabel1);
            Controls.Add(toolStrip1);
            Controls.Add(statusStrip);

            timer1.Interval = 100;
            timer1.Tick += timer1_Tick;
            timer1.Enabled = true;
            ClientSize = new Size(932, 452);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Text = "UCM PANEL";
            Shown += DialogShownEvent;
            EnableButtons(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// One row from x0: its description over column 0, and in column n the caption top[n], the box
        /// boxes[n] (Tag n) and, where the row has one, the caption bottom[n]. Output boxes, the
        /// ones with a handler, are toggle buttons that stay pressed while on; the others only
        /// show a state.
        /// </summary>
        private void AddRow(Label desc, string descText, int x0, int y, string name, string kind,
            System.EventHandler handler, CheckBox[] boxes, Label[] top, Label[] bottom)
        {
            if (desc != null)
            {
                desc.Text = descText;
                desc.Location = new Point(x0, y);
                desc.AutoSize = true;
                desc.Font = new Font(Font, FontStyle.Bold);
                Controls.Add(desc);
            }
            for (int n = 0; n < boxes.Length; n++)
            {
                int x = x0 + n * 52;
                AddCaption(top[n], name + n, x, y + 18);
                boxes[n].Tag = n;
                boxes[n].Location = new Point(x + 2, y + 32);
                boxes[n].Size = new Size(44, 24);
                if (handler != null)
                {
                    boxes[n].Appearance = Appearance.Button;
                    boxes[n].CheckedChanged += handler;
                }
                else
                {
                    boxes[n].AutoCheck = false;
                    boxes[n].Left = x + 18;
                }
                Controls.Add(boxes[n]);
                if (bottom != null)
                {
                    AddCaption(bottom[n], kind, x, y + 58);
                }
            }
        }

        private void AddCaption(Label caption, string text, int x, int y)
        {
            caption.Text = text;
            caption.Location = new Point(x, y);
            caption.Size = new Size(52, 14);
            caption.TextAlign = ContentAlignment.MiddleCenter;
            caption.Font = CaptionFont;
            Controls.Add(caption);
        }

        private Button AddButton(Control.ControlCollection parent, string text, int x, int y, int width, System.EventHandler click)
        {
            Button button = new Button { Text = text, Location = new Point(x, y), Size = new Size(width, 24) };
            if (click != null)
            {
                button.Click += click;
            }
            parent.Add(button);
            return button;
        }
    }
}
