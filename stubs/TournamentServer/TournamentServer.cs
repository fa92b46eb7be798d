// Stand-in for the tournament server (the "Duels" REST service DuelsManager calls at https://api.amazonpinata.com/v1),
// written for this project. An HttpListener on 127.0.0.1 (a free port) answers the nine calls: register (the device's
// public key arrives RSA-encrypted, PKCS#1 v1.5, to this server's own key pair; the player token goes back encrypted to
// the device key), auth (the token, re-encrypted to the server key, opens a session), the live tournament list, enter
// tournament / match, match details, leaderboard (ranked from the scores sent), submit score and prize claim (the claim
// address goes back encrypted to the device key). Tournaments come from tournaments.json beside this file (hours
// relative to the server's first start). Prizes are awarded by rank once a tournament has ended; a claimed prize is
// fulfilled (its claim address is the prize). A score is taken only for an entered attempt that has none yet. The
// server keeps its state (keys, tournaments with their times, matches, entries and scores, players, awards and
// claims; not the sessions) in a state file, written after every call and read back when it starts. MapForGame
// points the game's API host here and puts the server's public key and API key in the game's remote settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;

namespace StandIn
{
    public sealed class TournamentServer : IDisposable
    {
        /// <summary>The host in DuelsManager's base URL.</summary>
        public const string GameHost = "api.amazonpinata.com";
        /// <summary>The remote-settings keys the game reads its keys from.</summary>
        public const string PublicKeySetting = "DuelsGamePublicKey";
        public const string ApiKeySetting = "DuelsGameApiKey";

        private sealed class Player { public string id, token, devicePublicKey, name; }
        private sealed class Entry { public string playerId, playerName; public int score, lastScore, attempts, scored; public long scoreDate; }
        private sealed class Awarded { public string id, playerId, matchId, bundleTitle, status = "UNCLAIMED"; }
        private sealed class Match { public string id; [JsonIgnore] public Tournament tournament; public List<Entry> entries = new List<Entry>(); }
        private sealed class Tournament
        {
            [JsonIgnore] public JsonObject data;
            public string id;
            public long start, end;
            public bool awarded;
            public List<Match> matches = new List<Match>();
        }
        /// <summary>What the state file holds.</summary>
        private sealed class State
        {
            public string key, apiKey;
            public int nextId;
            public Dictionary<string, Player> players;
            public List<Tournament> tournaments;
            public Dictionary<string, Awarded> awards;
        }
        private static readonly JsonSerializerOptions stateOptions = new JsonSerializerOptions { IncludeFields = true };

        private readonly RSA key = RSA.Create(2048);
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> sessions = new Dictionary<string, Player>();
        private readonly List<Tournament> tournaments = new List<Tournament>();
        private readonly Dictionary<string, Match> matches = new Dictionary<string, Match>();
        private readonly Dictionary<string, Awarded> awards = new Dictionary<string, Awarded>();
        private readonly string stateFile;
        private int nextId;

        public string Address { get; }
        public string GamePublicKey { get; }
        public string ApiKey { get; } = Guid.NewGuid().ToString("N");

        private TournamentServer(string _dataFile, string _stateFile)
        {
            stateFile = _stateFile;
            long now = Now();
            JsonNode root = JsonNode.Parse(File.ReadAllText(_dataFile), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            JsonObject[] data = root["tournaments"].AsArray().Cast<JsonObject>().ToArray();
            if (File.Exists(stateFile))
            {
                // A later start: the state of the earlier ones, with the tournaments' times of the first start.
                State state = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), stateOptions);
                key.ImportPkcs8PrivateKey(Convert.FromBase64String(state.key), out _);
                ApiKey = state.apiKey;
                nextId = state.nextId;
                foreach (KeyValuePair<string, Player> p in state.players) players.Add(p.Key, p.Value);
                foreach (KeyValuePair<string, Awarded> a in state.awards) awards.Add(a.Key, a.Value);
                foreach (Tournament tournament in state.tournaments)
                {
                    tournament.data = data.First(t => (string)t["tournamentId"] == tournament.id);
                    foreach (Match match in tournament.matches)
                    {
                        match.tournament = tournament;
                        matches[match.id] = match;
                    }
                    tournaments.Add(tournament);
                }
            }
            else
            {
                foreach (JsonObject t in data)
                {
                    Tournament tournament = new Tournament { data = t, id = (string)t["tournamentId"] };
                    tournament.start = now + (long)((double)t["startHours"] * 3600000d);
                    tournament.end = now + (long)((double)t["endHours"] * 3600000d);
                    // Scores already sent by other players: they sit in the tournament's first match.
                    Match first = NewMatch(tournament);
                    foreach (JsonNode s in t["scores"]?.AsArray() ?? new JsonArray())
                    {
                        first.entries.Add(new Entry { playerId = "p" + (++nextId), playerName = (string)s["playerName"], score = (int)s["score"], lastScore = (int)s["score"] });
                    }
                    tournaments.Add(tournament);
                }
                Save();
            }
            GamePublicKey = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "127.0.0.1:" + port;
            listener.Prefixes.Add("http://" + Address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "TournamentServer" }.Start();
        }

        /// <summary>
        /// Starts a server on a free port of 127.0.0.1 with the state of _stateFile (default: a new file in the temp folder;
        /// a missing file starts afresh) and the tournaments of _dataFile (default: tournaments.json beside this assembly).
        /// </summary>
        public static TournamentServer Start(string _stateFile = null, string _dataFile = null)
        {
            return new TournamentServer(_dataFile ?? Path.Combine(AppContext.BaseDirectory, "TournamentServer", "tournaments.json"),
                _stateFile ?? Path.Combine(Path.GetTempPath(), "tournament-server-" + Guid.NewGuid().ToString("N") + ".json"));
        }

        /// <summary>The host's part: the game's API host goes to this server, and the game's key settings hold this server's keys.</summary>
        public TournamentServer MapForGame()
        {
            Settings.Set("host." + GameHost, Address);
            Settings.Set("remote." + PublicKeySetting, GamePublicKey);
            Settings.Set("remote." + ApiKeySetting, ApiKey);
            return this;
        }

        /// <summary>An operator closes a tournament now (its end date becomes the past); prizes are awarded on the next look.</summary>
        public void EndTournament(string _tournamentId)
        {
            lock (this)
            {
                tournaments.First(t => t.id == _tournamentId).end = Now() - 1000L;
                Save();
            }
        }

        public void Dispose()
        {
            listener.Close();
            if (Settings.Get("host." + GameHost) == Address)
            {
                Settings.Set("host." + GameHost, null);
                Settings.HostMap.Remove(GameHost);
                Settings.Set("remote." + PublicKeySetting, null);
                Settings.Set("remote." + ApiKeySetting, null);
            }
        }

        private static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        private void Save()
        {
            State state = new State { key = Convert.ToBase64String(key.ExportPkcs8PrivateKey()), apiKey = ApiKey, nextId = nextId, players = players, tournaments = tournaments, awards = awards };
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(stateFile)));
            File.WriteAllText(stateFile, JsonSerializer.Serialize(state, stateOptions));
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                int code;
                string reply;
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (this)
                    {
                        code = Answer(context.Request, body.Length > 0 ? JsonNode.Parse(body) : null, out reply);
                        Save();
                    }
                }
                catch (Exception e)
                {
                    code = 400;
                    reply = Message(e.Message);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Message(string _text) { return new JsonObject { ["message"] = _text }.ToJsonString(); }

        private int Answer(HttpListenerRequest _request, JsonNode _body, out string _reply)
        {
            string[] path = _request.Url.AbsolutePath.Trim('/').Split('/');
            if (path.Length > 0 && path[0] == "v1") path = path.Skip(1).ToArray();
            string route = _request.HttpMethod + " " + string.Join("/", path.Select((p, i) => i == 1 && (path[0] == "matches" || path[0] == "tournaments") ? "{id}" : p));
            _reply = Message("Forbidden");
            if (_request.Headers["x-api-key"] != ApiKey) return 403;

            if (route == "POST players/register")
            {
                string devicePublicKey = Encoding.UTF8.GetString(key.Decrypt(Convert.FromBase64String((string)_body["encryptedPayload"]), RSAEncryptionPadding.Pkcs1));
                Player player = new Player { id = "p" + (++nextId), token = Guid.NewGuid().ToString("N"), devicePublicKey = devicePublicKey };
                players[(string)_body["advertisingId"]] = player;
                _reply = new JsonObject { ["encryptedPlayerToken"] = EncryptTo(devicePublicKey, player.token), ["externalPlayerId"] = player.id }.ToJsonString();
                return 200;
            }
            if (route == "POST players/auth")
            {
                Player player;
                if (!players.TryGetValue((string)_body["advertisingId"] ?? "", out player) || Encoding.UTF8.GetString(key.Decrypt(Convert.FromBase64String((string)_body["encryptedPayload"]), RSAEncryptionPadding.Pkcs1)) != player.token)
                {
                    _reply = Message("Unknown player or token");
                    return 401;
                }
                player.name = (string)_body["playerName"];
                string sessionId = Guid.NewGuid().ToString("N");
                sessions[sessionId] = player;
                _reply = new JsonObject { ["sessionId"] = sessionId, ["sessionApiKey"] = ApiKey, ["sessionExpirationDate"] = Now() + 3600000L }.ToJsonString();
                return 200;
            }

            Player me;
            if (!sessions.TryGetValue(_request.Headers["session-id"] ?? "", out me))
            {
                _reply = Message("No session");
                return 401;
            }
            long now = Now();
            switch (route)
            {
                case "GET tournaments":
                    JsonArray live = new JsonArray(tournaments.Where(t => t.start <= now && now < t.end).Select(t => (JsonNode)Details(t)).ToArray());
                    _reply = live.Count == 0 ? "" : new JsonObject { ["tournaments"] = live }.ToJsonString();
                    return live.Count == 0 ? 204 : 200;
                case "POST tournaments/{id}/enter":
                    Tournament tournament = tournaments.First(t => t.id == path[1]);
                    if (now >= tournament.end) return Fail("Tournament has ended", out _reply);
                    Match match = tournament.matches.FirstOrDefault(m => m.entries.Any(e => e.playerId == me.id)) ?? tournament.matches.LastOrDefault(m => m.entries.Count < (int)tournament.data["playersPerMatch"]) ?? NewMatch(tournament);
                    return Enter(match, me, out _reply);
                case "POST matches/{id}/enter":
                    return Enter(matches[path[1]], me, out _reply);
                case "PUT matches/{id}/score":
                    Entry entry = matches[path[1]].entries.FirstOrDefault(e => e.playerId == me.id);
                    if (entry == null || now >= matches[path[1]].tournament.end) return Fail("Not in this match or the tournament has ended", out _reply);
                    if (entry.scored >= entry.attempts) return Fail("No unused attempt", out _reply);
                    entry.scored++;
                    entry.lastScore = (int)_body["score"];
                    entry.score = Math.Max(entry.score, entry.lastScore);
                    entry.scoreDate = now;
                    _reply = "{}";
                    return 200;
                case "GET matches/{id}":
                    return MatchDetails(matches[path[1]], me, out _reply);
                case "GET matches/{id}/leaderboard":
                    return Leaderboard(matches[path[1]], me, _request.QueryString, out _reply);
                case "POST prizes/claim":
                    JsonArray claimed = new JsonArray(), failed = new JsonArray();
                    foreach (string id in _body["awardedPrizeIds"].AsArray().Select(n => (string)n))
                    {
                        Awarded award;
                        if (id == null || !awards.TryGetValue(id, out award) || award.playerId != me.id)
                        {
                            failed.Add(id);
                            continue;
                        }
                        award.status = "FULFILLED";
                        string address = (string)Bundle(award)["claimUrl"] + "?prize=" + award.id;
                        claimed.Add(new JsonObject { ["matchId"] = award.matchId, ["encryptedPrizeInfo"] = EncryptTo(me.devicePublicKey, address), ["prizeInfotype"] = "URL", ["status"] = award.status });
                    }
                    _reply = new JsonObject { ["prizes"] = claimed, ["failedAwardedPrizeIds"] = failed }.ToJsonString();
                    return 200;
            }
            return Fail("No such call: " + route, out _reply);
        }

        private static int Fail(string _message, out string _reply)
        {
            _reply = Message(_message);
            return 400;
        }

        private static string EncryptTo(string _publicKey, string _text)
        {
            using (RSA device = RSA.Create())
            {
                device.ImportSubjectPublicKeyInfo(Convert.FromBase64String(_publicKey), out _);
                return Convert.ToBase64String(device.Encrypt(Encoding.UTF8.GetBytes(_text), RSAEncryptionPadding.Pkcs1));
            }
        }

        private Match NewMatch(Tournament _tournament)
        {
            Match match = new Match { id = "m" + (++nextId), tournament = _tournament };
            _tournament.matches.Add(match);
            matches[match.id] = match;
            return match;
        }

        private JsonObject Details(Tournament _t)
        {
            JsonObject o = new JsonObject();
            foreach (string field in new[] { "title", "subtitle", "description", "imageUrl", "matchesPerPlayer", "playerAttemptsPerMatch", "playersPerMatch", "prizeBundles" })
            {
                if (_t.data[field] != null) o[field] = _t.data[field].DeepClone();
            }
            o["tournamentId"] = _t.id;
            o["dateStart"] = _t.start;
            o["dateEnd"] = _t.end;
            o["canEnter"] = Now() < _t.end;
            return o;
        }

        private int Enter(Match _match, Player _me, out string _reply)
        {
            Entry entry = _match.entries.FirstOrDefault(e => e.playerId == _me.id);
            if (entry == null)
            {
                _match.entries.Add(entry = new Entry { playerId = _me.id });
            }
            entry.playerName = _me.name;
            if (entry.attempts >= (int)_match.tournament.data["playerAttemptsPerMatch"] || Now() >= _match.tournament.end) return Fail("No attempts left", out _reply);
            entry.attempts++;
            _reply = new JsonObject { ["matchId"] = _match.id, ["tournamentId"] = _match.tournament.id, ["metadata"] = (string)_match.tournament.data["metadata"] ?? "", ["attemptsRemaining"] = (int)_match.tournament.data["playerAttemptsPerMatch"] - entry.attempts }.ToJsonString();
            return 200;
        }

        /// <summary>Best score first; equal scores keep the order they were first sent in.</summary>
        private static List<Entry> Ranked(Match _match)
        {
            return _match.entries.OrderByDescending(e => e.score).ThenBy(e => e.scoreDate).ToList();
        }

        private JsonObject Bundle(Awarded _award)
        {
            return matches[_award.matchId].tournament.data["prizeBundles"].AsArray().Cast<JsonObject>().First(b => (string)b["title"] == _award.bundleTitle);
        }

        /// <summary>Once a tournament has ended, each player of each match gets the prize bundle covering their rank.</summary>
        private void AwardIfEnded(Tournament _t)
        {
            if (_t.awarded || Now() < _t.end) return;
            _t.awarded = true;
            foreach (Match match in _t.matches)
            {
                List<Entry> ranked = Ranked(match);
                for (int i = 0; i < ranked.Count; i++)
                {
                    JsonObject bundle = (_t.data["prizeBundles"]?.AsArray() ?? new JsonArray()).Cast<JsonObject>().FirstOrDefault(b => (int)b["rankFrom"] <= i + 1 && i + 1 <= (int)b["rankTo"]);
                    if (bundle == null) continue;
                    Awarded award = new Awarded { id = "a" + (++nextId), playerId = ranked[i].playerId, matchId = match.id, bundleTitle = (string)bundle["title"] };
                    awards[award.id] = award;
                }
            }
        }

        private int MatchDetails(Match _match, Player _me, out string _reply)
        {
            AwardIfEnded(_match.tournament);
            Entry entry = _match.entries.FirstOrDefault(e => e.playerId == _me.id) ?? new Entry();
            JsonArray awarded = new JsonArray(awards.Values.Where(a => a.matchId == _match.id && a.playerId == _me.id).Select(a => (JsonNode)new JsonObject { ["awardedPrizeId"] = a.id, ["status"] = a.status, ["prizeTitle"] = a.bundleTitle }).ToArray());
            int attemptsRemaining = (int)_match.tournament.data["playerAttemptsPerMatch"] - entry.attempts;
            _reply = new JsonObject
            {
                ["matchId"] = _match.id, ["score"] = entry.score, ["lastScore"] = entry.lastScore, ["scoreDate"] = entry.scoreDate,
                ["attemptsRemaining"] = attemptsRemaining, ["canEnter"] = attemptsRemaining > 0 && Now() < _match.tournament.end,
                ["awardedPrizes"] = awarded, ["tournamentDetails"] = Details(_match.tournament)
            }.ToJsonString();
            return 200;
        }

        /// <summary>?limit=N: the top N; ?currentPlayerNeighbors=N: the N above and below the player (and the player), at most limit.</summary>
        private int Leaderboard(Match _match, Player _me, System.Collections.Specialized.NameValueCollection _query, out string _reply)
        {
            List<Entry> ranked = Ranked(_match);
            int mine = ranked.FindIndex(e => e.playerId == _me.id);
            if (mine < 0) return Fail("Not in this match", out _reply);
            Func<int, JsonObject> item = i => new JsonObject { ["externalPlayerId"] = ranked[i].playerId, ["isCurrentPlayer"] = i == mine, ["playerName"] = ranked[i].playerName, ["rank"] = i + 1, ["score"] = ranked[i].score };
            int limit = _query["limit"] != null ? int.Parse(_query["limit"]) : ranked.Count;
            int from = 0, to = ranked.Count - 1;
            if (_query["currentPlayerNeighbors"] != null)
            {
                int n = int.Parse(_query["currentPlayerNeighbors"]);
                from = Math.Max(0, mine - n);
                to = Math.Min(ranked.Count - 1, mine + n);
            }
            to = Math.Min(to, from + limit - 1);
            _reply = new JsonObject
            {
                ["currentPlayer"] = item(mine),
                ["leaderboard"] = new JsonArray(Enumerable.Range(from, Math.Max(0, to - from + 1)).Select(i => (JsonNode)item(i)).ToArray())
            }.ToJsonString();
            return 200;
        }
    }
}
