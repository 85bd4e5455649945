/*
 * Sets up the main window of a Windows Forms panel. The constructor builds the controls, resets
 * shared state on Module1, allocates two unmanaged ST_UCMInfo blocks through Module1.Allocate, and
 * copies the designer texts of the OUT, OD and S labels, the four description labels, the window
 * title and three background colours into the def fields. Dispose reverses the unmanaged side in a
 * fixed order: it closes Module1.UCMhandle when that handle is positive, frees both blocks with
 * Module1.delete, then disposes the components container. The pointers are usable from the end of
 * the constructor until Dispose(true) runs.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UCM_PANEL {
    public partial class Form1 : Form {

        /// <summary>
        /// Unmanaged memory from Module1.Allocate, not tracked by the garbage collector.
        /// Dispose(true) is the only place shown that frees UCM, so a form that is never disposed
        /// keeps the block.
        /// </summary>
        unsafe private ST_UCMInfo* UCM;
        /// <summary>
        /// Gets its own Module1.Allocate block with a different size than UCM, even though it is
        /// typed as ST_UCMInfo*. Dispose frees it right after UCM.
        /// </summary>
        unsafe private ST_UCMInfo* XMBDevice;

        /// <summary>
        /// The per-channel arrays hold one entry per label, indexed by channel number. For example,
        /// defLOUT1[3] holds the text LOUT3_1 showed when the form was built.
        /// </summary>
        private string[] defLOUT1;
        private string[] defLOUT2;
        private string[] defLOD1;
        private string[] defLOD2;
        private string[] defLS;
        private string defPanelTitle;
        private string defDescOUT;
        private string defDescOD;
        private string defDescIN;
        private string defDescS;
        /// <summary>
        /// These are the designer colours of statusStrip, BoardInfo and XMBValue, captured once in
        /// the constructor.
        /// </summary>
        private Color defBackColorStatusStrip;
        private Color defBackColorBoardSelection;
        private Color defBackColorXMBValue;
        /// <summary>
        /// The constructor sets this to -99 before the form is shown.
        /// </summary>
        private int ScanCounter;

        /// <summary>
        /// Designer-created controls. The constructor reads the LOUT, LOD and LS labels and the
        /// Desc labels right after InitializeComponent, so it relies on that call having created
        /// them.
        /// </summary>
        private Label label1;
        private TextBox XMBSlotNr;
        private Label label2;
        private TextBox XMBRegNr;
        private TextBox XMBValue;
        private Label label3;
        private Button XMBRead;
        private Button XMBWrite;
        private GroupBox groupBox1;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStrip toolStrip1;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem OpenDriver;
        private ToolStripMenuItem sCANToolStripMenuItem;
        private ToolStripMenuItem CHECKResetAfterOpen;
        private Button XMBReadSPI;
        private Button XMBWriteSPI;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private Label label11;
        private CheckBox T7;
        private CheckBox T6;
        private CheckBox T5;
        private CheckBox T4;
        private CheckBox T3;
        private CheckBox T2;
        private CheckBox T1;
        private CheckBox T0;
        private ComboBox XMBBoardSelection;
        private Button XMBScan;
        private ToolStripTextBox BoardInfo;
        private ToolStripSeparator toolStripSeparator2;
        private ComboBox XMBSPImode;
        private ToolStripComboBox BoardSelection;
        private Button button1;
        private Button OUTOff;
        private Button ODOff;
        private CheckBox OUT0;
        private CheckBox OUT1;
        private CheckBox OUT2;
        private CheckBox OUT3;
        private CheckBox OUT4;
        private CheckBox OUT5;
        private CheckBox OUT6;
        private CheckBox OUT7;
        private CheckBox OUT8;
        private CheckBox OUT9;
        private CheckBox OUT10;
        private CheckBox OUT11;
        private CheckBox OUT12;
        private CheckBox OUT13;
        private CheckBox OUT14;
        private CheckBox OUT15;
        /// <summary>
        /// It is written fully qualified, so it is the Windows Forms timer and raises its ticks on
        /// the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private Label DescOUT;
        private Label LOUT0_1;
        private Label LOUT0_2;
        private Label LOUT1_1;
        private Label LOUT1_2;
        private Label LOUT2_1;
        private Label LOUT2_2;
        private Label LOUT3_1;
        private Label LOUT3_2;
        private Label LOUT4_1;
        private Label LOUT4_2;
        private Label LOUT5_1;
        private Label LOUT5_2;
        private Label LOUT6_1;
        private Label LOUT6_2;
        private Label LOUT7_1;
        private Label LOUT7_2;
        private Label LOUT8_1;
        private Label LOUT8_2;
        private Label LOUT9_1;
        private Label LOUT9_2;
        private Label LOUT10_1;
        private Label LOUT10_2;
        private Label LOUT11_1;
        private Label LOUT11_2;
        private Label LOUT12_1;
        private Label LOUT12_2;
        private Label LOUT13_1;
        private Label LOUT13_2;
        private Label LOUT14_1;
        private Label LOUT14_2;
        private Label LOUT15_1;
        private Label LOUT15_2;
        private CheckBox OD0;
        private CheckBox OD1;
        private CheckBox OD2;
        private CheckBox OD3;
        private CheckBox OD4;
        private CheckBox OD5;
        private CheckBox OD6;
        private CheckBox OD7;
        private CheckBox OD8;
        private CheckBox OD9;
        private CheckBox OD10;
        private CheckBox OD11;
        private CheckBox OD12;
        private CheckBox OD13;
        private CheckBox OD14;
        private CheckBox OD15;
        private Label LOD0_2;
        private Label LOD1_2;
        private Label LOD2_2;
        private Label LOD3_2;
        private Label LOD4_2;
        private Label LOD5_2;
        private Label LOD6_2;
        private Label LOD7_2;
        private Label LOD8_2;
        private Label LOD9_2;
        private Label LOD10_2;
        private Label LOD11_2;
        private Label LOD12_2;
        private Label LOD13_2;
        private Label LOD14_2;
        private Label LOD15_2;
        private Label DescOD;
        private Label LOD0_1;
        private Label LOD1_1;
        private Label LOD2_1;
        private Label LOD3_1;
        private Label LOD4_1;
        private Label LOD5_1;
        private Label LOD6_1;
        private Label LOD7_1;
        private Label LOD8_1;
        private Label LOD9_1;
        private Label LOD10_1;
        private Label LOD11_1;
        private Label LOD12_1;
        private Label LOD13_1;
        private Label LOD14_1;
        private Label LOD15_1;
        private CheckBox S0;
        private CheckBox S1;
        private CheckBox S2;
        private CheckBox S3;
        private CheckBox S4;
        private CheckBox S5;
        private CheckBox S6;
        private Label LS0;
        private Label LS1;
        private Label LS2;
        private Label LS3;
        private Label LS4;
        private Label LS5;
        private Label LS6;
        private Label DescS;
        private CheckBox S7;
        private Label LS7;
        private CheckBox IN0;
        private CheckBox IN1;
        private CheckBox IN2;
        private CheckBox IN3;
        private CheckBox IN4;
        private CheckBox IN5;
        private CheckBox IN6;
        private CheckBox IN7;
        private CheckBox IN8;
        private CheckBox IN9;
        private CheckBox IN10;
        private CheckBox IN11;
        private CheckBox IN12;
        private CheckBox IN13;
        private CheckBox IN14;
        private CheckBox IN15;
        private Label LIN0_1;
        private Label LIN1_1;
        private Label LIN2_1;
        private Label LIN3_1;
        private Label LIN4_1;
        private Label LIN5_1;
        private Label LIN6_1;
        private Label LIN7_1;
        private Label LIN8_1;
        private Label LIN9_1;
        private Label LIN10_1;
        private Label LIN11_1;
        private Label LIN12_1;
        private Label LIN13_1;
        private Label LIN14_1;
        private Label LIN15_1;
        private Label LIN0_2;
        private Label LIN1_2;
        private Label LIN2_2;
        private Label LIN3_2;
        private Label LIN4_2;
        private Label LIN5_2;
        private Label LIN6_2;
        private Label LIN7_2;
        private Label LIN8_2;
        private Label LIN9_2;
        private Label LIN10_2;
        private Label LIN11_2;
        private Label LIN12_2;
        private Label LIN13_2;
        private Label LIN14_2;
        private Label LIN15_2;
        private Label DescIN;
        /// <summary>
        /// Dispose disposes this container only when it is not null.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Declared unsafe because it writes the two ST_UCMInfo pointer fields.
        /// </summary>
        unsafe public Form1() {

            // This must run first. Every control read below is null until it has run.
            InitializeComponent();
            ScanCounter = -99;
            // UCMSelected is static on Module1, so this reset is seen by any other code that reads
            // it, not just by this form.
            Module1.UCMSelected = -1;
            // The cast takes whatever Allocate returns as the address of the block. The
            // constructor does not check it before storing it.
            UCM = (ST_UCMInfo*)Module1.Allocate(2144);
            XMBDevice = (ST_UCMInfo*)Module1.Allocate(5360);

            // Keeps the title the window had before the constructor could change it.
            defPanelTitle = Text;

            // All five arrays have 16 slots. defLS only gets entries 0 to 7 below, because there
            // are eight LS labels, so defLS[8] to defLS[15] stay null.
            defLOUT1 = new string[16];
            defLOUT2 = new string[16];
            defLOD1 = new string[16];
            defLOD2 = new string[16];
            defLS = new string[16];

            // Fills both OUT arrays for channels 0 to 15, taking the _1 label for defLOUT1 and the
            // _2 label for defLOUT2. For example, channel 15 stores LOUT15_1.Text and
            // LOUT15_2.Text.
            defLOUT1[0] = LOUT0_1.Text;
            defLOUT2[0] = LOUT0_2.Text;
            defLOUT1[1] = LOUT1_1.Text;
            defLOUT2[1] = LOUT1_2.Text;
            defLOUT1[2] = LOUT2_1.Text;
            defLOUT2[2] = LOUT2_2.Text;
            defLOUT1[3] = LOUT3_1.Text;
            defLOUT2[3] = LOUT3_2.Text;
            defLOUT1[4] = LOUT4_1.Text;
            defLOUT2[4] = LOUT4_2.Text;
            defLOUT1[5] = LOUT5_1.Text;
            defLOUT2[5] = LOUT5_2.Text;
            defLOUT1[6] = LOUT6_1.Text;
            defLOUT2[6] = LOUT6_2.Text;
            defLOUT1[7] = LOUT7_1.Text;
            defLOUT2[7] = LOUT7_2.Text;
            defLOUT1[8] = LOUT8_1.Text;
            defLOUT2[8] = LOUT8_2.Text;
            defLOUT1[9] = LOUT9_1.Text;
            defLOUT2[9] = LOUT9_2.Text;
            defLOUT1[10] = LOUT10_1.Text;
            defLOUT2[10] = LOUT10_2.Text;
            defLOUT1[11] = LOUT11_1.Text;
            defLOUT2[11] = LOUT11_2.Text;
            defLOUT1[12] = LOUT12_1.Text;
            defLOUT2[12] = LOUT12_2.Text;
            defLOUT1[13] = LOUT13_1.Text;
            defLOUT2[13] = LOUT13_2.Text;
            defLOUT1[14] = LOUT14_1.Text;
            defLOUT2[14] = LOUT14_2.Text;
            defLOUT1[15] = LOUT15_1.Text;
            defLOUT2[15] = LOUT15_2.Text;

            // This uses the same pairing for the OD labels: LODn_1 goes to defLOD1[n] and LODn_2
            // goes to defLOD2[n].
            defLOD1[0] = LOD0_1.Text;
            defLOD2[0] = LOD0_2.Text;
            defLOD1[1] = LOD1_1.Text;
            defLOD2[1] = LOD1_2.Text;
            defLOD1[2] = LOD2_1.Text;
            defLOD2[2] = LOD2_2.Text;
            defLOD1[3] = LOD3_1.Text;
            defLOD2[3] = LOD3_2.Text;
            defLOD1[4] = LOD4_1.Text;
            defLOD2[4] = LOD4_2.Text;
            defLOD1[5] = LOD5_1.Text;
            defLOD2[5] = LOD5_2.Text;
            defLOD1[6] = LOD6_1.Text;
            defLOD2[6] = LOD6_2.Text;
            defLOD1[7] = LOD7_1.Text;
            defLOD2[7] = LOD7_2.Text;
            defLOD1[8] = LOD8_1.Text;
            defLOD2[8] = LOD8_2.Text;
            defLOD1[9] = LOD9_1.Text;
            defLOD2[9] = LOD9_2.Text;
            defLOD1[10] = LOD10_1.Text;
            defLOD2[10] = LOD10_2.Text;
            defLOD1[11] = LOD11_1.Text;
            defLOD2[11] = LOD11_2.Text;
            defLOD1[12] = LOD12_1.Text;
            defLOD2[12] = LOD12_2.Text;
            defLOD1[13] = LOD13_1.Text;
            defLOD2[13] = LOD13_2.Text;
            defLOD1[14] = LOD14_1.Text;
            defLOD2[14] = LOD14_2.Text;
            defLOD1[15] = LOD15_1.Text;
            defLOD2[15] = LOD15_2.Text;

            // Only LS0 to LS7 exist, so only the first eight defLS slots are set.
            defLS[0] = LS0.Text;
            defLS[1] = LS1.Text;
            defLS[2] = LS2.Text;
            defLS[3] = LS3.Text;
            defLS[4] = LS4.Text;
            defLS[5] = LS5.Text;
            defLS[6] = LS6.Text;
            defLS[7] = LS7.Text;

            // No matching per-channel arrays are kept for the IN labels, but the DescIN heading
            // text is saved alongside the other three headings.
            defDescOUT = DescOUT.Text;
            defDescOD = DescOD.Text;
            defDescIN = DescIN.Text;
            defDescS = DescS.Text;

            // The colours are read after InitializeComponent, so they are the designer values, not
            // the Windows Forms defaults.
            defBackColorStatusStrip = statusStrip.BackColor;
            defBackColorBoardSelection = BoardInfo.BackColor;
            defBackColorXMBValue = XMBValue.BackColor;

            // Selects the first item. Setting index 0 throws ArgumentOutOfRangeException if the
            // combo box has no items.
            XMBSPImode.SelectedIndex = 0;

        }

        /// <summary>
        /// Declared unsafe because it passes the pointer fields to Module1.delete.
        /// </summary>
        unsafe protected override void Dispose(bool disposing) {

            // Everything here runs only on the disposing path. A call with disposing false goes
            // straight to base.Dispose.
            if (disposing) {
                // The handle is closed only when it is greater than zero. Zero or a negative value
                // skips the close, but the two blocks below are still freed.
                if (Module1.UCMhandle > 0)
                    Module1.UCM_Close(Module1.UCMhandle);
                // The close call comes before these deletions, so the driver is finished with the
                // card before UCM and XMBDevice are released.
                Module1.delete(UCM);
                // After this call the form keeps pointers to freed memory. Nothing else in this
                // form resets them, so any code that runs after Dispose must not dereference UCM
                // or XMBDevice.
                Module1.delete(XMBDevice);
                // The null check covers a form whose components container was never created.
                if (components != null)
                    components.Dispose();
            }
            // The base form is always disposed, whichever path is taken, and only after the native
            // resources have been handled.
            base.Dispose(disposing);
        }

    }

}
