/*
 * Drives the signed-in app with phone commands and direct helper calls to check how support keys
 * are cached, refreshed and zeroed, how the API reads signed headers, and what the profile and
 * information maps show. Each test compares the text that phone.Do or Screen returns with fixed
 * strings. Server-side changes go through TestApp.PlatformKey or AppConstants.api_url.
 */
using System.Net;
using Analitico.Constants;
using Analitico.Helpers;
using Analitico.Models;

namespace Analitico.Tests;

/// <summary>
/// Support keys and maps (jobs 3 and 7, and the maps of 4 and 6), with the vendor's API and the
/// directions service stood in for.
/// </summary>
public class KeysAndMapsTests
{
    [Fact]
    public void SupportKeysAreCachedUntilTheyExpireFetchedOnPullAndZerosWhenTheApiIsDown()
    {
        // The Aplicaciones key changes with the hour, so only its six-digit shape is checked; the
        // other two keys are fixed values from the server.
        var phone = TestApp.SignedIn();
        string screen = phone.Screen();
        Assert.Matches(@"key Aplicaciones: \d{6}\n", screen);
        Assert.Contains("key iCheck: 731904", screen);
        Assert.Contains("key iGestion: 582036", screen);

        // After the server's iCheck key changes, leaving and reopening Inicio must still show the
        // cached key and send no request. Only a pull fetches the new key.
        TestApp.PlatformKey("IC_Desarrollo", "111111");
        int requests = TestApp.Server.Requests;
        phone.Do("open Perfil");
        Assert.Contains("key iCheck: 731904", phone.Do("open Inicio"));
        Assert.Equal(requests, TestApp.Server.Requests);
        Assert.Contains("key iCheck: 111111", phone.Do("pull"));

        phone.Do("doubletap iCheck");
        Assert.Equal("clipboard: 111111", phone.Do("clipboard"));

        string api = AppConstants.api_url;
        // The pull runs against port 1 of the loopback address. The finally block restores the
        // static field even if the pull throws, because later tests read it. With the API out of
        // reach, both keys fall back to six zeros.
        AppConstants.api_url = "http://127.0.0.1:1/";
        try
        {
            screen = phone.Do("pull");
        }
        finally
        {
            AppConstants.api_url = api;
        }
        Assert.Contains("key iCheck: 000000", screen);
        Assert.Contains("key iGestion: 000000", screen);
    }

    [Fact]
    public void KeysAreKeptWhileValidReplacedWhenExpiredOrForced()
    {
        TestApp.Start();
        var now = DateTimeConstants.currentArgentinianDateTime();
        // iCheck is stored as expired a minute ago and Apps as valid for thirty more minutes. The
        // expired key is fetched again, the valid one comes back as stored, and passing true
        // replaces even the valid one with the generator's code for now.
        TestApp.OnUi(() => DBInternal.SetKeyAsync(new Models.Keys { Platforms = Platforms.iCheck, Key = "old", Valid = now.AddMinutes(-1) }));
        TestApp.OnUi(() => DBInternal.SetKeyAsync(new Models.Keys { Platforms = Platforms.Apps, Key = "kept", Valid = now.AddMinutes(30) }));

        Assert.Equal("731904", TestApp.OnUi(() => Helpers.Keys.GetKeyAsync(Platforms.iCheck, false)));
        Assert.Equal("kept", TestApp.OnUi(() => Helpers.Keys.GetKeyAsync(Platforms.Apps, false)));
        Assert.Equal(PMgr.Generator.GTP4A(KeyConstants.internalProductsIdentifierV2, now), TestApp.OnUi(() => Helpers.Keys.GetKeyAsync(Platforms.Apps, true)));

        // Called with false, this leaves the Apps key in place. Called with null and true, it
        // reports success and the iCheck key is gone too.
        TestApp.OnUi(() => DBInternal.DeleteKeysAsync(Platforms.Apps, false));
        Assert.NotNull(TestApp.OnUi(() => DBInternal.GetKeyAsync(Platforms.Apps)));
        Assert.True(TestApp.OnUi(() => DBInternal.DeleteKeysAsync(null, true)));
        Assert.Null(TestApp.OnUi(() => DBInternal.GetKeyAsync(Platforms.iCheck)));
    }

    [Fact]
    public void TheApiReadsTheSignedHeadersAndRefusesUnreadableOrExpiredOnes()
    {
        // The access token packs the timeout and iCheck's connection string under accessKey. The
        // refresh token packs the platform key and the same timeout under that access token.
        // Returns the status and body as one string.
        string Get(string timeout, string accessKey = "12020")
        {
            string connection = DBPlatform.GetConnectionString(Platforms.iCheck);
            string access = Encription.XE($"{timeout}<#SPLIT-STREAM#>{connection}", accessKey);
            using var client = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Get, TestApp.ServerUrl + "api/generic");
            request.Headers.Add("Access_Token", access);
            request.Headers.Add("Refresh_Token", Encription.XE($"{DBQuery.Platform.GetKey()}<#SPLIT-STREAM#>{timeout}", access));
            request.Headers.Add("TDC", "1");
            request.Headers.Add("Product_Id", "2020");
            var response = client.Send(request);
            return $"{(int)response.StatusCode} {response.Content.ReadAsStringAsync().Result}";
        }
        TestApp.Start();
        var now = DateTimeConstants.currentArgentinianDateTime();
        // A timeout thirty minutes ahead is answered with the key. One a minute past is refused as
        // expired. Headers packed under another access key cannot be read.
        Assert.Equal("200 \"731904\"", Get(now.AddMinutes(30).ToString("yyyyMMddHHmmss")));
        Assert.Equal("401 \"Token vencido\"", Get(now.AddMinutes(-1).ToString("yyyyMMddHHmmss")));
        Assert.Equal("401 \"Token invalido\"", Get(now.AddMinutes(30).ToString("yyyyMMddHHmmss"), "12021"));
    }

    [Fact]
    public void CallsRunningAtOnceOnOneApiEachSendTheirOwnSignedHeaders()
    {
        TestApp.Start();
        var api = new Api(AppConstants.api_config(ProductData.iCheck));
        // Sixty calls alternating iCheck and iGestion run at once on one Api object. Each must get
        // its own platform's key, so no call's headers may reach another.
        var platforms = Enumerable.Range(0, 60).Select(i => i % 2 == 0 ? Platforms.iCheck : Platforms.iGestion).ToArray();
        var calls = platforms.Select(platform => Task.Run(async () => (string)await api.GetGenericAsync(
            DBPlatform.GetConnectionString(platform), TdcApi.String, DBQuery.Platform.GetKey(), null, CancellationToken.None, retryHandler: new RetryHandler(0, 0))));
        Assert.Equal(platforms.Select(platform => platform == Platforms.iCheck ? "731904" : "582036"), Task.WhenAll(calls).Result);
    }

    [Fact]
    public void ProfileMapShowsAPinAndCircleAtTheDeviceLocation()
    {
        var phone = TestApp.SignedIn();
        phone.Do("location -34.55 -58.45");
        phone.Do("open Perfil");
        string screen = phone.Do("press Ver mi ubicacion");
        Assert.Contains("map: region (-34.55, -58.45)", screen);
        Assert.Contains("pin SearchResult \"Mi ubicacion\" (-34.55, -58.45)", screen);
        Assert.Contains("circle (-34.55, -58.45) radius 1000 m", screen);
    }

    [Fact]
    public void InformationMapsShowTheCompanyAndTheWayThereWithItsTripTime()
    {
        var phone = TestApp.SignedIn();
        phone.Do("open Informacion");
        string screen = phone.Do("press Ver en mapa");
        Assert.Contains("map: region (-34.6037, -58.3816)", screen);
        Assert.Contains("pin Place \"Analitico S.A.\" (-34.6037, -58.3816)", screen);
        Assert.Contains("circle (-34.6037, -58.3816) radius 1000 m", screen);
        Assert.DoesNotContain("Mi ubicacion", screen);
        phone.Do("up");

        phone.Do("location -34.55 -58.45");
        screen = phone.Do("press Como llegar");
        // The centre is the midpoint of the two ends: (-34.55 + -34.6037) / 2 = -34.57685 and
        // (-58.45 + -58.3816) / 2 = -58.4158. The route moves along latitude first, then
        // longitude, and lists the corner twice.
        Assert.Contains("map: region (-34.57685, -58.4158)", screen);
        Assert.Contains("pin SearchResult \"Mi ubicacion\" (-34.55, -58.45)", screen);
        Assert.Contains("pin Place \"Analitico S.A.\"", screen);
        Assert.Contains("line (-34.55, -58.45) - (-34.6037, -58.45) - (-34.6037, -58.45) - (-34.6037, -58.3816)", screen);
        Assert.Matches(@"label: El viaje durara aproximadamente \d+ segundos", screen);
        phone.Do("up");

        // From a distant location the way is a straight two-point line with no trip time. With no
        // location at all, the map falls back to the company and draws no line.
        phone.Do("location 40.4168 -3.7038");
        screen = phone.Do("press Como llegar");
        Assert.Contains("line (40.4168, -3.7038) - (-34.6037, -58.3816)", screen);
        Assert.DoesNotContain("El viaje", screen);
        phone.Do("up");

        phone.Do("location none");
        screen = phone.Do("press Como llegar");
        Assert.Contains("map: region (-34.6037, -58.3816)", screen);
        Assert.DoesNotContain("line", screen);
    }
}
