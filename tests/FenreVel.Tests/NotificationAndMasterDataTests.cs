/*
 * Exercises the notification and master-data endpoints through the shared ApiFixture client. One
 * test drives a single notification through create, mark-read and delete, all on the same Notify
 * route. The other reads seeded code types, code values and global settings, both as lists and by
 * id. The master-data assertions use fixed counts and ids, so they depend on the database seed and
 * not on rows other tests add.
 */
using FenreVel.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace FenreVel.Tests
{
    /// <summary>
    /// Tests in the "api" collection don't run in parallel with each other, but they share one
    /// database, so each test creates its own users.
    /// </summary>
    [Collection("api")]
    public class NotificationAndMasterDataTests
    {
        private readonly ApiFixture _api;

        public NotificationAndMasterDataTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task NotificationIsAddedMarkedReadAndDeleted()
        {
            var educator = await _api.NewEducator();
            // The filter is bound to a brand-new educator, so the Single() below can count on
            // exactly one notification for that user.
            string filter = $"odataAPI/v1/GetAllNotifications?$filter=NotifyUser eq {educator.Id}";

            await _api.Post("api/Notification/v1/Notify", new { NotificationType = (int)NotificationTypeEnum.Working, NotifyUser = educator.Id, NotificationMessage = "call the lab" }, educator.Token);
            var added = (await _api.Get(filter, educator.Token)).Value.Single();
            Guid id = (Guid)added["NotificationId"];
            // Adding NotificationId makes the same Notify route update the existing row instead of
            // adding another one.
            await _api.Post("api/Notification/v1/Notify", new { NotificationId = id, IsRead = true }, educator.Token);
            // The read flag is taken straight from the database, before the delete call runs.
            bool read = _api.Db(db => db.NotificationDetails.Single(n => n.NotificationId == id).IsRead);
            await _api.Post("api/Notification/v1/Notify", new { NotificationId = id, IsRead = true, IsDelete = true }, educator.Token);

            Assert.Equal("call the lab", (string)added["NotificationMessage"]);
            Assert.True(read);
            // After IsDelete is set, the notification no longer appears in the filtered listing.
            Assert.Empty((await _api.Get(filter, educator.Token)).Value);
        }

        [Fact]
        public async Task CodeTypesCodeValuesAndGlobalSettingsAreServed()
        {
            string token = await _api.DoctorToken();

            var types = await _api.Get("api/AppMData/v1/GetCodeTypes", token);
            var type = await _api.Get("api/AppMData/v1/GetCodeTypeById/3", token);
            var values = await _api.Get("api/AppMData/v1/GetCodeValues", token);
            var value = await _api.Get("api/AppMData/v1/GetCodeValueById/9", token);
            // The UserTypeEnum value is also used as the code value id, and the row's codeTypeId
            // must equal CodeType.UserTypes.
            var visitorType = await _api.Get("api/AppMData/v1/GetCodeValueById/" + (int)UserTypeEnum.Visitor, token);
            var ofType = await _api.Get("api/AppMData/v1/GetCodeValueByCodeTypeId/13", token);
            var settings = await _api.Get("api/AppMData/v1/GetAppGlobalSettings", token);
            var setting = await _api.Get("api/AppMData/v1/GetAppGlobalSettingsById/10", token);

            Assert.Equal(13, types.Result.Count());
            Assert.Equal("Genders", (string)type.Result["codeTypeDesc"]);
            Assert.Equal(59, values.Result.Count());
            Assert.Equal("Male", (string)value.Result["codeValueDesc"]);
            Assert.Equal("Visitor", (string)visitorType.Result["codeValueDesc"]);
            Assert.Equal((int)CodeType.UserTypes, (int)visitorType.Result["codeTypeId"]);
            // The code values under type 13 must equal the SubscriptionStatus enum names, in the
            // same order.
            Assert.Equal(Enum.GetNames(typeof(SubscriptionStatus)), ofType.Result.Select(v => (string)v["codeValueDesc"]));
            Assert.Equal(10, settings.Result.Count());
            Assert.Equal("3", (string)setting.Result["entityValue"]);
        }
    }
}
