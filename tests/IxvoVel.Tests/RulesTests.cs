using System;
using System.Net.Http;
using System.Text;
using IxvoVel.Data;
using IxvoVel.Helpers;
using Xunit;

namespace IxvoVel.Tests
{
    // Rules the jobs rest on that need no service.
    public class RulesTests
    {
        [Fact]
        public void AuthDataSendsTheStoredPinAndPasswordAsBasicOnlyWhenBothAreSet()
        {
            Settings.PinNumber = "ST001";
            Settings.Password = "pass1";
            var client = new BaseManager().AuthData(new HttpClient());
            Assert.Equal("Basic", client.DefaultRequestHeaders.Authorization.Scheme);
            Assert.Equal("ST001:pass1", Encoding.UTF8.GetString(Convert.FromBase64String(client.DefaultRequestHeaders.Authorization.Parameter)));

            Settings.Password = string.Empty;
            var plain = new HttpClient();
            Assert.Same(plain, new BaseManager().AuthData(plain));
            Assert.Null(plain.DefaultRequestHeaders.Authorization);
            Settings.PinNumber = string.Empty;
        }

        [Fact]
        public void LocaleCodesAndResourceTextsFollowTheChosenLanguage()
        {
            CultureHelper.SetLocale("en");
            Assert.Equal(2, CultureHelper.GetCurrentLocale());
            Assert.Equal("Connect", Resx.AppResources.lblConnect);

            CultureHelper.SetLocale("el");
            Assert.Equal(1, CultureHelper.GetCurrentLocale());
            Assert.Equal("Σύνδεση", Resx.AppResources.lblConnect);

            CultureHelper.SetLocale("");
            Assert.Equal(1, CultureHelper.GetCurrentLocale());
        }
    }
}
