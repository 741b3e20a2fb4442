using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FourSquare.Domain.Entities;
using FourSquare.Domain.Enums;
using Xunit;

namespace FourSquare.Core.Tests
{
    public class FourSquareCoreTests : IClassFixture<ApiFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own core; the token's
        /// user is u1, as the likes test shows.
        /// </summary>
        FourSquareCore core = new FourSquareCore("demo-client", "demo-secret", "anna-token");

        /// <summary>
        /// Joins ids with commas so one string assertion checks both membership and order.
        /// </summary>
        static string Ids(IEnumerable<Venue> venues)
        {
            return string.Join(",", venues.Select(v => v.Id));
        }

        static T InGerman<T>(Func<T> call)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return call();
            }
            finally
            {
                // Restored in finally, so a throwing call cannot leave later tests in de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GetVenueById()
        {
            Venue venue = core.GetVenueById("v1");
            Assert.Equal("Café Einstein", venue.Name);
            Assert.Equal(13.3889m, venue.Location.Lng);
        }

        [Fact]
        public void VenueSearches()
        {
            // near matches the city ignoring case and keeps data-file order, so lower-case paris
            // still gives v4,v5,v6.
            Assert.Equal("v4,v5,v6", Ids(core.GetNearVenue("paris")));
            // Results under ll come nearest first, so v2 lies closer to this point than v1.
            Assert.Equal("v2,v1", Ids(InGerman(() => core.GetVenueByLatLong(52.4934m, 13.3879m, 2))));
            Assert.Equal("v3", Ids(core.GetVenue(new Dictionary<string, string> { { "near", "Berlin" }, { "query", "coffee" } })));
            // The & must be URL-encoded; left raw, it would end the query value at C and start a
            // new parameter.
            Assert.Equal("v6", Ids(core.GetVenue(new Dictionary<string, string> { { "near", "Paris" }, { "query", "C&A" } })));
        }

        [Fact]
        public void GetTrendingVenue()
        {
            // Trending keeps only venues with someone here, most first, so v2 has more people here
            // than v1.
            Assert.Equal("v2,v1", Ids(InGerman(() => core.GetTrendingVenue(52.52, 13.40))));
        }

        [Fact]
        public void GetRecommendedAndPopularVenues()
        {
            Explore explore = core.GetRecommendedAndPopularVenues("Berlin", section: Enumerations.Section.coffee);
            Assert.Equal("v1,v3", Ids(explore.Groups.Single().Items.Select(i => i.Venue)));
            // novelty new drops venues the token's user has visited, leaving v1 and v3 within 5000
            // metres.
            explore = InGerman(() => core.GetRecommendedAndPopularVenues(latitude: 52.52m, longitude: 13.40m, radius: 5000, novelty: Enumerations.Novelty.@new));
            Assert.Equal("v1,v3", Ids(explore.Groups.Single().Items.Select(i => i.Venue)));
        }

        [Fact]
        public void GetVenueTips()
        {
            var tips = core.GetVenueTips("v1", Enumerations.Sort.popular, 2, 0);
            // Count is the venue's full tip total of 3, while Items holds only the 2 left after
            // offset and limit.
            Assert.Equal(3, tips.Count);
            Assert.Equal(new[] { "t1", "t3" }, tips.Items.Select(t => t.Id));
            // Without a limit, every tip comes back.
            Assert.Equal(3, core.GetVenueTips("v1").Items.Count);
        }

        [Fact]
        public void VenueDetails()
        {
            // Similar means same category, with v1 itself left out.
            Assert.Equal("v3,v4", Ids(core.GetSimilarVenue("v1").Items));
            Assert.Equal(new[] { "/einstein1.jpg", "/einstein2.jpg" }, core.GetVenuesPhotos("v1").Items.Select(p => p.Suffix));
            Assert.Equal("Breakfast", core.GetVenuesMenu("v1").Items.Single().Name);
            Assert.Equal("https://www.cafeeinstein.example.com", core.GetVenueLinks("v1").Items.Single().Url);
            // Index 1 is the second timeframe, here the weekend days 6 and 7.
            WorkingDay weekend = core.GetWorkingDays("v1")[1];
            Assert.Equal(new[] { 6, 7 }, weekend.Days);
            Assert.Equal("0900", weekend.Open.Single().Start);
        }

        [Fact]
        public void LikeVenue()
        {
            // All likers arrive in one group of type others.
            Assert.Equal("Anna", core.GetVenueLikes("v2").Groups.Single().Items.Single().FirstName);
            core.LikeVenue("v3", Enumerations.Likes.like);
            Assert.Equal("u1", core.GetVenueLikes("v3").Groups.Single().Items.Single().Id);
            // Unliking removes every entry of this user, so the count falls back to 0.
            core.LikeVenue("v3", Enumerations.Likes.unlike);
            Assert.Equal(0, core.GetVenueLikes("v3").Count);
        }

        [Fact]
        public void Users()
        {
            Assert.Equal("Martin", core.GetUserById("u2").LastName);
            // name is compared with first and last names ignoring case, so weber finds u3.
            Assert.Equal("u3", core.SearchUser(name: "weber").Single().Id);
            // The + must be encoded, or the server would read it as a space and find no one.
            Assert.Equal("u3", core.SearchUser(email: "clara+fsq@example.com").Single().Id);
        }

        [Fact]
        public void CheckInMakesTheVenueTrend()
        {
            // This holds only until the check-in below raises v5's hereNow above zero; that change
            // then lasts for the rest of the class.
            Assert.DoesNotContain("v5", Ids(core.GetTrendingVenue(48.853, 2.34)));
            core.CheckIn("v5");
            Assert.Contains("v5", Ids(core.GetTrendingVenue(48.853, 2.34)));
        }

        [Fact]
        public void FailuresGiveNull()
        {
            // Without ll or near the server answers 400, and the client is expected to turn that
            // into null.
            Assert.Null(core.GetVenue(new Dictionary<string, string>()));
            Assert.Null(core.GetVenueById("nowhere"));
            FourSquareCore userless = new FourSquareCore("demo-client", "demo-secret");
            // Client id and secret alone suffice for GET venue endpoints.
            Assert.Equal(2, userless.GetVenuesPhotos("v1").Count);
            // User endpoints need a token, so the 401 answer is expected to give null.
            Assert.Null(userless.GetUserById("u2"));
        }
    }
}
