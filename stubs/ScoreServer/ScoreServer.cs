// Stand-in for the game's score server: one entry a device, kept in memory while the process runs. It serves
// Modules' five addresses by their last path segment. Start: dotnet run --project stubs/ScoreServer -- <url>
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public static class ScoreServer
{
    class Entry
    {
        public int id, score;
        public string name, weapon, indexAvatar, idDevice;
    }

    public static void Main(string[] args) => Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080").WaitForShutdown();

    public static WebApplication Start(string url)
    {
        var entries = new Dictionary<string, Entry>();
        var avatars = new Dictionary<string, byte[]>();
        WebApplication app = WebApplication.CreateBuilder().Build();
        app.Urls.Add(url);
        app.Map("{**path}", async (HttpContext context, string path) =>
        {
            string page = path?.Split('/').Last() ?? "";
            IFormCollection form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
            lock (entries)
            {
                if (path != null && path.Split('/').Reverse().Skip(1).FirstOrDefault() == "avatars")
                    return avatars.TryGetValue(page, out byte[] picture) ? Results.Bytes(picture, "image/jpeg") : Results.NotFound();
                List<Entry> ranked = entries.Values.OrderByDescending(e => e.score).ThenBy(e => e.id).ToList();
                switch (page)
                {
                    case "PostScore.php":
                        string device = form["idDevice"];
                        entries[device] = new Entry
                        {
                            id = entries.TryGetValue(device, out Entry old) ? old.id : entries.Count + 1,
                            idDevice = device,
                            name = form["name"],
                            score = int.Parse(form["score"]),
                            weapon = form["weapon"],
                            indexAvatar = form["indexAvatar"],
                        };
                        return Results.Text("Done");
                    case "GetScore.php":
                        int min = int.Parse(form["minScore"]);
                        int? max = form.ContainsKey("maxScore") ? int.Parse(form["maxScore"]) : null;
                        IEnumerable<string> rows = ranked.Where(e => e.score >= min && (max == null || e.score < max)).Take(int.Parse(form["limit"]))
                            .Select(e => $"{e.id};{e.name};{e.score};{e.weapon};{e.indexAvatar};{e.idDevice}\n");
                        return Results.Text(rows.Any() ? string.Concat(rows) : "null");
                    case "GetMyScore.php":
                        if (!entries.TryGetValue(form["idDevice"], out Entry mine)) return Results.Text("null");
                        int rank = ranked.Count(e => e.score > mine.score) + 1;
                        return Results.Text($"{mine.id};{mine.name};{mine.score};{rank};{mine.indexAvatar}");
                    case "UpAvatar.php":
                        IFormFile file = form.Files["fileUpload"];
                        using (var stream = new System.IO.MemoryStream())
                        {
                            file.CopyTo(stream);
                            avatars[file.FileName] = stream.ToArray();
                        }
                        return Results.Text("Done");
                }
                return Results.NotFound();
            }
        });
        app.Start();
        return app;
    }
}
