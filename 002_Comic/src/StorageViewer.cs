/*
 * Lets the user browse Dropbox folders and save comic archives locally. Start reads a stored
 * access token and lists the root folder, or asks for a token first. Each listing replaces both
 * the entries and the names the swipe list shows. Picking a folder lists it, and picking an
 * archive starts a download on its own thread. Update polls that thread each frame and swaps the
 * progress popup for the result once it ends. The token field is shared by every request, so
 * ForgetToken or a newly entered token changes what the next call sends.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Collections.Generic;
using PixelEngine;

namespace Comic
{
    /// <summary>
    /// Popup state that browses the user's Dropbox through its HTTP API and downloads comic
    /// archives into local storage as Comics/name/name.ext, where the comic list finds them.
    /// Signing in is a plain access token, asked for when none is stored.
    /// </summary>
    public class StorageViewer : PopupGameState
    {
        /// <summary>
        /// Save-state key under which an accepted token persists between runs; Start reads it,
        /// TokenEntered writes it and ForgetToken removes it.
        /// </summary>
        const string TokenKey = "DropboxToken";

        /// <summary>
        /// Set, this points both Dropbox hosts at another base address, such as a local stand-in.
        /// </summary>
        const string BaseAddressVariable = "DROPBOX_BASE_URL";

        /// <summary>
        /// One listed item. Name is what the list shows, Path is the path Dropbox reports and is
        /// what later requests send back, and IsFolder decides between opening the item and
        /// downloading it.
        /// </summary>
        class DropboxEntry
        {
            public string Name;
            public string Path;
            public bool IsFolder;
        }

        SwipeList entryList;
        TextBlock pathText;
        /// <summary>
        /// Kept parallel to entryNames, so the index the swipe list reports picks the entry at the
        /// same position.
        /// </summary>
        List<DropboxEntry> entries = new List<DropboxEntry>();
        /// <summary>
        /// The same list object the swipe list holds as its Items, so SetEntries clears and refills
        /// it in place rather than replacing it.
        /// </summary>
        List<string> entryNames = new List<string>();
        /// <summary>
        /// Empty for the Dropbox root, otherwise the path Dropbox reported for the open folder,
        /// such as /Comics/Batman.
        /// </summary>
        string currentPath = "";
        string token;

        /// <summary>
        /// Non-null while a download is running, or has finished but not yet been reported; Update
        /// clears it.
        /// </summary>
        Thread downloadThread;
        /// <summary>
        /// Written by the download thread and read by Update only after that thread has ended.
        /// </summary>
        string downloadResult;

        public StorageViewer() : base(PixGame.Instance.GetImage("PopupOutline"))
        {
            PopupTextColor = PixColor.Black;

            ComicPanel panel = new ComicPanel();
            panel.HorizontalAlignment = EHorizontalAlignment.Stretch;
            panel.VerticalAlignment = EVerticalAlignment.Stretch;
            Element = panel;

            PixelEngine.Dock mainDock = new PixelEngine.Dock();
            mainDock.BackgroundColor = ComicGame.YellowBackgroundColor;
            panel.Children.Add(mainDock);

            VerticalStack mainStack = new VerticalStack();
            // The children are the title bar, the separator and the list, so drawing in reverse
            // draws the list first and the title bar last, over it.
            mainStack.DrawInReverse = true;
            mainStack.HorizontalAlignment = EHorizontalAlignment.Stretch;
            mainStack.VerticalAlignment = EVerticalAlignment.Stretch;
            mainDock.Children.Add(mainStack);

            HorizontalStack titleBar = new HorizontalStack();
            titleBar.HorizontalAlignment = EHorizontalAlignment.Stretch;
            titleBar.HorizontalPadding = 10;
            titleBar.VerticalPadding = 10;
            mainStack.Children.Add(titleBar);
            pathText = new TextBlock("Dropbox") { TextColor = PixColor.Black };
            titleBar.Children.Add(pathText);
            // Greedy gives this stack the title bar's leftover width, and right alignment puts the
            // two buttons at its far edge.
            HorizontalStack titleButtons = new HorizontalStack() { HorizontalAlignment = EHorizontalAlignment.Right, Greedy = true };
            titleBar.Children.Add(titleButtons);
            // These button names are the ones Update checks with WasClicked.
            titleButtons.Children.Add(new DialogButton("ClearDropboxCredentials", "Sign Out"));
            titleButtons.Children.Add(new DialogButton("MainMenu", "Main Menu"));

            mainStack.Children.Add(new NinePatch(PixGame.Instance.GetImage("Separator")) { HorizontalAlignment = EHorizontalAlignment.Stretch, Height = 2 });

            entryList = new SwipeList()
            {
                TextColor = PixColor.Black,
                SelectAction = EntrySelected,
                Items = entryNames,
                ItemHeight = PixGame.Instance.DefaultFont.RowHeight * 2,
                HorizontalAlignment = EHorizontalAlignment.Stretch,
                VerticalAlignment = EVerticalAlignment.Stretch
            };
            mainStack.Children.Add(entryList);
        }

        static string ApiAddress
        {
            // Both addresses read the same variable, so when it is set, list and download calls go
            // to one base address; when it is unset, the two public Dropbox hosts are used.
            get { return Environment.GetEnvironmentVariable(BaseAddressVariable) ?? "https://api.dropboxapi.com"; }
        }

        static string ContentAddress
        {
            get { return Environment.GetEnvironmentVariable(BaseAddressVariable) ?? "https://content.dropboxapi.com"; }
        }

        public override void Start()
        {
            base.Start();

            // Each start returns to the root and clears any listing left from an earlier visit
            // before the token is checked.
            currentPath = "";
            SetEntries(new List<DropboxEntry>());
            token = null;
            if (PixSaveState.TryGetString(TokenKey, ref token))
            {
                ListFolder();
            }
            else
            {
                SignIn();
            }
        }

        void SignIn()
        {
            // The entered text comes back through TokenEntered; no user data is passed along.
            PixGame.Instance.GetKeyboardInput("Dropbox", "Enter your Dropbox access token", "", TokenEntered, null);
        }

        /// <summary>
        /// The token is kept only once Dropbox has taken it.
        /// </summary>
        void TokenEntered(string text, object userData)
        {
            if (string.IsNullOrEmpty(text))
            {
                ShowSignInPopup("No access token was entered.");
                return;
            }

            // Surrounding whitespace is trimmed before the token goes into the Authorization
            // header.
            token = text.Trim();
            // A failed listing shows its own popup, and a refused token has already been forgotten
            // there, so only success needs handling here.
            if (ListFolder())
            {
                PixSaveState.SetString(TokenKey, token);
                PixSaveState.Save();
            }
        }

        void ShowSignInPopup(string text)
        {
            // Sign In asks for a token again, while Main Menu leaves the viewer.
            ShowPopup(text,
                      new DialogInput() { Text = "Sign In", ButtonName = "ShowDropbox", Action = SignIn },
                      new DialogInput() { Text = "Main Menu", ButtonName = "MenuBack", Action = () => PixGame.Instance.SetGameState("MainMenu") });
        }

        void ForgetToken()
        {
            // Clears the token both in memory and in saved state, and empties the list so no entry
            // from the old listing can still be picked.
            token = null;
            PixSaveState.RemoveKey(TokenKey);
            PixSaveState.Save();
            SetEntries(new List<DropboxEntry>());
        }

        /// <summary>
        /// Shows the folders and the archives the comic viewer reads in the current folder. A
        /// refused token is forgotten.
        /// </summary>
        bool ListFolder()
        {
            try
            {
                // The list_folder call takes its argument as a JSON body, for example
                // {"path":"/Comics"}, or {"path":""} for the root.
                string body = JsonSerializer.Serialize(new Dictionary<string, string> { { "path", currentPath } });
                HttpWebRequest request = CreateRequest(ApiAddress + "/2/files/list_folder");
                request.ContentType = "application/json";
                byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                }

                List<DropboxEntry> listed = new List<DropboxEntry>();
                using (WebResponse response = request.GetResponse())
                using (JsonDocument document = JsonDocument.Parse(response.GetResponseStream()))
                {
                    // Each entry's .tag separates folders from files. Files are kept only when
                    // their extension is one the viewer opens, so a file such as notes.txt is
                    // dropped.
                    foreach (JsonElement entry in document.RootElement.GetProperty("entries").EnumerateArray())
                    {
                        DropboxEntry listedEntry = new DropboxEntry()
                        {
                            Name = entry.GetProperty("name").GetString(),
                            Path = entry.GetProperty("path_display").GetString(),
                            IsFolder = entry.GetProperty(".tag").GetString() == "folder"
                        };
                        if (listedEntry.IsFolder || ComicViewer.IsSupportedArchiveType(Path.GetExtension(listedEntry.Name)))
                        {
                            listed.Add(listedEntry);
                        }
                    }
                }

                // The listing is replaced only after the whole response has been read, so a
                // failure other than a refused token leaves the previous entries on screen.
                SetEntries(listed);
                return true;
            }
            catch (WebException e)
            {
                // Only a 401 status counts as a refused token. No response at all, or any other
                // status, is reported with the exception's message.
                HttpWebResponse response = e.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    ForgetToken();
                    ShowSignInPopup("Dropbox refused the access token.");
                }
                else
                {
                    ShowPopup("Could not reach Dropbox:\n" + e.Message, new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack" });
                }
                return false;
            }
        }

        HttpWebRequest CreateRequest(string address)
        {
            // Every call here is a POST carrying the current token as a bearer header, so token
            // must be set before any request is made.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
            request.Method = "POST";
            request.Headers["Authorization"] = "Bearer " + token;
            return request;
        }

        void SetEntries(List<DropboxEntry> listed)
        {
            entries = listed;
            entryNames.Clear();
            foreach (DropboxEntry entry in listed)
            {
                // Folders get a trailing slash, so a folder named Comics shows as Comics/.
                entryNames.Add(entry.IsFolder ? entry.Name + "/" : entry.Name);
            }
            // currentPath begins with a slash when it is not empty, so the title reads, for
            // example, Dropbox/Comics, or just Dropbox at the root.
            pathText.Text = "Dropbox" + currentPath;
            // The number of items has changed, so the layout is redone.
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }

        void EntrySelected(int index)
        {
            PixGame.Instance.PlaySound("MenuSelect");
            // The index comes from the swipe list, which shows entryNames, so it lines up with
            // entries.
            DropboxEntry entry = entries[index];
            if (entry.IsFolder)
            {
                currentPath = entry.Path;
                ListFolder();
            }
            else
            {
                // This popup stays up until Update sees the thread end and closes it.
                ShowPopup("Downloading " + entry.Name + "...");
                downloadResult = null;
                // The thread captures this entry, so a later listing does not change what it
                // downloads.
                downloadThread = new Thread(() => Download(entry));
                downloadThread.Start();
            }
        }

        /// <summary>
        /// Runs on the download thread; the result is shown once the thread is done.
        /// </summary>
        void Download(DropboxEntry entry)
        {
            // For an archive named Batman.cbz, name is Batman, the folder is Comics/Batman and the
            // saved file is Comics/Batman/Batman.cbz.
            string name = Path.GetFileNameWithoutExtension(entry.Name);
            string comicPath = Path.Combine("Comics", name);
            try
            {
                HttpWebRequest request = CreateRequest(ContentAddress + "/2/files/download");
                // The download call has no body: its argument goes in the Dropbox-API-Arg header
                // as JSON, and the content length is zero for the empty POST.
                request.Headers["Dropbox-API-Arg"] = JsonSerializer.Serialize(new Dictionary<string, string> { { "path", entry.Path } });
                request.ContentLength = 0;

                // The folder is created before the response is opened, so the save file can be
                // created inside it.
                PixGame.Instance.StorageManager.CreateDirectory(comicPath);
                using (WebResponse response = request.GetResponse())
                using (Stream download = response.GetResponseStream())
                using (Stream saveFile = PixGame.Instance.OpenSaveFile(Path.Combine(comicPath, name + Path.GetExtension(entry.Name)), false, true))
                {
                    // The response is streamed straight into the file rather than being held in
                    // memory whole.
                    download.CopyTo(saveFile);
                }
                downloadResult = "Downloaded " + name + ".\nIt is now in your comic list.";
            }
            catch (Exception e)
            {
                downloadResult = "The download failed:\n" + e.Message;
            }
        }

        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);

            if (downloadThread != null)
            {
                // While the download runs, nothing below is handled, so the buttons wait until it
                // ends.
                if (downloadThread.IsAlive) return;
                // Cleared before the result is shown, so each download is reported once.
                downloadThread = null;
                // Closes the Downloading popup before the result popup takes its place.
                ClosePopup();
                ShowPopup(downloadResult, new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack" });
            }

            if (PixGameBase.InputManager.WasClicked("MainMenu"))
            {
                PixGame.Instance.PlaySound("MenuSelect");
                PixGame.Instance.SetGameState("MainMenu");
                PixGameBase.InputManager.ClearPressed();
            }
            else if (PixGameBase.InputManager.WasClicked("ClearDropboxCredentials"))
            {
                PixGame.Instance.PlaySound("MenuSelect");
                ForgetToken();
                ShowSignInPopup("Your Dropbox credentials were cleared.");
            }
            else if (PixGameBase.InputManager.WasClicked("MenuBack") && currentPath != "")
            {
                // Up one folder; the root's path is empty.
                PixGame.Instance.PlaySound("MenuBack");
                // For example, /Comics/Batman becomes /Comics, and /Comics becomes the empty root
                // path.
                currentPath = currentPath.Substring(0, currentPath.LastIndexOf('/'));
                ListFolder();
            }
        }
    }
}
