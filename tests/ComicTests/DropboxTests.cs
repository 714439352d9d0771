/*
 * Runs the program's Dropbox browser against a local DropboxServer that serves a temporary folder,
 * with the DROPBOX_BASE_URL environment variable aimed at it. The constructor lays out one folder
 * holding a comic archive and a text file, picks a free loopback port and starts the server.
 * Dispose undoes those steps in reverse. Each test drives a fresh Driver, answers the text input
 * dialog with an access token, then reads the listed names from the SwipeList and checks what
 * landed under /Documents.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Comic;
using DropboxStandIn;
using PixelEngine;
using Xunit;

namespace ComicTests
{
    /// <summary>
    /// The Dropbox browser against the stand-in server on a free port, the program pointed at it
    /// by its setting.
    /// </summary>
    public sealed class DropboxTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, so no two runs share served files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "Dropbox-" + Guid.NewGuid());
        /// <summary>
        /// One 4 by 4 red PNG page; the bytes are kept so the downloaded copy can be compared with
        /// them exactly.
        /// </summary>
        readonly byte[] archive = Driver.Zip(("1.png", Driver.Page(false, 4, 4, 255, 0, 0)));
        readonly DropboxServer server;

        public DropboxTests()
        {
            // The listing later expects only Hero.cbz, so the text file beside it checks that
            // files other than comics are left out.
            Directory.CreateDirectory(Path.Combine(folder, "Shelf"));
            File.WriteAllBytes(Path.Combine(folder, "Shelf", "Hero.cbz"), archive);
            File.WriteAllText(Path.Combine(folder, "Shelf", "notes.txt"), "not a comic");

            // Port 0 lets the system pick a free port; the probe is stopped so the server can bind
            // that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new DropboxServer(folder, "secret", port);
            Environment.SetEnvironmentVariable("DROPBOX_BASE_URL", "http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            // Cleared first, so tests that follow do not reach for this server after it is gone.
            Environment.SetEnvironmentVariable("DROPBOX_BASE_URL", null);
            server.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The names on the first SwipeList found in tree order.
        /// </summary>
        static string[] Listed()
        {
            return Driver.Find<SwipeList>().Items.ToArray();
        }

        [Fact]
        public void TokenOpensFoldersAndDownloadsIntoTheComicList()
        {
            using (Driver driver = new Driver())
            {
                // Down then Cross is expected to open the text input dialog, whose prompt the
                // program prints; the next line answers it.
                driver.Input("Down", "Cross");
                Assert.Contains("Text input", driver.Output.ToString());
                driver.Input("secret");
                // Folders are listed with a trailing slash.
                Assert.Equal(new[] { "Shelf/" }, Listed());

                driver.Input("Cross");
                Assert.Equal(new[] { "Hero.cbz" }, Listed());
                Assert.True(Driver.Shows("Dropbox/Shelf"));

                driver.Input("Cross");
                // The download is given up to 300 frames, stopping early once "Downloading" leaves
                // the screen.
                for (int frame = 0; frame < 300 && Driver.Shows("Downloading"); frame++) driver.Frames(1);
                Assert.True(Driver.Shows("Downloaded Hero"));
                Assert.Equal(archive, File.ReadAllBytes("/Documents/Comics/Hero/Hero.cbz"));
                // An accepted token is saved with the save state.
                Assert.Contains("DropboxToken", File.ReadAllText("/Documents/SaveState.xml"));

                // Circle is expected to return to the top of the Dropbox listing, and Triangle,
                // Up, Cross to reach the comic list.
                driver.Input("Cross", "Circle");
                Assert.Equal(new[] { "Shelf/" }, Listed());
                driver.Input("Triangle", "Up", "Cross");
                Assert.Equal(new[] { "Hero" }, Listed());
            }
        }

        [Fact]
        public void RefusedTokenIsReportedAndForgotten()
        {
            using (Driver driver = new Driver())
            {
                // A token the server does not know gives an error, an empty listing and no saved
                // token.
                driver.Input("Down", "Cross", "wrong");
                Assert.True(Driver.Shows("refused the access token"));
                Assert.Empty(Listed());
                Assert.DoesNotContain("DropboxToken", File.ReadAllText("/Documents/SaveState.xml"));

                // Sign In asks again.
                driver.Input("Triangle", "secret");
                Assert.Equal(new[] { "Shelf/" }, Listed());
            }
        }

        [Fact]
        public void ClearedCredentialsAreForgotten()
        {
            using (Driver driver = new Driver())
            {
                // Signing in, leaving and coming back must not ask for the token again: only one
                // "Text input" line may be printed.
                driver.Input("Down", "Cross", "secret", "Triangle");
                driver.Input("Cross");
                Assert.Equal(new[] { "Shelf/" }, Listed());
                Assert.Single(driver.Output.ToString().Split('\n'), line => line.StartsWith("Text input"));

                // Tapping the clear button is expected to drop the listing and remove the token
                // from the save state.
                driver.Input(Driver.TapOn(Driver.All<DialogButton>().Single(button => button.Name == "ClearDropboxCredentials")));
                Assert.True(Driver.Shows("credentials were cleared"));
                Assert.Empty(Listed());
                Assert.DoesNotContain("DropboxToken", File.ReadAllText("/Documents/SaveState.xml"));
            }
        }
    }
}
