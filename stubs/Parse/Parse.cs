// Stands in for the Parse SDK and the game's Parse server, in process: users, stored objects and remote
// config. Every call completes at once; an unreachable server faults it with ConnectionFailed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public static class ParseServer
    {
        internal static readonly Dictionary<string, ParseUser> Users = new Dictionary<string, ParseUser>();
        internal static readonly Dictionary<string, object> Config = new Dictionary<string, object>();

        private static readonly Dictionary<string, List<ParseObject>> _objects =
            new Dictionary<string, List<ParseObject>>();

        public static bool Reachable { get; set; } = true;

        public static void SetConfig(string key, object value)
        {
            Config[key] = Stored(value);
        }

        public static List<ParseObject> Objects(string className)
        {
            if (!_objects.TryGetValue(className, out List<ParseObject> list))
            {
                _objects[className] = list = new List<ParseObject>();
            }
            return list;
        }

        /// <summary>
        /// Unlike the Parse SDK, no request leaves the process: each task is already finished when
        /// returned, and it is faulted with ConnectionFailed while Reachable is false.
        /// </summary>
        internal static Task<T> Call<T>(Func<T> request)
        {
            try
            {
                if (!Reachable)
                {
                    throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "Parse server unreachable");
                }
                return Task.FromResult(request());
            }
            catch (ParseException e)
            {
                Debug.Log("Parse: " + e.Message);
                return Task.FromException<T>(e);
            }
        }

        /// <summary>
        /// Turns values into the types Parse hands back from JSON: whole numbers to long, fractions
        /// to double and lists to List&lt;object&gt;, so SetConfig("n", 3) later reads as 3L.
        /// string is tested before IEnumerable because a string enumerates its chars.
        /// </summary>
        private static object Stored(object value)
        {
            switch (value)
            {
                case int or long or short or byte or uint or ushort or sbyte:
                    return Convert.ToInt64(value);
                case float or double or decimal:
                    return Convert.ToDouble(value);
                case string:
                    return value;
                case IEnumerable list:
                    return list.Cast<object>().Select(Stored).ToList();
                default:
                    return value;
            }
        }

        [RuntimeInitializeOnLoadMethod]
        private static void ResetState()
        {
            Reachable = true;
            Users.Clear();
            Config.Clear();
            _objects.Clear();
            ParseConfig.Forget();
        }
    }

    public class ParseException : Exception
    {
        public enum ErrorCode
        {
            ConnectionFailed = 100,
            ObjectNotFound = 101,
            UsernameTaken = 202
        }

        public ParseException(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        public ErrorCode Code { get; private set; }
    }

    public class ParseObject
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }

        public object this[string key]
        {
            get { return _data[key]; }
            set { _data[key] = value; }
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className, o => true);
        }

        public Task SaveAsync()
        {
            return ParseServer.Call(() =>
            {
                List<ParseObject> stored = ParseServer.Objects(ClassName);
                // The store keeps this very object, not a copy, so later unsaved edits to it show
                // up in queries, which a Parse server would not see.
                if (!stored.Contains(this))
                {
                    stored.Add(this);
                }
                return this;
            });
        }

        internal object Value(string key)
        {
            return _data.TryGetValue(key, out object value) ? value : null;
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string _className;
        private readonly Func<ParseObject, bool> _match;

        internal ParseQuery(string className, Func<ParseObject, bool> match)
        {
            _className = className;
            _match = match;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            // Matching uses object.Equals on the stored values, so a field saved as int 3 does not
            // match 3L, while Parse compares numbers by value.
            return new ParseQuery<T>(_className, o => _match(o) && Equals(o.Value(key), value));
        }

        public Task<T> FirstOrDefaultAsync()
        {
            return ParseServer.Call(() => (T)ParseServer.Objects(_className).FirstOrDefault(_match));
        }
    }

    public class ParseUser : ParseObject
    {
        public ParseUser() : base("_User")
        {
        }

        public string Username { get; set; }

        public string Password { get; set; }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            return ParseServer.Call(() =>
                ParseServer.Users.TryGetValue(username, out ParseUser user) && user.Password == password
                    ? user
                    : throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password"));
        }

        public Task SignUpAsync()
        {
            return ParseServer.Call(() =>
            {
                if (ParseServer.Users.ContainsKey(Username))
                {
                    throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Username taken");
                }
                ParseServer.Users[Username] = this;
                return this;
            });
        }
    }

    public class ParseConfig
    {
        private static ParseConfig _current = new ParseConfig(new Dictionary<string, object>());

        private readonly Dictionary<string, object> _values;

        private ParseConfig(Dictionary<string, object> values)
        {
            _values = values;
        }

        public static ParseConfig CurrentConfig
        {
            get { return _current; }
        }

        public static Task<ParseConfig> GetAsync()
        {
            return ParseServer.Call(() => _current = new ParseConfig(new Dictionary<string, object>(ParseServer.Config)));
        }

        public bool TryGetValue<T>(string key, out T result)
        {
            result = default(T);
            if (!_values.TryGetValue(key, out object value))
            {
                return false;
            }
            try
            {
                result = value is T same ? same : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static void Forget()
        {
            _current = new ParseConfig(new Dictionary<string, object>());
        }
    }
}
