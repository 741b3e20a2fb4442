/*
 * Wraps the Foursquare v2 venue, user and check-in endpoints as typed calls. Read methods format a
 * full address with parameters, authentication and a version stamp, store it in the shared
 * APIAccess, fetch the reply text and hand it to one of four private helpers. The helpers read the
 * reply's meta code through APIAccess and deserialize the subtree at a dotted token path only when
 * that code is "200"; otherwise the caller receives null or the type's default. Write calls use
 * POST and discard the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using FourSquare.Domain.Entities;
using FourSquare.Domain.Model;
using FourSquare.Domain.Enums;

namespace FourSquare.Core
{
    public class FourSquareCore
    {
        /// <summary>
        /// Credentials captured by the constructor; an empty access token makes several methods
        /// fall back to client_id and client_secret.
        /// </summary>
        string _clientId = "";
        string _clientSecret = "";
        string _accessToken = "";
        /// <summary>
        /// Shared by all calls on this object; each method overwrites its Uri immediately before
        /// requesting.
        /// </summary>
        APIAccess _apiAccess = new APIAccess();
        /// <summary>
        /// Sent as the v parameter: the date when this object was created, as eight digits for
        /// year, month and day, so it stays fixed for the object's lifetime.
        /// </summary>
        string _fourSqaureVersion = DateTime.Now.ToString("yyyyMMdd");
        /// <summary>
        /// Authentication suffix rebuilt by each method that uses it just before formatting the
        /// address, so a value left by an earlier call is not reused.
        /// </summary>
        string urlAppender = "";

        public FourSquareCore(string ClientId,string ClientSecret, string AccessToken="")
        {
            this._clientId = ClientId;
            this._clientSecret = ClientSecret;
            this._accessToken = AccessToken;

        }

        /// <summary>
        /// The reply is parsed twice: once inside GetMetaResponse for the status, then here to
        /// reach the token path. SelectToken walks dotted names, so "response.venue" reaches
        /// root["response"]["venue"]. Any code other than "200" skips deserialization and returns
        /// default(T), which is null for reference types.
        /// </summary>
        private T GetEntity<T>(string result, string token)
        {
            T x=default(T);
            Meta meta = _apiAccess.GetMetaResponse(result);
            switch (meta.Code)
            {
                case "200":
                    JToken root = JToken.Parse(result);
                    JToken firstItems = root.SelectToken(token);
                    x = JsonConvert.DeserializeObject<T>(firstItems.ToString());
                    break;
                default:
                    break;
            }
            return x;
        }

        /// <summary>
        /// Same status check as GetEntity, but the token must point at a JSON array, which becomes
        /// a List&lt;T&gt;; a non-200 code yields null rather than an empty list.
        /// </summary>
        private List<T> GetResultList<T>(string result,string token)
        {
            List<T> x = null;

            Meta meta = _apiAccess.GetMetaResponse(result);
            switch (meta.Code)
            {
                case "200":
                    JToken root = JToken.Parse(result);
                    JToken firstItems = root.SelectToken(token);
                    x = JsonConvert.DeserializeObject<List<T>>(firstItems.ToString());
                    break;
                default:
                    break;
            }
            return x;
        }

        /// <summary>
        /// For replies whose token holds an object wrapping the items, deserialized into
        /// FourSquareEntityItems&lt;T&gt;; null on a non-200 code.
        /// </summary>
        private FourSquareEntityItems<T> GetResultFourSquareEntity<T>(string result,string token)
        {
            FourSquareEntityItems<T> x = null;

            Meta meta = _apiAccess.GetMetaResponse(result);
            switch (meta.Code)
            {
                case "200":
                    JToken root = JToken.Parse(result);
                    JToken firstItems = root.SelectToken(token);
                    x = JsonConvert.DeserializeObject<FourSquareEntityItems<T>>(firstItems.ToString());
                    break;
                default:
                    break;
            }
            return x;
        }

        /// <summary>
        /// As above, but for a wrapper of grouped items, deserialized into
        /// FourSquareGroupItems&lt;T&gt;.
        /// </summary>
        private FourSquareGroupItems<T> GetResultFourSquareGroupEntity<T>(string result, string token)
        {
            FourSquareGroupItems<T> x = null;

            Meta meta = _apiAccess.GetMetaResponse(result);
            switch (meta.Code)
            {
                case "200":
                    JToken root = JToken.Parse(result);
                    JToken firstItems = root.SelectToken(token);
                    x = JsonConvert.DeserializeObject<FourSquareGroupItems<T>>(firstItems.ToString());
                    break;
                default:
                    break;
            }
            return x;
        }

        /// <summary>
        /// The id goes into the path unencoded; the venue object sits at response.venue.
        /// </summary>
        public Venue GetVenueById(string VenueId)
        {
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}?oauth_token={1}&v={2}", VenueId, this._accessToken, _fourSqaureVersion);
            string result = _apiAccess.GetResponse();
            Venue venue = GetEntity<Venue>(result,"response.venue");
            return venue;
        }

        public List<Venue> GetNearVenue(string venueName,int limit=10)
        {
            // The place name is URL-encoded, so "New York" is sent as near=New+York.
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/search?near={0}&oauth_token={1}&v={2}&limit={3}", WebUtility.UrlEncode(venueName), this._accessToken, _fourSqaureVersion,limit);
            string result = _apiAccess.GetResponse();
            List<Venue> listOfVenue = GetResultList<Venue>(result,"response.venues");
            return listOfVenue;
        }

        public List<Venue> GetVenueByLatLong(decimal latitude,decimal longitude,int limit = 10)
        {
            // Invariant culture keeps the decimal point a dot, so 40.7 stays "40.7" rather than
            // "40,7" under a culture using commas, which would split the ll pair wrongly.
            _apiAccess.Uri = string.Format(CultureInfo.InvariantCulture, "https://api.foursquare.com/v2/venues/search?ll={0},{1}&oauth_token={2}&v={3}&limit={4}", latitude, longitude, this._accessToken, _fourSqaureVersion,limit);
            string result = _apiAccess.GetResponse();
            List<Venue> listOfVenue = GetResultList<Venue>(result,"response.venues");
            return listOfVenue;
        }

        public FourSquareEntityItems<Tip> GetVenueTips(string venueId,Enumerations.Sort sort=Enumerations.Sort.recent,int limit=10,int offset=0)
        {
            // The sort enum is formatted by name, so Sort.recent becomes sort=recent; limit and
            // offset page through the tips.
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}/tips?sort={1}&limit={2}&offset={3}&oauth_token={4}&v={5}", venueId, sort, limit, offset, this._accessToken, _fourSqaureVersion);
            string result = _apiAccess.GetResponse();

            FourSquareEntityItems<Tip> x = GetResultFourSquareEntity<Tip>(result, "response.tips");

            return x;
        }

        /// <summary>
        /// Builds a search query from arbitrary pairs, each key and value URL-encoded and followed
        /// by an ampersand, then appends authentication. For {"query":"cafe"} the address ends in
        /// search?query=cafe&amp;oauth_token=...&amp;v=.... An empty dictionary sends no request
        /// and returns null.
        /// </summary>
        public List<Venue> GetVenue(Dictionary<string,string> param)
        {
            if (param.Count > 0)
            {
                StringBuilder sb = new StringBuilder("https://api.foursquare.com/v2/venues/search?");
                
                foreach (string key in param.Keys)
                {
                    sb.Append(string.Format("{0}={1}&",WebUtility.UrlEncode(key),WebUtility.UrlEncode(param[key])));
                }

                sb.Append(string.Format("oauth_token={0}&v={1}", this._accessToken, _fourSqaureVersion));

                _apiAccess.Uri = sb.ToString();
                string result = _apiAccess.GetResponse();
                List<Venue> listOfVenue = GetResultList<Venue>(result, "response.venues");
                return listOfVenue;
            }
            return null;
        }

        public List<Venue> GetTrendingVenue(double latitude,double longitude,int limit=10,double radius=5000)
        {
            // Without an access token the request authenticates with client id and secret instead
            // of oauth_token.
            if (string.IsNullOrEmpty(this._accessToken))
                urlAppender = string.Format("client_id={0}&client_secret={1}&v={2}", this._clientId, this._clientSecret, _fourSqaureVersion);
            else
                urlAppender = string.Format("oauth_token={0}&v={1}", this._accessToken, _fourSqaureVersion);
            
            // The coordinates and the radius default of 5000 are formatted with the invariant
            // culture for the same decimal-point reason as GetVenueByLatLong.
            _apiAccess.Uri = string.Format(CultureInfo.InvariantCulture, "https://api.foursquare.com/v2/venues/trending?ll={0},{1}&limit={2}&radius={3}&{4}",
                latitude, longitude,limit,radius,urlAppender);
            
            string result = _apiAccess.GetResponse();
            List<Venue> listOfVenue = GetResultList<Venue>(result, "response.venues");
            return listOfVenue;
        }

        /// <summary>
        /// Every filter is sent: a null enum formats as an empty string, so section=null produces
        /// section= with no value, and empty near or query strings are sent empty too. Coordinates
        /// are added only when both are supplied.
        /// </summary>
        public Explore GetRecommendedAndPopularVenues(string near = "", decimal? latitude = null, decimal? longitude = null,int limit=10,decimal radius=250,Enumerations.Section? section=null,string query="",Enumerations.FriendVisit? friendVisit=null,Enumerations.Novelty? novelty=null)
        {
            string latLongString = "";
            if(latitude!=null && longitude!=null)
                latLongString = string.Format(CultureInfo.InvariantCulture, "&ll={0},{1}",latitude,longitude);

            _apiAccess.Uri = string.Format(CultureInfo.InvariantCulture, "https://api.foursquare.com/v2/venues/explore?&near={0}&limit={1}&radius={2}&section={3}&query={4}&friendVisit={5}&novelty={6}&oauth_token={7}&v={8}{9}",
                WebUtility.UrlEncode(near), limit,radius,section,WebUtility.UrlEncode(query),friendVisit,novelty, this._accessToken, _fourSqaureVersion,latLongString);

            string result = _apiAccess.GetResponse();
            // The whole response object is deserialized as Explore, not a nested token.
            Explore venues = GetEntity<Explore>(result, "response");
            return venues;
        }

        /// <summary>
        /// Similar venues come wrapped at response.similarVenues.
        /// </summary>
        public FourSquareEntityItems<Venue> GetSimilarVenue(string venueId)
        {
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}/similar?oauth_token={1}&v={2}", venueId, this._accessToken, _fourSqaureVersion);
            string result = _apiAccess.GetResponse();

            FourSquareEntityItems<Venue> x = GetResultFourSquareEntity<Venue>(result, "response.similarVenues");

            return x;
        }

        public FourSquareEntityItems<Photo> GetVenuesPhotos(string venueId)
        {
            if (string.IsNullOrEmpty(this._accessToken))
                urlAppender = string.Format("client_id={0}&client_secret={1}&v={2}", this._clientId, this._clientSecret, _fourSqaureVersion);
            else
                urlAppender = string.Format("oauth_token={0}&v={1}", this._accessToken, _fourSqaureVersion);
            
            // Works without a user token through the client credentials suffix; photos come
            // wrapped at response.photos.
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}/photos?{1}", venueId, urlAppender);
            
            string result = _apiAccess.GetResponse();

            FourSquareEntityItems<Photo> x = GetResultFourSquareEntity<Photo>(result, "response.photos");

            return x;
        }

        public FourSquareEntityItems<Menu> GetVenuesMenu(string venueId)
        {
            if (string.IsNullOrEmpty(this._accessToken))
                urlAppender = string.Format("client_id={0}&client_secret={1}&v={2}", this._clientId, this._clientSecret, _fourSqaureVersion);
            else
                urlAppender = string.Format("oauth_token={0}&v={1}", this._accessToken, _fourSqaureVersion);
            
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}/menu?{1}", venueId, urlAppender);
            
            string result = _apiAccess.GetResponse();
            
            // The menus wrapper sits one level deeper, under response.menu.menus.
            FourSquareEntityItems<Menu> x = GetResultFourSquareEntity<Menu>(result, "response.menu.menus");
            
            return x;
        }

        public FourSquareEntityItems<Link> GetVenueLinks(string venueId)
        {
            if (string.IsNullOrEmpty(this._accessToken))
                urlAppender = string.Format("client_id={0}&client_secret={1}&v={2}", this._clientId, this._clientSecret, _fourSqaureVersion);
            else
                urlAppender = string.Format("oauth_token={0}&v={1}", this._accessToken, _fourSqaureVersion);
            
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}/links?{1}", venueId, urlAppender);
            
            string result = _apiAccess.GetResponse();

           // Links come wrapped at response.links.
           FourSquareEntityItems<Link> x = GetResultFourSquareEntity<Link>(result, "response.links");

            return x;
        }

        public List<WorkingDay> GetWorkingDays(string venueId)
        {
            if (string.IsNullOrEmpty(this._accessToken))
                urlAppender = string.Format("client_id={0}&client_secret={1}&v={2}", this._clientId, this._clientSecret, _fourSqaureVersion);
            else
                urlAppender = string.Format("oauth_token={0}&v={1}", this._accessToken, _fourSqaureVersion);
            
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}/hours?{1}", venueId, urlAppender);
            
            string result = _apiAccess.GetResponse();

           // Opening hours arrive as an array of timeframes, each deserialized into a WorkingDay;
           // null on a non-200 code.
           List<WorkingDay> listOfWorkingDay = GetResultList<WorkingDay>(result, "response.hours.timeframes");

            return listOfWorkingDay;
        }

        public FourSquareGroupItems<User> GetVenueLikes(string venueId)
        {
            if (string.IsNullOrEmpty(this._accessToken))
                urlAppender = string.Format("client_id={0}&client_secret={1}&v={2}", this._clientId, this._clientSecret, _fourSqaureVersion);
            else
                urlAppender = string.Format("oauth_token={0}&v={1}", this._accessToken, _fourSqaureVersion);
            
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}/likes?{1}", venueId,urlAppender);
            
            string result = _apiAccess.GetResponse();
            
            // Likes are grouped, so the grouped-items helper is used instead of the plain wrapper.
            FourSquareGroupItems<User> x = GetResultFourSquareGroupEntity<User>(result, "response.likes");
            
            return x;
        }

        public void LikeVenue(string venueId, Enumerations.Likes likes)
        {
            // The like state is sent in set as the enum's integer value; the reply text from
            // PostAction is discarded and its meta code is not checked.
            this._apiAccess.Uri = string.Format("https://api.foursquare.com/v2/venues/{0}/like?set={1}&oauth_token={2}&v={3}", venueId, (int)likes, this._accessToken, _fourSqaureVersion);
            this._apiAccess.PostAction();
        }

        /// <summary>
        /// The user object sits at response.user; the id goes into the path unencoded.
        /// </summary>
        public User GetUserById(string userId)
        {
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/users/{0}?oauth_token={1}&v={2}", userId, this._accessToken, _fourSqaureVersion);
            string result = _apiAccess.GetResponse();
            User user = GetEntity<User>(result, "response.user");
            return user;
        }

        public List<User> SearchUser(string name="", string email="",string twitterSource="",string fbid="",string twitter="",string phone="")
        {
            // Every search field is sent, URL-encoded, even when empty, so calling with only a
            // name still includes email= and the other fields with no value.
            _apiAccess.Uri = string.Format("https://api.foursquare.com/v2/users/search?name={0}&email={1}&twitterSource={2}&fbid={3}&twitter={4}&phone={5}&oauth_token={6}&v={7}",
                WebUtility.UrlEncode(name),WebUtility.UrlEncode(email),WebUtility.UrlEncode(twitterSource),WebUtility.UrlEncode(fbid),WebUtility.UrlEncode(twitter),WebUtility.UrlEncode(phone), this._accessToken, _fourSqaureVersion);
            string result = _apiAccess.GetResponse();
            List<User> listOfUser = GetResultList<User>(result, "response.results");
            return listOfUser;
        }

        public void CheckIn(string venueId)
        {
            // The check-in is a POST whose venue and token travel in the query string; the reply
            // is discarded and its meta code is not checked.
            this._apiAccess.Uri = string.Format("https://api.foursquare.com/v2/checkins/add?venueId={0}&oauth_token={1}&v={2}", venueId, this._accessToken, _fourSqaureVersion);
            this._apiAccess.PostAction();
        }
    }
}
