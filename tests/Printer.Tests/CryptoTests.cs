using System.Linq;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void ToCode_WritesTheFirst125BitsAsFiveGroupsOfFiveCharactersWithoutLookAlikes()
        {
            var bytes = new byte[16];
            bytes[0] = 0x08;                       // 00001 000...: "2"
            bytes[1] = 0x88;                       // 10001000: bits 5-9 00010 "3", 10-14 00100 "5"
            bytes[15] = 0xFF;                      // the last five bits kept, 11111: "Y"; three are dropped
            Assert.Equal("235ZZ-ZZZZZ-ZZZZZ-ZZZZZ-ZZZZY", Crypto.ToCode(bytes));

            // every five-bit value has its own character, none of them 0, 1, I or O
            var all = Enumerable.Range(0, 32).Select(v => Crypto.ToCode(new byte[] { (byte)(v << 3), 0 }).First());
            Assert.Equal("Z23456789ABCDEFGHJKLMNPQRSTUVWXY", new string(all.ToArray()));
        }
    }
}
