/*
 * Checks the XMB group of the panel: listing the modules behind an open board, reading and writing
 * registers typed in hex or decimal, SPI access per mode, and the handling of refused input and
 * empty slots. Every access fills the slot, register and value boxes and then clicks a button, so
 * the form's own parsing is what gets tested.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UCM_PANEL.Tests
{
    public class XMBTests
    {
        static void Access(Panel panel, string slot, string register, string value, string button)
        {
            panel.Get<TextBox>("XMBSlotNr").Text = slot;
            panel.Get<TextBox>("XMBRegNr").Text = register;
            panel.Get<TextBox>("XMBValue").Text = value;
            panel.Click(button);
        }

        [Fact]
        public void XMBScan_ListsTheModulesBehindTheOpenBoard() => Panel.Run(panel =>
        {
            panel.Open(0);
            panel.Click("XMBScan");
            // Each module is listed as its slot number and name.
            Assert.Equal(new[] { "Slot 0: XMB-DIO", "Slot 3: XMB-ADC" }, panel.Get<ComboBox>("XMBBoardSelection").Items.Cast<string>());
        });

        [Fact]
        public void WrittenRegisters_ReadBackInHex_TypedInHexOrDecimal() => Panel.Run(panel =>
        {
            panel.Open(0);
            TextBox value = panel.Get<TextBox>("XMBValue");
            Color normal = value.BackColor;
            // A leading x marks hex: register x10 is 16, so the read of register 16 returns the
            // written x1a2B, shown as x1A2B.
            Access(panel, "3", "x10", "x1a2B", "XMBWrite");
            Access(panel, "3", "16", "", "XMBRead");
            Assert.Equal("x1A2B", value.Text);
            // A read value stays highlighted until the box is clicked.
            Assert.NotEqual(normal, value.BackColor);
            panel.Click("XMBValue");
            Assert.Equal(normal, value.BackColor);
            // Decimal and hex mix freely: slot x3 is 3, register 255 is xFF and value 4660 is
            // x1234.
            Access(panel, "x3", "255", "4660", "XMBWrite");
            Access(panel, "3", "xFF", "", "XMBRead");
            Assert.Equal("x1234", value.Text);
        });

        [Fact]
        public void SPIRegisters_ReadBackInTheirMode_ApartFromThePlainOnes() => Panel.Run(panel =>
        {
            panel.Open(1);
            ComboBox mode = panel.Get<ComboBox>("XMBSPImode");
            Access(panel, "1", "5", "x11", "XMBWrite");
            mode.SelectedIndex = 2;
            Access(panel, "1", "5", "x55", "XMBWriteSPI");
            mode.SelectedIndex = 1;
            Access(panel, "1", "5", "x66", "XMBWriteSPI");
            mode.SelectedIndex = 2;
            // Each SPI mode keeps its register apart from the plain one: mode 2 reads back x55
            // rather than the later x66 of mode 1, and the plain read still gives x11.
            Access(panel, "1", "5", "", "XMBReadSPI");
            Assert.Equal("x55", panel.Text("XMBValue"));
            Access(panel, "1", "5", "", "XMBRead");
            Assert.Equal("x11", panel.Text("XMBValue"));
        });

        [Fact]
        public void ARefusedField_SendsNothing_AndARefusedValueTurnsTomato() => Panel.Run(panel =>
        {
            panel.Open(0);
            Access(panel, "0", "7", "x7", "XMBWrite");
            // A 0x prefix, an empty value and a number too large are each refused, turning the
            // value box Tomato.
            foreach (string refused in new[] { "0x10", "", "99999999999" })
            {
                Access(panel, "0", "7", refused, "XMBWrite");
                Assert.Equal(Color.Tomato, panel.Get<TextBox>("XMBValue").BackColor);
            }
            // An empty register sends nothing and leaves the call's name in the status; the read
            // of x7 shows that no refused write reached the module.
            Access(panel, "0", "", "x8", "XMBWrite");
            Assert.Equal("UCM_XMBWrite()", panel.Status);
            Access(panel, "0", "7", "", "XMBRead");
            Assert.Equal("x7", panel.Text("XMBValue"));
        });

        [Fact]
        public void AnEmptySlot_ShowsTheDriversMessageOnTomato_AndLocksTheButtons() => Panel.Run(panel =>
        {
            panel.Open(0);
            Access(panel, "1", "0", "", "XMBRead");
            Assert.Equal("UCM: no XMB module in this slot", panel.Status);
            Assert.Equal(Color.Tomato, panel.StatusColor);
            Assert.False(panel.Get<Button>("XMBRead").Enabled);
        });
    }
}
