// A stand-in for the Foursquare v2 API: serves the endpoints that FourSquareCore calls from an HttpListener,
// computing each answer from the state read from a JSON data file; POSTs change that state in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace FourSquareApi
{
    public class FourSquareApiServer
    {
        JObject _data;
        HttpListener _listener = new HttpListener();
        NameValueCollection _query;

        public FourSquareApiServer(string dataFile, string prefix)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(() =>
            {
                while (true)
                    Answer(_listener.GetContext());
            });
        }

        void Answer(HttpListenerContext context)
        {
            _query = context.Request.QueryString;
            JObject meta = new JObject { ["code"] = 200 };
            JToken response;
            try
            {
                response = Route(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/').Split('/'));
            }
            catch (Exception e)
            {
                ApiError error = e as ApiError ?? new ApiError(400, "param_error", e.Message);
                meta = new JObject { ["code"] = error.Code, ["errorType"] = error.ErrorType, ["errorDetail"] = error.Message };
                response = new JObject();
            }
            // The HTTP status stays 200 even on failure, with the error carried only in meta.code;
            // the Foursquare API also sends that code as the HTTP status.
            byte[] body = Encoding.UTF8.GetBytes(new JObject { ["meta"] = meta, ["response"] = response }.ToString());
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        JToken Route(string method, string[] path)
        {
            if (path.Length < 3 || path.Length > 4 || path[0] != "v2")
                throw new ApiError(404, "endpoint_error", "Endpoint not found");
            string token = Param("oauth_token");
            JObject me = token == null ? null : User((string)_data["tokens"][token]);
            string secret = Param("client_id") == null ? null : (string)_data["clients"][Param("client_id")];
            if (me == null && !(method == "GET" && path[1] == "venues" && secret != null && secret == Param("client_secret")))
                throw new ApiError(401, "invalid_auth", "OAuth token invalid or revoked");
            string route = path.Length == 4 ? string.Format("{0} {1}/{{id}}/{2}", method, path[1], path[3]) : string.Format("{0} {1}/{2}", method, path[1], path[2]);
            switch (route)
            {
                case "GET venues/search":
                    return new JObject { ["venues"] = new JArray(Limit(Around().Where(v => Contains(v["name"], Param("query")))).Select(Summary)) };
                case "GET venues/trending":
                    return new JObject { ["venues"] = new JArray(Limit(Around().Where(v => (int)v["hereNow"] > 0).OrderByDescending(v => (int)v["hereNow"])).Select(Summary)) };
                case "GET venues/explore":
                    return new JObject { ["groups"] = new JArray(Explore(me)) };
                case "GET users/search":
                    return new JObject { ["results"] = new JArray(SearchUsers()) };
                case "POST checkins/add":
                    JObject checkedIn = Venue(Param("venueId"));
                    checkedIn["hereNow"] = (int)checkedIn["hereNow"] + 1;
                    if (!checkedIn["visitors"].Any(id => (string)id == (string)me["id"]))
                        ((JArray)checkedIn["visitors"]).Add(me["id"]);
                    return new JObject { ["checkin"] = new JObject { ["id"] = Guid.NewGuid().ToString("N"), ["venue"] = Summary(checkedIn) } };
                case "GET venues/{id}/tips":
                    JToken tips = Venue(path[2])["tips"];
                    IEnumerable<JToken> sorted = Param("sort") == "popular" ? tips.OrderByDescending(t => (int)t["likes"]) : tips.OrderByDescending(t => (long)t["createdAt"]);
                    return new JObject { ["tips"] = Items(tips.Count(), Limit(sorted.Skip(int.Parse(Param("offset") ?? "0")))) };
                case "GET venues/{id}/similar":
                    JObject venue = Venue(path[2]);
                    return new JObject { ["similarVenues"] = Items(Venues().Where(v => v != venue && (string)v["category"] == (string)venue["category"]).Select(Summary)) };
                case "GET venues/{id}/photos":
                    return new JObject { ["photos"] = Items(Venue(path[2])["photos"]) };
                case "GET venues/{id}/menu":
                    return new JObject { ["menu"] = new JObject { ["menus"] = Items(Venue(path[2])["menus"]) } };
                case "GET venues/{id}/links":
                    return new JObject { ["links"] = Items(Venue(path[2])["links"]) };
                case "GET venues/{id}/hours":
                    return new JObject { ["hours"] = new JObject { ["timeframes"] = Venue(path[2])["timeframes"] } };
                case "GET venues/{id}/likes":
                    return new JObject { ["likes"] = Likes(Venue(path[2])) };
                case "POST venues/{id}/like":
                    JObject liked = Venue(path[2]);
                    JArray likes = (JArray)liked["likes"];
                    if (Param("set") != "0" && Param("set") != "1")
                        throw new ApiError(400, "param_error", "Parameter set must be 0 or 1");
                    likes.Where(id => (string)id == (string)me["id"]).ToList().ForEach(id => id.Remove());
                    if (Param("set") == "1")
                        likes.Add(me["id"]);
                    return new JObject { ["likes"] = Likes(liked) };
            }
            if (route == "GET venues/" + path[2])
                return new JObject { ["venue"] = Summary(Venue(path[2])) };
            if (route == "GET users/" + path[2])
                return new JObject { ["user"] = path[2] == "self" ? me : User(path[2]) ?? throw new ApiError(400, "param_error", "Value " + path[2] + " is invalid for user id") };
            throw new ApiError(404, "endpoint_error", "Endpoint not found");
        }

        string Param(string name)
        {
            return string.IsNullOrEmpty(_query[name]) ? null : _query[name];
        }

        IEnumerable<JObject> Venues()
        {
            return _data["venues"].Cast<JObject>();
        }

        JObject Venue(string id)
        {
            return Venues().FirstOrDefault(v => (string)v["id"] == id) ?? throw new ApiError(400, "param_error", "Value " + id + " is invalid for venue id");
        }

        JObject User(string id)
        {
            return _data["users"].Cast<JObject>().FirstOrDefault(u => (string)u["id"] == id);
        }

        JObject Summary(JObject venue)
        {
            return new JObject { ["id"] = venue["id"], ["name"] = venue["name"], ["category"] = venue["category"], ["location"] = venue["location"], ["hereNow"] = venue["hereNow"] };
        }

        JObject Items(int count, IEnumerable<JToken> items)
        {
            return new JObject { ["count"] = count, ["items"] = new JArray(items.ToList()) };
        }

        JObject Items(IEnumerable<JToken> items)
        {
            List<JToken> list = items.ToList();
            return Items(list.Count, list);
        }

        IEnumerable<T> Limit<T>(IEnumerable<T> items)
        {
            return Param("limit") == null ? items : items.Take(int.Parse(Param("limit")));
        }

        bool Contains(JToken value, string part)
        {
            return part == null || ((string)value).IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        JObject Likes(JObject venue)
        {
            JObject others = Items(venue["likes"].Select(id => User((string)id)));
            others.AddFirst(new JProperty("type", "others"));
            return new JObject { ["count"] = others["count"], ["groups"] = new JArray(others) };
        }

        IEnumerable<JObject> Around()
        {
            // The Foursquare API geocodes near as a place name; this stub only keeps venues whose
            // location.city equals it ignoring case, so a district or street address finds
            // nothing.
            if (Param("near") != null)
                return Venues().Where(v => string.Equals((string)v["location"]["city"], Param("near"), StringComparison.OrdinalIgnoreCase));
            if (Param("ll") == null)
                throw new ApiError(400, "param_error", "Must provide parameter ll or near");
            double[] ll = Param("ll").Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            double radius = Param("radius") == null ? double.MaxValue : double.Parse(Param("radius"), CultureInfo.InvariantCulture);
            return Venues().Where(v => Distance(v, ll) <= radius).OrderBy(v => Distance(v, ll));
        }

        double Distance(JObject venue, double[] ll)
        {
            double lat = (double)venue["location"]["lat"] * Math.PI / 180, toLat = ll[0] * Math.PI / 180, lng = ((double)venue["location"]["lng"] - ll[1]) * Math.PI / 180;
            double a = Math.Pow(Math.Sin((toLat - lat) / 2), 2) + Math.Cos(lat) * Math.Cos(toLat) * Math.Pow(Math.Sin(lng / 2), 2);
            return 12742000 * Math.Asin(Math.Sqrt(a));
        }

        JObject Explore(JObject me)
        {
            string meId = me == null ? null : (string)me["id"];
            Func<JObject, bool> visitedByFriend = v => v["visitors"].Any(id => me != null && me["friends"].Any(friend => (string)friend == (string)id));
            IEnumerable<JObject> venues = Around().Where(v => Contains(v["name"], Param("query")) || Contains(v["category"], Param("query")))
                .Where(v => Param("section") == null || (string)v["category"] == Param("section"))
                .Where(v => Param("novelty") == null || (Param("novelty") == "old") == v["visitors"].Any(id => (string)id == meId))
                .Where(v => Param("friendVisit") == null || (Param("friendVisit") == "visited") == visitedByFriend(v));
            JObject group = Items(Limit(venues.OrderByDescending(v => v["visitors"].Count())).Select(v => new JObject { ["venue"] = Summary(v) }));
            group.AddFirst(new JProperty("type", "Recommended Places"));
            return group;
        }

        IEnumerable<JObject> SearchUsers()
        {
            string[] fields = { "name", "email", "phone", "twitter", "fbid" };
            if (fields.All(field => Param(field) == null))
                throw new ApiError(400, "param_error", "Must provide one of name, email, phone, twitter or fbid");
            Func<JToken, string, bool> same = (value, field) => Param(field) != null && string.Equals((string)value, Param(field), StringComparison.OrdinalIgnoreCase);
            return _data["users"].Cast<JObject>().Where(u => same(u["firstName"], "name") || same(u["lastName"], "name") || fields.Skip(1).Any(field => same(u[field], field)));
        }
    }
}
