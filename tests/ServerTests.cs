/*
 * Integration tests that start the real server host and check it over HTTP, MQTT over WebSocket
 * and its service containers. ServerFixture builds the host through Program.CreateHostBuilder on a
 * free loopback port, with data and temp folders under a fresh root, reads back the bound address
 * and removes the root on dispose. Through IClassFixture, xUnit gives every test in ServerTests
 * one shared fixture instance. Files, retained messages and container registrations that one test
 * leaves behind are therefore visible to the others.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Melmedex.Artemis.Contracts.Data;
using Melmedex.Artemis.Contracts.Data.Administrative;
using Melmedex.Artemis.Data.Contracts.Util;
using Melmedex.Artemis.Data.Contracts.Util.Json;
using Melmedex.Artemis.Legacy.Communication;
using Melmedex.Artemis.Module.Contracts;
using Melmedex.Artemis.Module.Contracts.Messaging;
using Melmedex.Artemis.Module.Contracts.Persistence;
using Melmedex.Artemis.Module.Contracts.Progress;
using Melmedex.Artemis.Server;
using Melmedex.Artemis.Server.Hosting.Modules;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MQTTnet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity;
using Xunit;

namespace Melmedex.Artemis.Server.Tests
{
    /// <summary>
    /// Starts the server as Program does, with fresh data and temp folders, once for the tests below.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public IHost Host { get; }
        public string DataPath { get; }
        public int Port { get; }
        public HttpClient Http { get; }
        /// <summary>
        /// Unique per fixture because the Guid is formatted with "N" (32 hex digits, no hyphens),
        /// so parallel runs never share data or temp folders; Dispose deletes this whole tree.
        /// </summary>
        private readonly string _root;

        public ServerFixture()
        {
            _root = Path.Combine(Path.GetTempPath(), "server-tests", Guid.NewGuid().ToString("N"));
            DataPath = Path.Combine(_root, "data");
            // Port 0 lets the operating system pick a free port, and the data and temp folders are
            // passed as command-line arguments in Section:Key=value form.
            Host = Program.CreateHostBuilder(new[]
            {
                "--urls", "http://127.0.0.1:0",
                "--DirectoryService:DataPath=" + DataPath,
                "--DirectoryService:TempPath=" + Path.Combine(_root, "temp")
            }).Build();
            Host.Start();
            string address = Host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
            Port = new Uri(address).Port;
            Http = new HttpClient { BaseAddress = new Uri(address) };
        }

        public void Dispose()
        {
            Http.Dispose();
            // Waiting for the stop before deleting means the server no longer holds files under
            // the root when the recursive delete runs.
            Host.StopAsync().Wait();
            Host.Dispose();
            Directory.Delete(_root, true);
        }
    }

    /// <summary>
    /// Each test reaches the server through the shared fixture, either by HTTP on its address or by
    /// resolving services from Host.Services.
    /// </summary>
    public class ServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public ServerTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task MessagingEndpointIsTheBrokersWebSocket()
        {
            // The endpoint must report MQTT over a WebSocket at /mqtt on the same port as HTTP,
            // not duplex.
            JObject endpoint = JObject.Parse(await _server.Http.GetStringAsync("api/system/messaging"));

            Assert.Equal("MessagingEndpoint", (string?)endpoint["discriminator"]);
            Assert.Equal($"ws://127.0.0.1:{_server.Port}/mqtt", (string?)endpoint["uri"]);
            Assert.Equal("MQTT", (string?)endpoint["protocol"]);
            Assert.False((bool)endpoint["duplex"]!);
        }

        [Fact]
        public async Task OpenApiDocumentCarriesStartupsInfo()
        {
            // The generated OpenAPI document must carry the title, version and description, and
            // list the messaging route.
            JObject document = JObject.Parse(await _server.Http.GetStringAsync("swagger/v1/swagger.json"));

            Assert.Equal("Artemis API", (string?)document["info"]!["title"]);
            Assert.Equal("v1", (string?)document["info"]!["version"]);
            Assert.Equal("A physics exposure and solver management API for engineering simulation.", (string?)document["info"]!["description"]);
            Assert.NotNull(document["paths"]!["/api/system/messaging"]);
        }

        [Fact]
        public async Task PublishedMessagesReachLaterSubscribers()
        {
            // The message is published before any client connects, so receiving it later shows the
            // broker keeps it as a retained message on that topic.
            var sent = new MessagingEndpoint { Duplex = true, Protocol = "test", Uri = "ws://test" };
            _server.Host.Services.GetRequiredService<IMessagePublisher>().Publish("test/endpoint", sent);

            using IMqttClient client = new MqttClientFactory().CreateMqttClient();
            var received = new System.Collections.Concurrent.BlockingCollection<(string Topic, string Payload)>();
            // Messages are queued in a blocking collection so the test can wait for each one with
            // a timeout instead of racing the broker.
            client.ApplicationMessageReceivedAsync += e =>
            {
                received.Add((e.ApplicationMessage.Topic, e.ApplicationMessage.ConvertPayloadToString()));
                return Task.CompletedTask;
            };
            await client.ConnectAsync(new MqttClientOptionsBuilder()
                .WithWebSocketServer(o => o.WithUri($"ws://127.0.0.1:{_server.Port}/mqtt")).Build());
            await client.SubscribeAsync("test/endpoint");

            // Waits at most 10 seconds; the payload is read as the base ArtemisDto through the
            // inheritance converter and must come back as a MessagingEndpoint with equal fields.
            Assert.True(received.TryTake(out var retained, TimeSpan.FromSeconds(10)));
            var read = Assert.IsType<MessagingEndpoint>(JsonConvert.DeserializeObject<ArtemisDto>(retained.Payload, ArtemisJsonInheritanceConverter.Instance));
            Assert.Equal((sent.Duplex, sent.Protocol, sent.Uri), (read.Duplex, read.Protocol, read.Uri));

            await client.SubscribeAsync("progress/MessagingEndpoint");
            // A report made through the reporter resolved in a scope must appear on "progress/"
            // followed by the type name, here progress/MessagingEndpoint.
            using (IServiceScope scope = _server.Host.Services.CreateScope())
            {
                scope.ServiceProvider.GetRequiredService<IProgressReporter<MessagingEndpoint>>().Report(sent);
            }
            Assert.True(received.TryTake(out var progress, TimeSpan.FromSeconds(10)));
            Assert.Equal("progress/MessagingEndpoint", progress.Topic);
            await client.DisconnectAsync();
        }

        [Fact]
        public async Task ProjectArchiveRestoresTheDataFolder()
        {
            string data = _server.DataPath;
            // Files go straight into the data folder, one nested two levels deep, so the archive
            // has to keep relative paths with forward slashes.
            File.WriteAllText(Path.Combine(data, "top.txt"), "top");
            Directory.CreateDirectory(Path.Combine(data, "a", "b"));
            File.WriteAllText(Path.Combine(data, "a", "b", "deep.txt"), "deep");

            byte[] zip = await _server.Http.GetByteArrayAsync("api/system/project");
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                Assert.NotNull(archive.GetEntry("top.txt"));
                Assert.NotNull(archive.GetEntry("a/b/deep.txt"));
                using var ini = new StreamReader(archive.GetEntry("project.ini")!.Open());
                // The server adds a project.ini entry holding the DTO version next to the data
                // files.
                Assert.Contains("version=" + DtoUtil.DtoVersion, ini.ReadToEnd());
            }

            // Deleting, changing and adding files before the upload checks that a restore replaces
            // the folder instead of merging into it.
            File.Delete(Path.Combine(data, "top.txt"));
            File.WriteAllText(Path.Combine(data, "a", "b", "deep.txt"), "changed");
            File.WriteAllText(Path.Combine(data, "new.txt"), "new");
            (await _server.Http.PutAsync("api/system/project", new ByteArrayContent(zip))).EnsureSuccessStatusCode();

            // After the restore only the archived files remain: new.txt is gone, top.txt is back,
            // deep.txt holds its old text, and project.ini is not written into the folder.
            var files = Directory.GetFiles(data, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(data, f).Replace('\\', '/')).OrderBy(f => f);
            Assert.Equal(new[] { "a/b/deep.txt", "top.txt" }, files);
            Assert.Equal("deep", File.ReadAllText(Path.Combine(data, "a", "b", "deep.txt")));

            // A body that is not a zip must fail and leave the restored folder as it was, which
            // the later top.txt check confirms.
            Assert.False((await _server.Http.PutAsync("api/system/project", new StringContent("not a zip"))).IsSuccessStatusCode);
            Assert.Equal("top", File.ReadAllText(Path.Combine(data, "top.txt")));
        }

        [Fact]
        public void PersistedAndTemporaryFolders()
        {
            IFileManager files = _server.Host.Services.GetRequiredService<IFileManager>();
            Guid id = Guid.NewGuid();
            files.CreatePersisted(ModuleIdentifier.GeneralSystem, id);
            // A folder whose name is not a GUID, placed under the module's persistence folder,
            // must be ignored by GetAllPersistedIds.
            Directory.CreateDirectory(Path.Combine(files.RootPersistenceDirectory, nameof(ModuleIdentifier.GeneralSystem), "not-a-guid"));

            Assert.True(files.TryGetPersisted(ModuleIdentifier.GeneralSystem, id, out IPersistedDirectory? found));
            Assert.Equal(id, found!.Id);
            Assert.Equal(new[] { id }, files.GetAllPersistedIds(ModuleIdentifier.GeneralSystem));
            // Creating an existing id throws; deleting returns true once and false for an id that
            // is already gone.
            Assert.Throws<InvalidOperationException>(() => files.CreatePersisted(ModuleIdentifier.GeneralSystem, id));
            Assert.True(files.DeletePersistedData(ModuleIdentifier.GeneralSystem, id));
            Assert.False(files.DeletePersistedData(ModuleIdentifier.GeneralSystem, id));
            Assert.False(files.TryGetPersisted(ModuleIdentifier.GeneralSystem, id, out _));

            // The number of direct subfolders of RootTempDirectory stays the same although
            // temp.Path exists, so the temporary folder is not a new direct child there; Dispose
            // deletes it.
            int before = Directory.GetDirectories(files.RootTempDirectory).Length;
            ITemporaryDirectory temp = files.CreateTemporary();
            Assert.Equal(before, Directory.GetDirectories(files.RootTempDirectory).Length);
            string path = temp.Path;
            Assert.True(Directory.Exists(path));
            temp.Dispose();
            Assert.False(Directory.Exists(path));
        }

        [Fact]
        public void ControllersComeFromTheirAssemblysContainer()
        {
            var manager = _server.Host.Services.GetRequiredService<ModuleControllerActivator.Manager>();
            var baseContainer = _server.Host.Services.GetRequiredService<IUnityContainer>();
            // A Manager that was never initialized cannot create instances, and the host's
            // Manager, already initialized, rejects a second Initialize.
            Assert.Throws<InvalidOperationException>(() => new ModuleControllerActivator.Manager().Create<Uri>());
            Assert.Throws<InvalidOperationException>(() => manager.Initialize(baseContainer));

            var probe = new Probe();
            // The child container holds both the probe and a child Uri, and the base container
            // gets another Uri, so each resolution below shows which container was used.
            IUnityContainer child = baseContainer.CreateChildContainer();
            child.RegisterInstance(probe);
            child.RegisterInstance(new Uri("http://child"));
            baseContainer.RegisterInstance(new Uri("http://base"));
            manager.RegisterSubContainer(typeof(Probe).Assembly, child);

            IControllerResolver resolver = _server.Host.Services.GetRequiredService<IControllerResolver>();
            // The test expects Probe, from the test assembly, to come from the registered child
            // container, while Uri, from another assembly, comes from the base container even
            // though the child also has one.
            Assert.Same(probe, resolver.Resolve<Probe>());
            Assert.Equal(new Uri("http://base"), resolver.Resolve<Uri>());
        }

        /// <summary>
        /// An empty type whose only use is to tie the test assembly to the child container.
        /// </summary>
        public class Probe
        {
        }
    }
}
