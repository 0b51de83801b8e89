/*
 * Xunit tests fix which inputs Utility's validators accept and reject for email, password,
 * Aadhaar, PAN, account number and IFSC. They also fix how Utility.GetUserLevel turns match counts
 * into a level. Each test calls a static Utility method with literal inputs, and the tests share
 * no state.
 */
using Xunit;

namespace Rummy.Tests
{
    /// <summary>The checks that registration, KYC and the profile rest on (Utility).</summary>
    public class ValidationTests
    {
        /// <summary>
        /// An address with no dot suffix after the domain fails, and so does one with a space.
        /// </summary>
        [Theory]
        [InlineData("player.one@mail.co", true)]
        [InlineData("player.one@mail", false)]
        [InlineData("player one@mail.com", false)]
        public void EmailNeedsUserDomainAndShortSuffix(string email, bool valid) => Assert.Equal(valid, Utility.IsValidEmailId(email));

        [Fact]
        public void PasswordNeedsSixCharacters()
        {
            // Five characters fail and six pass, so the boundary is six.
            Assert.False(Utility.IsValidPassword("12345"));
            Assert.True(Utility.IsValidPassword("123456"));
        }

        [Fact]
        public void KycNumbersFollowTheirFormats()
        {
            Assert.True(Utility.IsValidAdharNo("123412341234"));
            Assert.False(Utility.IsValidAdharNo("12341234123"));
            // Twelve characters are not enough: one letter among the digits makes the number fail.
            Assert.False(Utility.IsValidAdharNo("12341234123A"));
            Assert.True(Utility.IsValidPanNo("ABCDE1234F"));
            Assert.False(Utility.IsValidPanNo("ABCDE1234"));
            Assert.True(Utility.IsValidAccountNo("123456"));
            Assert.False(Utility.IsValidAccountNo("12345"));
            Assert.False(Utility.IsValidAccountNo("12345X"));
            // Eleven characters pass, while twelve or five fail.
            Assert.True(Utility.IsValidIFSC("SBIN0001234"));
            Assert.False(Utility.IsValidIFSC("SBIN00012345"));
            Assert.False(Utility.IsValidIFSC("SBIN0"));
        }

        [Fact]
        public void LevelDoublesItsThresholdAndCountsWinsTwice()
        {
            var progress = new PlayerProgressData { totalMatches = new[] { 0, 0, 0 }, winMatches = new[] { 0, 0, 0 } };
            // With no matches the result reads as level 1, 0 points and a next threshold of 10.
            Assert.Equal(new[] { 1, 0, 10 }, Utility.GetUserLevel(progress));
            progress.totalMatches = new[] { 4, 2, 0 };
            progress.winMatches = new[] { 2, 0, 1 };
            // 2*2+4 + 0+2 + 1*2+0 = 12 points: past 10, short of 20
            Assert.Equal(new[] { 2, 12, 20 }, Utility.GetUserLevel(progress));
        }
    }
}
