// Stand-in for the game's highscore server, which can't be had: an HttpListener on this machine.
// Each POST that names a player keeps that player's best score with the network last sent; every
// POST is answered with the whole table as JSON, best first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

public class ScoreServer : IDisposable {
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, (int network, int score)> best = new Dictionary<string, (int, int)>();

    public ScoreServer(string prefix) {
        listener.Prefixes.Add(prefix);
        listener.Start();
        Serve();
    }

    async void Serve() {
        while (true) {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string player = form["name"];
            if (!string.IsNullOrEmpty(player)) {
                int score = Math.Max(int.Parse(form["score"]), best.TryGetValue(player, out var old) ? old.score : 0);
                best[player] = (int.Parse(form["network"]), score);
            }
            var table = best.OrderByDescending(p => p.Value.score).Select(p => new { name = p.Key, p.Value.network, p.Value.score });
            byte[] answer = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { scores = table }));
            context.Response.OutputStream.Write(answer);
            context.Response.Close();
        }
    }

    public void Dispose() { listener.Close(); }
}
