using FenreVel.Common;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace FenreVel.Tests
{
    [Collection("api")]
    public class AuthTests
    {
        private readonly ApiFixture _api;

        public AuthTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task SeededDoctorLogsInAndReadsCodeTypesWithTheToken()
        {
            var login = await _api.Post("api/Auth/v1/Login", new { userId = "doctor@fenrevel.local", password = "Doctor@123" });
            Assert.Equal("Admin", (string)login.Result["roleName"]);
            Assert.Equal("DOC0001", (string)login.Result["userPublicIdMasked"]);
            string token = login.Headers.GetValues(AppConstants.HeadrKeyAccessToken).Single();

            var codeTypes = await _api.Get("api/AppMData/v1/GetCodeTypes", token);
            Assert.Equal(HttpStatusCode.OK, codeTypes.Status);
            Assert.Equal("SubscriptionStatusCT", (string)codeTypes.Result.Single(c => (int)c["codeTypeId"] == 13)["codeTypeDesc"]);
        }
    }
}
