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
            FirebaseHelper.UserId = "u1";
            await FirebaseHelper.AddSave();
            Assert.Equal("1", Count("Save"));
            await FirebaseHelper.AddSave();
            Assert.Equal("2", Count("Save"));
        }
    }
}
