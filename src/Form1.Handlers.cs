/*
 * Runs a control panel for a UCM board through the native calls in Module1, and removes the DEBUG
 * symbol for this file only. A timer counts ScanCounter down to a device scan, then polls the
 * isolated inputs, status and TTL registers on each tick while Module1.UCMhandle is nonzero.
 * Opening a board fills the labels, enables the controls and either reads back or zeroes both
 * output banks. Checkbox handlers send single channels, and the two all-off buttons send all
 * sixteen. Most device calls first put their function name in the status strip, and UCMStatusNOK
 * replaces it on failure. After a failure, EnableButtons(false) locks the output and XMB controls.
 */
#undef DEBUG

using System;
using System.Drawing;
using System.Windows.Forms;

namespace UCM_PANEL
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Reads indices 0 to 15 of defLOUT1, defLOUT2, defLOD1 and defLOD2, and 0 to 7 of defLS. A
        /// shorter array throws IndexOutOfRangeException.
        /// </summary>
        void SetDefaultLabels()
        {
            // Channel n's two label lines come from index n of defLOUT1 and defLOUT2, so LOUT5_1
            // and LOUT5_2 show defLOUT1[5] and defLOUT2[5].
            LOUT0_1.Text = defLOUT1[0];
            LOUT0_2.Text = defLOUT2[0];
            LOUT1_1.Text = defLOUT1[1];
            LOUT1_2.Text = defLOUT2[1];
            LOUT2_1.Text = defLOUT1[2];
            LOUT2_2.Text = defLOUT2[2];
            LOUT3_1.Text = defLOUT1[3];
            LOUT3_2.Text = defLOUT2[3];
            LOUT4_1.Text = defLOUT1[4];
            LOUT4_2.Text = defLOUT2[4];
            LOUT5_1.Text = defLOUT1[5];
            LOUT5_2.Text = defLOUT2[5];
            LOUT6_1.Text = defLOUT1[6];
            LOUT6_2.Text = defLOUT2[6];
            LOUT7_1.Text = defLOUT1[7];
            LOUT7_2.Text = defLOUT2[7];
            LOUT8_1.Text = defLOUT1[8];
            LOUT8_2.Text = defLOUT2[8];
            LOUT9_1.Text = defLOUT1[9];
            LOUT9_2.Text = defLOUT2[9];
            LOUT10_1.Text = defLOUT1[10];
            LOUT10_2.Text = defLOUT2[10];
            LOUT11_1.Text = defLOUT1[11];
            LOUT11_2.Text = defLOUT2[11];
            LOUT12_1.Text = defLOUT1[12];
            LOUT12_2.Text = defLOUT2[12];
            LOUT13_1.Text = defLOUT1[13];
            LOUT13_2.Text = defLOUT2[13];
            LOUT14_1.Text = defLOUT1[14];
            LOUT14_2.Text = defLOUT2[14];
            LOUT15_1.Text = defLOUT1[15];
            LOUT15_2.Text = defLOUT2[15];

            // The open-drain labels use the same pairing with defLOD1 and defLOD2. This block also
            // restores every LOD label that SetLabelsSSC overwrites.
            LOD0_1.Text = defLOD1[0];
            LOD0_2.Text = defLOD2[0];
            LOD1_1.Text = defLOD1[1];
            LOD1_2.Text = defLOD2[1];
            LOD2_1.Text = defLOD1[2];
            LOD2_2.Text = defLOD2[2];
            LOD3_1.Text = defLOD1[3];
            LOD3_2.Text = defLOD2[3];
            LOD4_1.Text = defLOD1[4];
            LOD4_2.Text = defLOD2[4];
            LOD5_1.Text = defLOD1[5];
            LOD5_2.Text = defLOD2[5];
            LOD6_1.Text = defLOD1[6];
            LOD6_2.Text = defLOD2[6];
            LOD7_1.Text = defLOD1[7];
            LOD7_2.Text = defLOD2[7];
            LOD8_1.Text = defLOD1[8];
            LOD8_2.Text = defLOD2[8];
            LOD9_1.Text = defLOD1[9];
            LOD9_2.Text = defLOD2[9];
            LOD10_1.Text = defLOD1[10];
            LOD10_2.Text = defLOD2[10];
            LOD11_1.Text = defLOD1[11];
            LOD11_2.Text = defLOD2[11];
            LOD12_1.Text = defLOD1[12];
            LOD12_2.Text = defLOD2[12];
            LOD13_1.Text = defLOD1[13];
            LOD13_2.Text = defLOD2[13];
            LOD14_1.Text = defLOD1[14];
            LOD14_2.Text = defLOD2[14];
            LOD15_1.Text = defLOD1[15];
            LOD15_2.Text = defLOD2[15];

            // Writing LS0 to LS7 restores LS0 and LS4 to LS7, which are the status labels that
            // SetLabelsSSC replaces.
            LS0.Text = defLS[0];
            LS1.Text = defLS[1];
            LS2.Text = defLS[2];
            LS3.Text = defLS[3];
            LS4.Text = defLS[4];
            LS5.Text = defLS[5];
            LS6.Text = defLS[6];
            LS7.Text = defLS[7];

            // The four group titles are the other texts that SetLabelsSSC changes. Resetting them
            // here lets a board without "SSC" in its name drop the SSC titles.
            DescOUT.Text = defDescOUT;
            DescOD.Text = defDescOD;
            DescIN.Text = defDescIN;
            DescS.Text = defDescS;
        }


        /// <summary>
        /// Overwrites only the four descriptions, all 16 open-drain label pairs, LS0 and LS4 to
        /// LS7. The LOUT labels and LS1 to LS3 keep their previous text, so after SetDefaultLabels
        /// they still show the default names.
        /// </summary>
        void SetLabelsSSC()
        {
            // These four titles replace defDescOUT, defDescOD, defDescIN and defDescS until
            // SetDefaultLabels runs again.
            DescOUT.Text = "ISO-OUT iCON";
            DescOD.Text = "CSM CONTROL";
            DescIN.Text = "ISO-IN iCON";
            DescS.Text = "Status CSM/XMB";

            // Channels 0 to 3 show a name over "OFF". Channels 4 to 15 show a name over a second
            // line that begins with the "_\_" text.
            LOD0_1.Text = "24V-SYS";
            LOD0_2.Text = "OFF";

            LOD1_1.Text = "VF1-SYS";
            LOD1_2.Text = "OFF";

            LOD2_1.Text = "VF2-SYS";
            LOD2_2.Text = "OFF";

            LOD3_1.Text = "VF3-SYS";
            LOD3_2.Text = "OFF";

            LOD4_1.Text = "GND";
            // The C# literal "_\\_" displays as "_\_".
            LOD4_2.Text = "_\\_ GND-NO";

            LOD5_1.Text = "HP1-IN";
            LOD5_2.Text = "_\\_ HP1";

            LOD6_1.Text = "HP2-IN";
            LOD6_2.Text = "_\\_ HP2";

            LOD7_1.Text = "HP3-IN";
            LOD7_2.Text = "_\\_ HP3";

            LOD8_1.Text = "HP4-IN";
            LOD8_2.Text = "_\\_ HP4";

            LOD9_1.Text = "HP5-IN";
            LOD9_2.Text = "_\\_ HP5";

            LOD10_1.Text = "HP6-IN";
            LOD10_2.Text = "_\\_ HP6";

            LOD11_1.Text = "HP7-IN";
            LOD11_2.Text = "_\\_ HP7";

            LOD12_1.Text = "HP8-IN";
            LOD12_2.Text = "_\\_ HP8";

            // Channels 13 to 15 repeat the first-line texts of channels 1 to 3 and differ only on
            // the second line.
            LOD13_1.Text = "VF1-SYS";
            LOD13_2.Text = "_\\_ VF1";

            LOD14_1.Text = "VF2-SYS";
            LOD14_2.Text = "_\\_ VF2";

            LOD15_1.Text = "VF3-SYS";
            LOD15_2.Text = "_\\_ VF3";

            LS0.Text = "ATX_PGD";

            LS4.Text = " +5V SYS";
            LS5.Text = "+12V SYS";
            LS6.Text = "+24V SYS";
            LS7.Text = "-12V SYS";
        }
        /// <summary>
        /// Only the output switches, the two all-off buttons and the XMB controls change. The IN, S
        /// and T boxes are not touched.
        /// </summary>
        void EnableButtons(bool Enable)
        {
            // Disabling only blocks user clicks. Code such as SetCheckStateOUT can still change a
            // disabled box.
            OUT0.Enabled = Enable;
            OUT1.Enabled = Enable;
            OUT2.Enabled = Enable;
            OUT3.Enabled = Enable;
            OUT4.Enabled = Enable;
            OUT5.Enabled = Enable;
            OUT6.Enabled = Enable;
            OUT7.Enabled = Enable;
            OUT8.Enabled = Enable;
            OUT9.Enabled = Enable;
            OUT10.Enabled = Enable;
            OUT11.Enabled = Enable;
            OUT12.Enabled = Enable;
            OUT13.Enabled = Enable;
            OUT14.Enabled = Enable;
            OUT15.Enabled = Enable;

            OD0.Enabled = Enable;
            OD1.Enabled = Enable;
            OD2.Enabled = Enable;
            OD3.Enabled = Enable;
            OD4.Enabled = Enable;
            OD5.Enabled = Enable;
            OD6.Enabled = Enable;
            OD7.Enabled = Enable;
            OD8.Enabled = Enable;
            OD9.Enabled = Enable;
            OD10.Enabled = Enable;
            OD11.Enabled = Enable;
            OD12.Enabled = Enable;
            OD13.Enabled = Enable;
            OD14.Enabled = Enable;
            OD15.Enabled = Enable;

            // XMBSlotNr, XMBRegNr, XMBValue and XMBBoardSelection are not in this list, so they
            // stay usable while the buttons that act on them are locked.
            OUTOff.Enabled = Enable;
            ODOff.Enabled = Enable;
            XMBScan.Enabled = Enable;
            XMBRead.Enabled = Enable;
            XMBWrite.Enabled = Enable;
            XMBReadSPI.Enabled = Enable;
            XMBWriteSPI.Enabled = Enable;
            XMBSPImode.Enabled = Enable;
        }

        /// <summary>
        /// Parses plain decimal digits, or hex digits after a leading 'x' or 'X'. A "0x" prefix
        /// takes the decimal path and returns false at the 'x'. Decimal digits beyond the uint range
        /// return false with *value 0. *value is zeroed before any check, so an empty string leaves
        /// it 0 and leaves *hex unwritten.
        /// </summary>
        unsafe bool ConvStringToUInt32(string Text, uint* value, bool* hex)
        {
            // The length becomes the unsigned bound for both loops below.
            uint Num = (uint)Text.Length;
            *value = 0;
            if (Num == 0)
            {
                return false;
            }
            // Only the first character picks the path. "12" takes the decimal path, while "x12"
            // and "X12" take the hex path.
            if ((Text[0] != 'x') && (Text[0] != 'X'))
            {
                *hex = false;
                // Only characters that pass char.IsDigit get through. A sign, a space or a
                // separator gives false even where uint.TryParse alone would accept it, so "+5"
                // and " 5" both fail. char.IsDigit also passes Unicode digits other than 0 to 9,
                // and the parse below then returns false with *value 0.
                for (uint index = 0; index < Num; index++)
                {
                    if (!char.IsDigit(Text[(int)index]))
                    {
                        return false;
                    }
                }
                // The largest accepted text is "4294967295". One more digit value fails the parse.
                return uint.TryParse(Text, out *value);
            }

            *hex = true;
            // Worked example: "x1A" gives 0*16+1 = 1, then 1*16+10 = 26. A lone "x" skips the loop
            // and returns true with value 0. A bad hex digit returns false with the digits read so
            // far still in *value.
            for (uint index = 1; index < Num; index++)
            {
                // The value is multiplied by 16 before the digit is checked. So "x1G" returns
                // false with 0x10 in *value. Unless overflow checking is switched on for the
                // build, a ninth digit pushes the top one out: "x123456789" gives 0x23456789.
                char digit = Text[(int)index];
                *value = *value * 0x10;
                // Each range maps a character to its digit value: '7' gives 7, 'c' gives 12 and
                // 'C' gives 12.
                if ((digit >= '0') && (digit <= '9'))
                {
                    *value = *value + (uint)(digit - '0');
                }
                else if ((digit >= 'a') && (digit <= 'f'))
                {
                    *value = *value + (uint)(digit - 'a' + 10);
                }
                else if ((digit >= 'A') && (digit <= 'F'))
                {
                    *value = *value + (uint)(digit - 'A' + 10);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Bit n of the register sets box INn, so 0x0005 checks IN0 and IN2 and clears the other
        /// fourteen. Every box is written, so 0 clears all. Bits above 0x8000 are ignored.
        /// </summary>
        void SetCheckStateIN(uint ISOInReg)
        {
            // The masks are the powers of two from 1 to 0x8000, one per box. The sixteen tests do
            // not depend on each other.
            if ((ISOInReg & 1) != 0)
            {
                IN0.CheckState = CheckState.Checked;
            }
            else
            {
                IN0.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 2) != 0)
            {
                IN1.CheckState = CheckState.Checked;
            }
            else
            {
                IN1.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 4) != 0)
            {
                IN2.CheckState = CheckState.Checked;
            }
            else
            {
                IN2.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 8) != 0)
            {
                IN3.CheckState = CheckState.Checked;
            }
            else
            {
                IN3.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x10) != 0)
            {
                IN4.CheckState = CheckState.Checked;
            }
            else
            {
                IN4.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x20) != 0)
            {
                IN5.CheckState = CheckState.Checked;
            }
            else
            {
                IN5.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x40) != 0)
            {
                IN6.CheckState = CheckState.Checked;
            }
            else
            {
                IN6.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x80) != 0)
            {
                IN7.CheckState = CheckState.Checked;
            }
            else
            {
                IN7.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x100) != 0)
            {
                IN8.CheckState = CheckState.Checked;
            }
            else
            {
                IN8.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x200) != 0)
            {
                IN9.CheckState = CheckState.Checked;
            }
            else
            {
                IN9.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x400) != 0)
            {
                IN10.CheckState = CheckState.Checked;
            }
            else
            {
                IN10.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x800) != 0)
            {
                IN11.CheckState = CheckState.Checked;
            }
            else
            {
                IN11.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x1000) != 0)
            {
                IN12.CheckState = CheckState.Checked;
            }
            else
            {
                IN12.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x2000) != 0)
            {
                IN13.CheckState = CheckState.Checked;
            }
            else
            {
                IN13.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x4000) != 0)
            {
                IN14.CheckState = CheckState.Checked;
            }
            else
            {
                IN14.CheckState = CheckState.Unchecked;
            }

            if ((ISOInReg & 0x8000) != 0)
            {
                IN15.CheckState = CheckState.Checked;
            }
            else
            {
                IN15.CheckState = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Bit n sets OUTn, so 0x8001 checks OUT0 and OUT15 only. Bits above 0x8000 are ignored.
        /// </summary>
        void SetCheckStateOUT(uint ISOOutReg)
        {
            // A box that already has the requested state raises no change event. Only the boxes
            // that actually flip can start a handler attached to their CheckedChanged.
            if ((ISOOutReg & 1) != 0)
            {
                OUT0.CheckState = CheckState.Checked;
            }
            else
            {
                OUT0.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 2) != 0)
            {
                OUT1.CheckState = CheckState.Checked;
            }
            else
            {
                OUT1.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 4) != 0)
            {
                OUT2.CheckState = CheckState.Checked;
            }
            else
            {
                OUT2.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 8) != 0)
            {
                OUT3.CheckState = CheckState.Checked;
            }
            else
            {
                OUT3.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x10) != 0)
            {
                OUT4.CheckState = CheckState.Checked;
            }
            else
            {
                OUT4.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x20) != 0)
            {
                OUT5.CheckState = CheckState.Checked;
            }
            else
            {
                OUT5.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x40) != 0)
            {
                OUT6.CheckState = CheckState.Checked;
            }
            else
            {
                OUT6.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x80) != 0)
            {
                OUT7.CheckState = CheckState.Checked;
            }
            else
            {
                OUT7.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x100) != 0)
            {
                OUT8.CheckState = CheckState.Checked;
            }
            else
            {
                OUT8.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x200) != 0)
            {
                OUT9.CheckState = CheckState.Checked;
            }
            else
            {
                OUT9.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x400) != 0)
            {
                OUT10.CheckState = CheckState.Checked;
            }
            else
            {
                OUT10.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x800) != 0)
            {
                OUT11.CheckState = CheckState.Checked;
            }
            else
            {
                OUT11.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x1000) != 0)
            {
                OUT12.CheckState = CheckState.Checked;
            }
            else
            {
                OUT12.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x2000) != 0)
            {
                OUT13.CheckState = CheckState.Checked;
            }
            else
            {
                OUT13.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x4000) != 0)
            {
                OUT14.CheckState = CheckState.Checked;
            }
            else
            {
                OUT14.CheckState = CheckState.Unchecked;
            }

            if ((ISOOutReg & 0x8000) != 0)
            {
                OUT15.CheckState = CheckState.Checked;
            }
            else
            {
                OUT15.CheckState = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Bit n sets ODn. Every box is written, so 0 clears all sixteen.
        /// </summary>
        void SetCheckStateOD(uint ODReg)
        {
            // OpenDriver_Click calls this with the value read from UCM_GetOpenDrainOUT, and
            // OD_OFF_Click calls it with 0 after a successful write.
            if ((ODReg & 1) != 0)
            {
                OD0.CheckState = CheckState.Checked;
            }
            else
            {
                OD0.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 2) != 0)
            {
                OD1.CheckState = CheckState.Checked;
            }
            else
            {
                OD1.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 4) != 0)
            {
                OD2.CheckState = CheckState.Checked;
            }
            else
            {
                OD2.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 8) != 0)
            {
                OD3.CheckState = CheckState.Checked;
            }
            else
            {
                OD3.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x10) != 0)
            {
                OD4.CheckState = CheckState.Checked;
            }
            else
            {
                OD4.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x20) != 0)
            {
                OD5.CheckState = CheckState.Checked;
            }
            else
            {
                OD5.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x40) != 0)
            {
                OD6.CheckState = CheckState.Checked;
            }
            else
            {
                OD6.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x80) != 0)
            {
                OD7.CheckState = CheckState.Checked;
            }
            else
            {
                OD7.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x100) != 0)
            {
                OD8.CheckState = CheckState.Checked;
            }
            else
            {
                OD8.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x200) != 0)
            {
                OD9.CheckState = CheckState.Checked;
            }
            else
            {
                OD9.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x400) != 0)
            {
                OD10.CheckState = CheckState.Checked;
            }
            else
            {
                OD10.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x800) != 0)
            {
                OD11.CheckState = CheckState.Checked;
            }
            else
            {
                OD11.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x1000) != 0)
            {
                OD12.CheckState = CheckState.Checked;
            }
            else
            {
                OD12.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x2000) != 0)
            {
                OD13.CheckState = CheckState.Checked;
            }
            else
            {
                OD13.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x4000) != 0)
            {
                OD14.CheckState = CheckState.Checked;
            }
            else
            {
                OD14.CheckState = CheckState.Unchecked;
            }

            if ((ODReg & 0x8000) != 0)
            {
                OD15.CheckState = CheckState.Checked;
            }
            else
            {
                OD15.CheckState = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Only the low eight bits are shown: 0x81 checks S0 and S7, and bits from 0x100 up are
        /// ignored.
        /// </summary>
        void SetCheckStateSTAT(uint STATReg)
        {
            // The timer calls this on every tick after a successful read. BoardSelectionChanged
            // calls it with 0.
            if ((STATReg & 1) != 0)
            {
                S0.CheckState = CheckState.Checked;
            }
            else
            {
                S0.CheckState = CheckState.Unchecked;
            }

            if ((STATReg & 2) != 0)
            {
                S1.CheckState = CheckState.Checked;
            }
            else
            {
                S1.CheckState = CheckState.Unchecked;
            }

            if ((STATReg & 4) != 0)
            {
                S2.CheckState = CheckState.Checked;
            }
            else
            {
                S2.CheckState = CheckState.Unchecked;
            }

            if ((STATReg & 8) != 0)
            {
                S3.CheckState = CheckState.Checked;
            }
            else
            {
                S3.CheckState = CheckState.Unchecked;
            }

            if ((STATReg & 0x10) != 0)
            {
                S4.CheckState = CheckState.Checked;
            }
            else
            {
                S4.CheckState = CheckState.Unchecked;
            }

            if ((STATReg & 0x20) != 0)
            {
                S5.CheckState = CheckState.Checked;
            }
            else
            {
                S5.CheckState = CheckState.Unchecked;
            }

            if ((STATReg & 0x40) != 0)
            {
                S6.CheckState = CheckState.Checked;
            }
            else
            {
                S6.CheckState = CheckState.Unchecked;
            }

            if ((STATReg & 0x80) != 0)
            {
                S7.CheckState = CheckState.Checked;
            }
            else
            {
                S7.CheckState = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Only the low eight bits are shown: 0x0F checks T0 to T3 and clears T4 to T7.
        /// </summary>
        void SetCheckStateTTL(uint TTLReg)
        {
            // The timer and BoardSelectionChanged are the only callers here. One passes the polled
            // TTL register and the other passes 0.
            if ((TTLReg & 1) != 0)
            {
                T0.CheckState = CheckState.Checked;
            }
            else
            {
                T0.CheckState = CheckState.Unchecked;
            }

            if ((TTLReg & 2) != 0)
            {
                T1.CheckState = CheckState.Checked;
            }
            else
            {
                T1.CheckState = CheckState.Unchecked;
            }

            if ((TTLReg & 4) != 0)
            {
                T2.CheckState = CheckState.Checked;
            }
            else
            {
                T2.CheckState = CheckState.Unchecked;
            }

            if ((TTLReg & 8) != 0)
            {
                T3.CheckState = CheckState.Checked;
            }
            else
            {
                T3.CheckState = CheckState.Unchecked;
            }

            if ((TTLReg & 0x10) != 0)
            {
                T4.CheckState = CheckState.Checked;
            }
            else
            {
                T4.CheckState = CheckState.Unchecked;
            }

            if ((TTLReg & 0x20) != 0)
            {
                T5.CheckState = CheckState.Checked;
            }
            else
            {
                T5.CheckState = CheckState.Unchecked;
            }

            if ((TTLReg & 0x40) != 0)
            {
                T6.CheckState = CheckState.Checked;
            }
            else
            {
                T6.CheckState = CheckState.Unchecked;
            }

            if ((TTLReg & 0x80) != 0)
            {
                T7.CheckState = CheckState.Checked;
            }
            else
            {
                T7.CheckState = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Returns true for a failure code, so each caller takes its error path inside the if.
        /// </summary>
        unsafe bool UCMStatusNOK(uint Status)
        {
            // Zero means success and leaves the status text and colour untouched, so the function
            // name the caller wrote stays visible. Any other code replaces it with the device
            // message and turns the strip Tomato.
            if (Status != 0)
            {
                // The text returned for the code is copied into a managed string up to its
                // terminating zero.
                toolStripStatusLabel1.Text = new string(Module1.UCM_StatusToMSG((int)Status));
                // The strip stays Tomato until a successful ScanForDevices or OpenDriver_Click
                // sets defBackColorStatusStrip again.
                statusStrip.BackColor = Color.Tomato;
                return true;
            }
            return false;
        }
        /// <summary>
        /// With no open handle, the click does nothing and the boxes keep their marks.
        /// </summary>
        void OUT_OFF_Click(object sender, EventArgs e)
        {
            if (Module1.UCMhandle != 0)
            {
                toolStripStatusLabel1.Text = "UCM_SetIsolatedOUT()";
                // 65535 covers all 16 channels. The boxes are cleared only after the device
                // accepted the write, so on failure they keep their marks.
                if (UCMStatusNOK((uint)Module1.UCM_SetIsolatedOUT(Module1.UCMhandle, 65535U, 0U)))
                {
                    // This also disables OUTOff itself, so it cannot be clicked again until a
                    // board is reopened.
                    EnableButtons(false);
                }
                else
                {
                    // Boxes that change here can raise OUT_CheckedChanged, which finds the handle
                    // still open and sends each of those channels again with 0.
                    SetCheckStateOUT(0);
                }
            }
        }

        /// <summary>
        /// Works the same as OUT_OFF_Click, but on the open-drain bank.
        /// </summary>
        void OD_OFF_Click(object sender, EventArgs e)
        {
            if (Module1.UCMhandle != 0)
            {
                toolStripStatusLabel1.Text = "UCM_SetOpenDrainOUT()";
                // 65535 covers all 16 open-drain channels. The boxes are cleared only after the
                // write succeeded.
                if (UCMStatusNOK((uint)Module1.UCM_SetOpenDrainOUT(Module1.UCMhandle, 65535U, 0U)))
                {
                    EnableButtons(false);
                }
                else
                {
                    // Boxes that were checked flip here and can raise OD_CheckedChanged, which
                    // sends their bit with 0 again.
                    SetCheckStateOD(0);
                }
            }
        }

        void OUT_CheckedChanged(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if this handler is attached to a control that
            // is not a CheckBox.
            CheckBox checkBox = (CheckBox)sender;

            // Tag holds the channel index 0 to 15, so Tag 5 gives mask 0x20. The conversion runs
            // before the handle check, so a Tag that Convert.ToUInt32 cannot read throws even with
            // no board open. A null Tag converts to 0 and selects channel 0.
            uint Bitmask = 1U << (int)Convert.ToUInt32(checkBox.Tag);

            // C# takes the shift count modulo 32, so Tag 32 gives mask 1 like Tag 0, and Tag 16
            // gives 0x10000, above the sixteen channels. Returning when the handle is 0 lets code
            // clear the boxes with no board open without sending anything.
            if (Module1.UCMhandle == 0)
            {
                return;
            }

            // On success this name stays in the status strip. On failure UCMStatusNOK overwrites
            // it.
            toolStripStatusLabel1.Text = "UCM_SetIsolatedOUT()";

            if (checkBox.CheckState == CheckState.Checked)
            {
                // The second argument names the channel. The third is 65535 here and 0 in the
                // Unchecked branch, the same pair OUT_OFF_Click uses with all 16 bits.
                if (UCMStatusNOK((uint)Module1.UCM_SetIsolatedOUT(Module1.UCMhandle, Bitmask, 65535U)))
                {
                    // After a device error all output and XMB controls are locked. The box keeps
                    // the state the user gave it, and its hover colours stay as they were.
                    EnableButtons(false);
                    return;
                }
                else
                {
                    // Hover and press colours change only after the device accepted the write, so
                    // they follow the last accepted state of this channel.
                    checkBox.FlatAppearance.MouseDownBackColor = Color.CornflowerBlue;
                    checkBox.FlatAppearance.MouseOverBackColor = Color.CornflowerBlue;
                }
            }

            // Checked and Unchecked are tested separately, so an Indeterminate box sends nothing
            // to the device.
            if (checkBox.CheckState == CheckState.Unchecked)
            {
                // Example: unchecking the box with Tag 2 sends UCM_SetIsolatedOUT(handle, 0x4, 0).
                if (UCMStatusNOK((uint)Module1.UCM_SetIsolatedOUT(Module1.UCMhandle, Bitmask, 0U)))
                {
                    EnableButtons(false);
                    return;
                }
                else
                {
                    // White marks the channel as off, undoing the CornflowerBlue set in the
                    // Checked branch.
                    checkBox.FlatAppearance.MouseDownBackColor = Color.White;
                    checkBox.FlatAppearance.MouseOverBackColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Mirrors OUT_CheckedChanged, but sends UCM_SetOpenDrainOUT for the OD boxes.
        /// </summary>
        private void OD_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;

            // Same Tag-to-bit rule as OUT_CheckedChanged: Tag 3 gives 0x8, and a Tag that cannot
            // be converted throws before the handle check.
            uint Bitmask = 1U << (int)Convert.ToUInt32(checkBox.Tag);

            // This handle check keeps box changes from BoardSelectionChanged or SetCheckStateOD
            // away from a closed board.
            if (Module1.UCMhandle == 0)
            {
                return;
            }

            toolStripStatusLabel1.Text = "UCM_SetOpenDrainOUT()";

            if (checkBox.CheckState == CheckState.Checked)
            {
                // Example: checking the box with Tag 3 sends UCM_SetOpenDrainOUT(handle, 0x8,
                // 65535).
                if (UCMStatusNOK((uint)Module1.UCM_SetOpenDrainOUT(Module1.UCMhandle, Bitmask, 65535U)))
                {
                    EnableButtons(false);
                    return;
                }
                else
                {
                    checkBox.FlatAppearance.MouseDownBackColor = Color.CornflowerBlue;
                    checkBox.FlatAppearance.MouseOverBackColor = Color.CornflowerBlue;
                }
            }

            // As in OUT_CheckedChanged, an Indeterminate box matches neither branch and writes
            // nothing.
            if (checkBox.CheckState == CheckState.Unchecked)
            {
                // Failing this write locks the controls but leaves the box unchecked, so the box
                // and the device can differ.
                if (UCMStatusNOK((uint)Module1.UCM_SetOpenDrainOUT(Module1.UCMhandle, Bitmask, 0U)))
                {
                    EnableButtons(false);
                    return;
                }
                else
                {
                    // The colours change only after the device accepted the off state.
                    checkBox.FlatAppearance.MouseDownBackColor = Color.White;
                    checkBox.FlatAppearance.MouseOverBackColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Starts the scan countdown once, when the panel is shown.
        /// </summary>
        void DialogShownEvent(object sender, EventArgs e)
        {
            // Only the -99 value is replaced; any other count is left as it is.
            if (ScanCounter == -99)
            {
                ScanCounter = 10;
            }
        }

        /// <summary>
        /// Scans at once and does not touch ScanCounter. A countdown that is still running will
        /// therefore scan again when it reaches zero.
        /// </summary>
        void ReScan_Click(object sender, EventArgs e)
        {
            ScanForDevices();
        }

        /// <summary>
        /// Clicking the value field clears the Tomato or LightGreen mark that XMBAccess left on it.
        /// </summary>
        void XMBValue_Click(object sender, EventArgs e)
        {
            XMBValue.BackColor = defBackColorXMBValue;
        }

        void BoardSelectionChanged(object sender, EventArgs e)
        {
            // Only a positive handle is closed and reset. With no board open, a selection change
            // leaves labels and boxes as they are.
            if (Module1.UCMhandle > 0)
            {
                // The status returned by UCM_Close is not checked, so the reset below always
                // follows.
                Module1.UCM_Close(Module1.UCMhandle);
                // The handle is zeroed before the boxes are cleared. If clearing raises
                // OUT_CheckedChanged or OD_CheckedChanged, they stop at their handle check and
                // never reach the closed device.
                Module1.UCMhandle = 0;
                // Locking the controls first keeps the user from sending anything while the boxes
                // are cleared.
                EnableButtons(false);
                SetCheckStateOUT(0);
                SetCheckStateOD(0);
                // The IN boxes are not cleared here, so they keep the last values the timer
                // polled.
                SetCheckStateSTAT(0);
                SetCheckStateTTL(0);
                // Restores any labels SetLabelsSSC replaced.
                SetDefaultLabels();
                // The XMB list was filled through the closed handle, so it is emptied and XMBScan
                // must run again.
                XMBBoardSelection.Items.Clear();
                BoardInfo.BackColor = defBackColorBoardSelection;
            }
        }

        /// <summary>
        /// Fills the UCM block from the driver and lists each board by its name, in the block's
        /// order, so BoardSelection's index is the board's index for UCM_Open.
        /// </summary>
        unsafe void ScanForDevices()
        {
            // Found receives the number of boards the driver wrote into UCM.
            int Found;
            toolStripStatusLabel1.Text = "UCM_ScanDevices()";
            // The UCM block holds 8 entries.
            if (UCMStatusNOK((uint)Module1.UCM_ScanDevices(UCM, 8, &Found)))
            {
                // On failure, the board list keeps its earlier entries and the strip stays Tomato.
                return;
            }
            // The list is cleared first, so repeated scans do not add the same boards twice.
            BoardSelection.Items.Clear();
            for (int index = 0; index < Found; index++)
            {
                // Each board name is copied up to its terminating zero.
                BoardSelection.Items.Add(new string(UCM[index].Name));
            }
            // A good scan resets the strip colour and the title. This removes the board name that
            // OpenDriver_Click appended.
            statusStrip.BackColor = defBackColorStatusStrip;
            Text = defPanelTitle;
        }

        /// <summary>
        /// Runs even when no board is open, so the scan countdown keeps running.
        /// </summary>
        unsafe void timer1_Tick(object sender, EventArgs e)
        {
            // DialogShownEvent sets ScanCounter to 10, so the first scan runs on the tenth tick
            // after the panel shows; at 0 and below nothing is counted.
            if (ScanCounter > 0)
            {
                ScanCounter--;
                if (ScanCounter == 0)
                {
                    ScanForDevices();
                }
            }

            // With no open board, only the countdown above runs.
            if (Module1.UCMhandle == 0)
            {
                return;
            }

            uint ISOInReg, STATReg, TTLReg;
            // The status strip is not set to a function name before these reads. With ||, the
            // first failing read stops the rest and its message is the one shown, and none of the
            // three box groups is updated.
            if (UCMStatusNOK((uint)Module1.UCM_GetIsolatedIN(Module1.UCMhandle, &ISOInReg))
                || UCMStatusNOK((uint)Module1.UCM_GetStatus(Module1.UCMhandle, &STATReg))
                || UCMStatusNOK((uint)Module1.UCM_GetTTL(Module1.UCMhandle, &TTLReg)))
            {
                // A failed poll locks the controls, but the timer keeps calling these reads on
                // later ticks while the handle stays nonzero.
                EnableButtons(false);
                return;
            }
            // The boxes are written only after all three reads succeed, so the IN, S and T boxes
            // always show values from the same tick.
            SetCheckStateIN(ISOInReg);
            SetCheckStateSTAT(STATReg);
            SetCheckStateTTL(TTLReg);
        }

        unsafe void OpenDriver_Click(object sender, EventArgs e)
        {
            int Handle;
            // The index is stored before the open, so it keeps the new selection even when
            // UCM_Open fails.
            Module1.UCMSelected = BoardSelection.SelectedIndex;
            toolStripStatusLabel1.Text = "UCM_Open()";
            // The driver refuses an index that is no board, -1 (nothing selected) included.
            if (UCMStatusNOK((uint)Module1.UCM_Open(Module1.UCMSelected, &Handle)))
            {
                return;
            }
            // The handle is stored only after a successful open, so the handlers' zero checks
            // still block output while opening fails.
            Module1.UCMhandle = Handle;

            // The index into UCM is the same one passed to UCM_Open, matching the list order that
            // ScanForDevices built.
            ST_UCMInfo* Board = &UCM[Module1.UCMSelected];
            string Name = new string(Board->Name);
            // string.Contains is ordinal and case-sensitive here, so only the exact capital
            // letters "SSC" pick the SSC labels.
            if (Name.Contains("SSC"))
            {
                SetLabelsSSC();
            }
            else
            {
                // Resets the labels in case the previous board had "SSC" in its name.
                SetDefaultLabels();
            }
            // Version is printed in hex. Slot 2, name "ABC", serial 1234 and version 26 give "#2
            // ABC  S/N 1234  V1A".
            BoardInfo.Text = string.Format("#{0} {1}  S/N {2}  V{3:X}", Board->Slot, Name, Board->Serial, Board->Version);
            BoardInfo.BackColor = Color.LightGreen;
            Text = defPanelTitle + " - " + Name;
            statusStrip.BackColor = defBackColorStatusStrip;
            // Controls are enabled before the reset or the read-back, so a failure in either one
            // locks them again.
            EnableButtons(true);

            if (CHECKResetAfterOpen.Checked)
            {
                // If OUT_OFF_Click fails, OD_OFF_Click still runs, because the handle stays
                // nonzero. No read-back follows, so a box changes only if its all-off write
                // succeeds.
                OUT_OFF_Click(sender, e);
                OD_OFF_Click(sender, e);
                return;
            }

            uint ISOOutReg, ODReg;
            // The strip keeps this name during the open-drain read as well, so on success it shows
            // "UCM_GetIsolatedOUT()".
            toolStripStatusLabel1.Text = "UCM_GetIsolatedOUT()";
            if (UCMStatusNOK((uint)Module1.UCM_GetIsolatedOUT(Module1.UCMhandle, &ISOOutReg))
                || UCMStatusNOK((uint)Module1.UCM_GetOpenDrainOUT(Module1.UCMhandle, &ODReg)))
            {
                EnableButtons(false);
                return;
            }
            // This copies the device state into the boxes. Any box that flips can raise its
            // CheckedChanged handler, which sends that same state back to the open board.
            SetCheckStateOUT(ISOOutReg);
            SetCheckStateOD(ODReg);
        }

        /// <summary>
        /// Lists the modules behind the open board. The list is cleared only after a successful
        /// scan, so on failure it keeps its earlier entries.
        /// </summary>
        unsafe void XMBScan_Click(object sender, EventArgs e)
        {
            int Found;
            toolStripStatusLabel1.Text = "UCM_XMBScan()";
            // The XMBDevice block holds 20 entries.
            if (UCMStatusNOK((uint)Module1.UCM_XMBScan(Module1.UCMhandle, XMBDevice, 20, &Found)))
            {
                EnableButtons(false);
                return;
            }
            XMBBoardSelection.Items.Clear();
            for (int index = 0; index < Found; index++)
            {
                // Each entry reads like "Slot 3: NAME", in the order the driver filled XMBDevice.
                XMBBoardSelection.Items.Add("Slot " + XMBDevice[index].Slot + ": " + new string(XMBDevice[index].Name));
            }
        }

        /// <summary>
        /// The four XMB buttons share XMBAccess and differ only in the Write and SPI flags they
        /// pass.
        /// </summary>
        void XMBRead_Click(object sender, EventArgs e)
        {
            XMBAccess(false, false);
        }

        void XMBWrite_Click(object sender, EventArgs e)
        {
            XMBAccess(true, false);
        }

        void XMBReadSPI_Click(object sender, EventArgs e)
        {
            XMBAccess(false, true);
        }

        void XMBWriteSPI_Click(object sender, EventArgs e)
        {
            XMBAccess(true, true);
        }

        /// <summary>
        /// Reads or writes register XMBRegNr of the module in slot XMBSlotNr, an SPI register in
        /// the mode selected in XMBSPImode where SPI is set. A field that ConvStringToUInt32
        /// refuses sends nothing; a read shows the value in hex, with the x it reads back.
        /// </summary>
        unsafe void XMBAccess(bool Write, bool SPI)
        {
            // Value starts at 0 and is overwritten on a read or by the parsed field on a write.
            uint Slot, Reg, Value = 0;
            // hex only receives output. Each parse overwrites it, and nothing reads it afterwards.
            bool hex;
            // Slot and register take decimal or x-prefixed hex, so "16" and "x10" both give 16. A
            // rejected field returns silently and does not change any colour.
            if (!ConvStringToUInt32(XMBSlotNr.Text, &Slot, &hex) || !ConvStringToUInt32(XMBRegNr.Text, &Reg, &hex))
            {
                return;
            }
            // XMBValue is parsed only for writes. A read ignores its current text and replaces it.
            if (Write && !ConvStringToUInt32(XMBValue.Text, &Value, &hex))
            {
                XMBValue.BackColor = Color.Tomato;
                return;
            }

            int Status;
            // SelectedIndex is -1 when no mode is chosen, and the cast then gives 0xFFFFFFFF
            // unless overflow checking is switched on. The mode is read for every access but
            // passed only to the two SPI calls.
            uint Mode = (uint)XMBSPImode.SelectedIndex;
            if (SPI)
            {
                toolStripStatusLabel1.Text = Write ? "UCM_XMBWriteSPI()" : "UCM_XMBReadSPI()";
                Status = Write ? Module1.UCM_XMBWriteSPI(Module1.UCMhandle, Slot, Reg, Mode, Value)
                               : Module1.UCM_XMBReadSPI(Module1.UCMhandle, Slot, Reg, Mode, &Value);
            }
            else
            {
                toolStripStatusLabel1.Text = Write ? "UCM_XMBWrite()" : "UCM_XMBRead()";
                Status = Write ? Module1.UCM_XMBWrite(Module1.UCMhandle, Slot, Reg, Value)
                               : Module1.UCM_XMBRead(Module1.UCMhandle, Slot, Reg, &Value);
            }
            // A failed access locks the controls and leaves XMBValue's colour and text unchanged.
            if (UCMStatusNOK((uint)Status))
            {
                EnableButtons(false);
                return;
            }
            if (!Write)
            {
                // A read of 255 shows "xFF", which ConvStringToUInt32 reads back as 255. A write
                // right after a read therefore sends the same value.
                XMBValue.Text = "x" + Value.ToString("X");
            }
            // Green marks any successful read or write until XMBValue_Click restores the default
            // colour.
            XMBValue.BackColor = Color.LightGreen;
        }
    }
}
