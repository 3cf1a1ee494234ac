/*
 * Runs the video web app in memory through WebApplicationFactory and drives its Videos pages over
 * HTTP, checking each outcome both in the responses and directly in the database. Create posts a
 * multipart form. The Edit, Delete and Clear posts go through PostForm, which adds an antiforgery
 * token that Token scrapes from a rendered page. Videos opens a fresh service scope to read the
 * table, so each check sees what the app stored. The last test listens on the SignalR hub and
 * checks that each playback URL sends exactly one message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using EXNP.Video.Player.Messaging;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using WaitApp.Remote.Service.Data;
using WaitApp.Remote.Service.Models;
using Xunit;

namespace WaitApp.Remote.Service.Tests
{
    // Each test starts the real app on its own SQLite file in a temp folder.
    public class VideosControllerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, holding the database and any video files the
        /// test writes.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("waitapp").FullName;
        private readonly WebApplicationFactory<Program> _factory;
        private readonly HttpClient _client;

        public VideosControllerTests()
        {
            // Only the connection string is overridden, pointing the app at a SQLite file in that
            // folder; everything else is the app's own startup.
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b =>
                b.UseSetting("ConnectionStrings:DefaultConnection", "Data Source=" + Path.Combine(_dir, "videos.db")));
            // Redirects are not followed, so tests can assert the 302 a successful post returns
            // and read its Location.
            _client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        }

        public void Dispose()
        {
            _factory.Dispose();
            // Pooled SQLite connections can keep the database file open after the factory is gone;
            // clearing the pools first lets the folder be deleted.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            Directory.Delete(_dir, true);
        }

        private Task<HttpResponseMessage> Create(string title, string path, byte[] image = null)
        {
            var form = new MultipartFormDataContent { { new StringContent(title), "Title" }, { new StringContent(path), "Path" } };
            // The image goes under the field name imageFile; without it the video is stored with a
            // null Image, as the first test checks.
            if (image != null) form.Add(new ByteArrayContent(image), "imageFile", "cover.png");
            return _client.PostAsync("/Videos/Create", form);
        }

        private List<Video> Videos()
        {
            // A new scope per call, because the database context is registered as a scoped
            // service.
            using var scope = _factory.Services.CreateScope();
            return scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Video.ToList();
        }

        /// <summary>
        /// Single fails the test when no video, or more than one, has the title.
        /// </summary>
        private Video Find(string title) => Videos().Single(v => v.Title == title);

        private async Task<string> Token(string url) =>
            Regex.Match(await _client.GetStringAsync(url), "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        private Task<HttpResponseMessage> PostForm(string url, string token, params (string, string)[] fields) =>
            _client.PostAsync(url, new FormUrlEncodedContent(fields.Append(("__RequestVerificationToken", token))
                .Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))));

        [Fact]
        public async Task CreateListDetailsAndEdit()
        {
            var image = new byte[] { 137, 80, 78, 71, 1, 2, 3 };
            Assert.Equal(HttpStatusCode.Redirect, (await Create("Intro", "/videos/intro.mp4", image)).StatusCode);
            await Create("Outro", "/videos/outro.mp4");
            // Same path as Intro: the test expects only Intro and Outro afterwards, so a second
            // video with an existing path is not added.
            await Create("Again", "/videos/intro.mp4");

            // Sorted here, since the stored order is not part of what is checked.
            Assert.Equal(new[] { "Intro", "Outro" }, Videos().Select(v => v.Title).OrderBy(t => t));
            var intro = Find("Intro");
            Assert.Equal(image, intro.Image);
            Assert.Null(Find("Outro").Image);
            var index = await _client.GetStringAsync("/");
            Assert.Contains("/Videos/Details/" + intro.ID, index);
            Assert.Contains("Outro", index);
            // The details page embeds the stored image bytes as Base64.
            Assert.Contains(Convert.ToBase64String(image), await _client.GetStringAsync("/Videos/Details/" + intro.ID));

            var edited = await PostForm("/Videos/Edit/" + intro.ID, await Token("/Videos/Edit/" + intro.ID), ("ID", intro.ID.ToString()),
                ("Title", "Intro (long cut)"), ("Path", intro.Path), ("Duration", "00:03:20"));
            Assert.Equal(HttpStatusCode.Redirect, edited.StatusCode);
            Assert.Equal(TimeSpan.FromSeconds(200), Find("Intro (long cut)").Duration);
            // The edit form sends no image, yet the stored image is kept.
            Assert.Equal(image, Find("Intro (long cut)").Image);
            Assert.Contains("Intro (long cut)", await _client.GetStringAsync("/Videos/Details/" + intro.ID));

        }

        [Fact]
        public async Task DeleteByIdConfirmAndPath()
        {
            foreach (var t in new[] { "A", "B", "C" }) await Create(t, "/videos/" + t + ".mp4");
            var a = Find("A");
            // A GET of Delete only shows the confirmation page; all three videos remain.
            Assert.Equal(HttpStatusCode.OK, (await _client.GetAsync("/Videos/Delete/" + a.ID)).StatusCode);
            Assert.Equal(3, Videos().Count);
            Assert.Equal(HttpStatusCode.Redirect, (await PostForm("/Videos/Delete/" + a.ID, await Token("/Videos/Delete/" + a.ID))).StatusCode);

            // A token taken from the index page is accepted too, and the confirmed delete
            // redirects to the site root.
            var confirmed = await PostForm("/Videos/Delete/" + Find("B").ID, await Token("/"));
            Assert.Equal(HttpStatusCode.Redirect, confirmed.StatusCode);
            Assert.Equal("/", confirmed.Headers.Location.OriginalString);

            // DeletePath takes the file path Base64Url-encoded in the query string, deletes on a
            // GET and answers 200 rather than a redirect.
            var byPath = await _client.GetAsync("/Videos/DeletePath?path=" + Base64UrlEncoder.Encode("/videos/C.mp4"));
            Assert.Equal(HttpStatusCode.OK, byPath.StatusCode);
            Assert.Empty(Videos());
        }

        [Fact]
        public async Task ClearAndDeleteMissingVideos()
        {
            var existing = Path.Combine(_dir, "here.mp4");
            File.WriteAllText(existing, "");
            // One video whose file exists on disk and one whose file was never written.
            await Create("Here", existing);
            await Create("Gone", Path.Combine(_dir, "gone.mp4"));

            // Only the entry whose file is missing on disk is removed.
            Assert.Equal(HttpStatusCode.OK, (await _client.GetAsync("/Videos/DeleteMissingVideos")).StatusCode);
            Assert.Equal("Here", Assert.Single(Videos()).Title);

            await _client.GetAsync("/Videos/Clear");
            // A GET of Clear removes nothing; only the post with a token empties the table.
            Assert.Single(Videos());
            Assert.Equal(HttpStatusCode.Redirect, (await PostForm("/Videos/Clear", await Token("/"))).StatusCode);
            Assert.Empty(Videos());
        }

        [Fact]
        public async Task UnknownIdsAndBadPathsAnswerNotFound()
        {
            await Create("Kept", "/videos/kept.mp4");
            var unknown = Guid.NewGuid();
            // Missing IDs, unknown IDs, a blank path, a path that is not valid Base64Url, and a
            // valid encoding of a path no video has.
            var urls = new[]
            {
                "/Videos/Details", "/Videos/Details/" + unknown, "/Videos/Edit", "/Videos/Edit/" + unknown,
                "/Videos/Delete", "/Videos/Delete/" + unknown, "/Videos/DeletePath?path=%20",
                "/Videos/DeletePath?path=not+base64url!", "/Videos/DeletePath?path=" + Base64UrlEncoder.Encode("/videos/none.mp4")
            };
            foreach (var url in urls)
                Assert.True((await _client.GetAsync(url)).StatusCode == HttpStatusCode.NotFound, url);
            // None of these requests removed the stored video.
            Assert.Single(Videos());
        }

        [Fact]
        public async Task PlaybackActionsSendOneMessageEachToHubClients()
        {
            await Create("Intro", "/videos/intro.mp4");
            var intro = Find("Intro");
            // Unbounded, so messages queue in arrival order until each Send reads the next one.
            var received = Channel.CreateUnbounded<JsonElement>();
            await using var hub = new HubConnectionBuilder()
                .WithUrl(new Uri(_factory.Server.BaseAddress, "videoControlMessageHub"), o =>
                {
                    // The test server has no network socket, so the hub is reached by long polling
                    // through the in-memory handler from CreateHandler.
                    o.Transports = HttpTransportType.LongPolling;
                    o.HttpMessageHandlerFactory = _ => _factory.Server.CreateHandler();
                })
                .Build();
            // Each message is kept as raw JSON so that its property names and null values can be
            // checked.
            hub.On<JsonElement>("Send", m => received.Writer.TryWrite(m));
            await hub.StartAsync();

            async Task<JsonElement> Send(string url)
            {
                Assert.Equal(HttpStatusCode.Redirect, (await _client.GetAsync(url)).StatusCode);
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                // Each action URL must redirect and then produce one message within 10 seconds; on
                // timeout the read is cancelled and the test fails.
                return await received.Reader.ReadAsync(timeout.Token);
            }

            // URL names map to the enum values sent: ResetHard sends HARDRESET and ResetSoft sends
            // SOFTRESET.
            var actions = new Dictionary<string, VideoControlAction>
            {
                ["Play"] = VideoControlAction.PLAY, ["Pause"] = VideoControlAction.PAUSE, ["Stop"] = VideoControlAction.STOP,
                ["Restart"] = VideoControlAction.RESTART, ["Rewind"] = VideoControlAction.REWIND,
                ["Fastforward"] = VideoControlAction.FASTFORWARD, ["ResetHard"] = VideoControlAction.HARDRESET,
                ["ResetSoft"] = VideoControlAction.SOFTRESET
            };
            // Each request is paired with the next message read, so the dictionary's order does
            // not matter, but an extra or missing message shifts the pairs and fails a check.
            foreach (var (name, action) in actions)
            {
                var message = await Send("/Videos/" + name);
                Assert.Equal((int)action, message.GetProperty("action").GetInt32());
                if (name == "Play")
                {
                    // Play with no ID sends a null title and path.
                    Assert.Equal(JsonValueKind.Null, message.GetProperty("title").ValueKind);
                    Assert.Equal(JsonValueKind.Null, message.GetProperty("path").ValueKind);
                }
            }

            // Play with an ID fills title and path from the stored video.
            var play = await Send("/Videos/Play/" + intro.ID);
            Assert.Equal((int)VideoControlAction.PLAY, play.GetProperty("action").GetInt32());
            Assert.Equal("Intro", play.GetProperty("title").GetString());
            Assert.Equal(intro.Path, play.GetProperty("path").GetString());

            // An unknown video sends nothing: the next message is the Pause after it.
            await _client.GetAsync("/Videos/Play/" + Guid.NewGuid());
            Assert.Equal((int)VideoControlAction.PAUSE, (await Send("/Videos/Pause")).GetProperty("action").GetInt32());
        }
    }
}
