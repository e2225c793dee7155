/*
 * Checks the per-user counters under Users/<UserId>: each call raises a node's key by one from 1,
 * and an error node's key also carries its code and latest text.
 */
using System.Threading.Tasks;
using MovieTrailer.ViewModel;
using Xunit;

namespace MovieTrailer.Tests
{
    public class CounterTests : AppTest
    {
        [Fact]
        public async Task ACounterStartsAtOneAndCountsEachCall()
        {
            // A user id other than the "0" that AppTest sets, so the counters land under Users/u1,
            // which is where Count reads.
            FirebaseHelper.UserId = "u1";
            await FirebaseHelper.AddSave();
            Assert.Equal("1", Count("Save"));
            await FirebaseHelper.AddSave();
            Assert.Equal("2", Count("Save"));
        }

        [Fact]
        public async Task AnErrorCountsUnderItsZErrorNodeWithTheLatestText()
        {
            FirebaseHelper.UserId = "u1";
            await FirebaseHelper.AddError(3, "first");
            await FirebaseHelper.AddError(3, "second");
            // The key reads as count, code, then the latest message: two calls with code 3, the
            // second text replacing "first".
            Assert.Equal("2 § 3_§_ second", Count("zError3"));
        }
    }
}
