using Avalonia.Controls;
using Avalonia.Interactivity;
using MelneZo.API;
using MelneZo.Server;
using MelneZo.UI;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace MelneZo.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void ShotWritesTheScreenToStatic()
        {
            File.Delete("static/shot.png");
            Headless.Run(() => new MainWindow().Get<Button>("screenshotButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent)));
            using (var image = System.Drawing.Image.FromFile("static/shot.png"))
                Assert.Equal(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size, image.Size);
        }

        [Fact]
        public void HttpServerServesStaticFilesAnd404AndFreesItsPort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Directory.CreateDirectory("static");
            File.WriteAllBytes("static/shot.png", new byte[] { 137, 80, 78, 71 });

            var server = new HttpServer(port, "server1");
            server.Start();
            using (var client = new HttpClient())
            {
                var shot = client.GetAsync($"http://127.0.0.1:{port}/shot.png").Result;
                Assert.Equal("image/png", shot.Content.Headers.ContentType.MediaType);
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, shot.Content.ReadAsByteArrayAsync().Result);
                Assert.Contains("server1", shot.Headers.Server.ToString());
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync($"http://127.0.0.1:{port}/missing").Result.StatusCode);
            }
            server.Stop();

            var again = new TcpListener(IPAddress.Any, port);
            again.Start();
            again.Stop();
        }

        [Fact]
        public void TimerRunsItsActionUntilStopped()
        {
            int runs = 0;
            var timer = new PeriodicalRequest(1, () => Interlocked.Increment(ref runs));
            timer.Start();
            Assert.True(SpinWait.SpinUntil(() => runs > 0, 3000));
            timer.Stop();
            int stoppedAt = runs;
            Thread.Sleep(1500);
            Assert.Equal(stoppedAt, runs);
        }
    }
}
