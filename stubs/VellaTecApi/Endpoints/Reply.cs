// Replaces the backend's HTTP conventions: Newtonsoft bodies, bearer checks and the DomainValidations error shape
using System.Globalization;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using VellaTec.Client.Application.Model;
using VellaTecApi.Models;
using VellaTecApi.Services;

namespace VellaTecApi.Endpoints
{
    public static class Reply
    {
        // Newtonsoft defaults as the client reads them, without nulls; Success and ErrorCode are the
        // client's own, and read-only members are derived by the client.
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new ResponseContractResolver(), NullValueHandling = NullValueHandling.Ignore };

        private class ResponseContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= member.DeclaringType == typeof(ResponseBase) || (!property.Writable && member.DeclaringType.Assembly == typeof(ResponseBase).Assembly);
                return property;
            }
        }

        public static IResult Json(object body, int statusCode = 200) =>
            Results.Content(JsonConvert.SerializeObject(body, settings), "application/json", Encoding.UTF8, statusCode);

        // Read by the client as ValidationProblemDetails: the code names an ErrorCode member.
        public static IResult Error(string errorCode) =>
            Json(new { errors = new Dictionary<string, string[]> { ["DomainValidations"] = new[] { errorCode } } }, 400);

        public static async Task<T> ReadAsync<T>(HttpContext context)
        {
            using var reader = new StreamReader(context.Request.Body);
            return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
        }

        // The client formats numbers with the current culture, so a comma may stand for the point.
        public static double Number(HttpContext context, string name) =>
            double.Parse(context.Request.Query[name].ToString().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);

        public static int? Int(HttpContext context, string name) =>
            int.TryParse(context.Request.Query[name], out int value) ? value : null;

        public static TEnum Enum<TEnum>(HttpContext context, string name) where TEnum : struct =>
            System.Enum.Parse<TEnum>(context.Request.Query[name].ToString(), true);

        public static Units Units(HttpContext context) => new Units
        {
            TemperatureUnit = Enum<TemperatureUnit>(context, "temperatureUnit"),
            DistanceUnit = Enum<DistanceUnit>(context, "distanceUnit")
        };

        // A handler for signed-in callers: 401 without a valid bearer token.
        public static Func<HttpContext, Task<IResult>> Authed(Store store, Func<HttpContext, User, Task<IResult>> handler) =>
            async context =>
            {
                var user = store.UserOf(context.Request);
                return user == null ? Results.Unauthorized() : await handler(context, user);
            };
    }
}
