using System;
using Tests.Transports;
using VELROVIO;
using Xunit;

namespace Tests.AW
{
    /// <summary>
    /// AW_Adapter on the device stand-in's receiver UART (ttyDongle), linked to its headset.
    /// </summary>
    public class AwAdapterTests
    {
        [Fact]
        public void AdapterReachesHeadsetAndDongleAndKeepsTheLink()
        {
            var ad = new AW_Adapter();
            ad.open(Stub.Tty("Dongle"));
            try
            {
                Assert.Equal("66:55:44:33:22:11", ad.AW_READ_BD_ADDRESS(true));
                Assert.Equal(AW_Adapter.UART_Mode.Remote, ad.AW_GET_REMOTE_MODE());
                Assert.Equal("06:05:04:03:02:01", ad.AW_READ_BD_ADDRESS(false));
                Assert.Equal(AW_Adapter.UART_Mode.Local, ad.AW_GET_REMOTE_MODE());

                ad.AW_DONGLE_AUDIO_CTRL_SET(DongleAudioCtrl_Commands.USB_ACT_CMD_PAIR);
                ad.AW_MMI_FACTORY_RESET_ALL();
                Assert.Equal(AW_Adapter.UART_Mode.Local, ad.AW_GET_REMOTE_MODE());

                ad.disconnect();
                Assert.Equal(AW_Adapter.UART_Connection_Status.Disconnect, ad.AW_GET_REMOTE_CONNECT_STATUS());
                ad.connect(new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 }, 3000);
                Assert.Equal(AW_Adapter.UART_Connection_Status.Connected, ad.AW_GET_REMOTE_CONNECT_STATUS());
            }
            finally
            {
                ad.close();
            }
        }
    }
}
