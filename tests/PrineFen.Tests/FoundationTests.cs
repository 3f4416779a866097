/*
 * Checks two standalone helpers. RegistersSplitter merges adjacent registers into request groups
 * under a byte limit and cuts an oversized register into parts. AvailabilityChecker decides from a
 * rule text whether a firmware version number is allowed.
 */
using System.Linq;
using PrineFen.ConfigurationFirmwareVersionsComparer;
using PrineFen.Interfaces.Configurations;
using PrineFen.Splitter;
using Xunit;

namespace PrineFen.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void SplitterGroupsAdjacentRegistersUpToTheByteLimitAndCutsALargeOne()
        {
            var infos = new[]
            {
                new RegisterInfo(0, 2, new byte[] { 1, 2 }, ERegisterAccessMode.ReadWrite),
                new RegisterInfo(2, 4, new byte[] { 3, 4, 5, 6 }, ERegisterAccessMode.ReadWrite),
                new RegisterInfo(6, 3, new byte[] { 7, 8, 9 }, ERegisterAccessMode.ReadWrite),
                new RegisterInfo(20, 10, new byte[10], ERegisterAccessMode.ReadWrite),
            }.ToList();

            // With a limit of 8 bytes, the registers at 0 (2 bytes) and 2 (4 bytes) merge into a
            // 6-byte group at 0. Adding the 3 bytes at 6 would make 9, so they start a group of
            // their own. The 10 bytes at 20 exceed the limit and are cut into 8 at 20 and 2 at 28.
            // The groups are sorted by address so the check does not depend on the order the
            // splitter returns them in.
            var groups = RegistersSplitter.SplitRegisters(infos, 8).OrderBy(g => g.Address).ToList();

            Assert.Equal(new[] { (0, 6), (6, 3), (20, 8), (28, 2) }, groups.Select(g => (g.Address, g.Size)));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, groups[0].Content);
            // an odd-size read/write group is padded to whole registers
            Assert.Equal(new byte[] { 7, 8, 9, 0 }, groups[1].Content);
            Assert.All(groups.Skip(2), g => Assert.Equal(2, g.RegisterInfos.Single().AmountSplitParts));
        }

        [Fact]
        public void FirmwareAvailabilityRuleChecksVersionsAndRejectsAWrongText()
        {
            // Every part between the ';' separators must hold: 199 fails gte200 and 300 fails
            // lt300, while 200 and 299 pass both.
            var checker = new AvailabilityChecker("gte200;lt300");

            Assert.False(checker.Check(199));
            Assert.True(checker.Check(200));
            Assert.True(checker.Check(299));
            Assert.False(checker.Check(300));
            Assert.True(new AvailabilityChecker("").Check(1));
            Assert.Throws<System.FormatException>(() => new AvailabilityChecker("gteabc"));

            // a fractional bound reads the same under a comma and a dot culture
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                foreach (var name in new[] { "ru-RU", "en-US", "" })
                {
                    System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
                    // 2.4 and 2.5 fall on either side of the dot-written bound; the comma-written
                    // bound is only shown to parse, since 3 fails lt3 either way.
                    Assert.Equal((false, true, false), (new AvailabilityChecker("gte2.5;lt3").Check(2.4), new AvailabilityChecker("gte2.5;lt3").Check(2.5), new AvailabilityChecker("gte2,5;lt3").Check(3)));
                }
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is put back for whatever runs next
                // on it.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
