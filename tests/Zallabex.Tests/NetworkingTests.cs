/*
 * Drives the networking chats with three seeded attendees, both through the app's screens and,
 * acting as another phone, through direct HTTP calls to the server's API. Api logs in for event 1
 * and posts with the returned key. NewGroup uses Api to make a fresh group of Ana's for each test
 * that changes a group. Titles and messages carry a random Tag suffix, so they never match rows
 * left by earlier tests on the long-lived server. Every test logs out in finally, because logout
 * clears the attendee and chat tables that the next login's sync fills again.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SkiaSharp;
using Xunit;

namespace Zallabex.Tests
{
    /// <summary>
    /// Networking (J18-J23): ana and bruno chat with each other; carla is only a group member.
    /// Groups that a test renames, leaves or grows are made for that test through the server's API.
    /// </summary>
    [Collection("app")]
    public class NetworkingTests
    {
        /// <summary>
        /// Seeded logins; the matching passwords are passed where each is used.
        /// </summary>
        const string Ana = "ana.ruiz@example.com", Bruno = "bruno.diaz@example.com";
        /// <summary>
        /// One client is shared by every Post call across the tests.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        readonly AppFixture app;

        public NetworkingTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void NetworkingAsksForLoginThenListsTheConversationsOfWhoeverLogsIn()
        {
            app.OpenEvent();
            try
            {
                // Without a session, the side menu's Networking entry goes to the login screen.
                Assert.Contains("activity: LoginActivity", OpenNetworking());
                Assert.Contains("activity: MainMenuViewActivity", app.Run("back"));
                Assert.Contains("activity: LoginActivity", OpenNetworking());
                app.Run("type etUsuario " + Ana);
                app.Run("type etContraseña ana123");
                // A login started from Networking lands directly in NetworkingActivity rather than
                // back at the menu.
                string screen = app.Run("tap btnIniciarSesion");
                Assert.Contains("activity: NetworkingActivity", screen);
                Assert.Contains("txtTitle: Conversaciones Grupales", screen);
                Assert.Contains("txtTitle: Logística y operaciones", screen);
                // Ana's one-to-one conversation row shows the other attendee's name next to a
                // second text field.
                Assert.Contains("txtTitle: Carla Méndez | txtOrganizer: Científica de datos", screen);

                // Logout empties the attendee and chat tables; the next user's sync fills them again.
                app.LogOut();
                // LogIn taps a row of the main menu, so the event is opened again after the
                // logout.
                app.OpenEvent();
                app.LogIn(Bruno, "bruno123");
                screen = OpenNetworkingFromMenu();
                Assert.Contains("txtTitle: Logística y operaciones", screen);
                // Bruno has no one-to-one chats, so the list shows a placeholder row for that
                // section.
                Assert.Contains("txtTitle: No hay conversaciones para mostrar", screen);
                // Tapping the placeholder must not crash and must leave the networking screen in
                // place.
                screen = app.Run("tap expandableUsers " + AppFixture.Row(screen, "No hay conversaciones para mostrar"));
                Assert.Contains("activity: NetworkingActivity", screen);
                Assert.DoesNotContain("crash:", screen);
                screen = app.Run("refresh networkingSwipeRefreshLayout");
                Assert.Contains("txtTitle: Logística y operaciones", screen);
                screen = app.Run("tap newChatButton");
                // The new-chat screen lists the other attendees of the event.
                Assert.Contains("Ana Ruiz", screen);
                Assert.Contains("Carla Méndez", screen);
                Assert.Contains("activity: NetworkingActivity", app.Run("back"));
                app.Run("tap lateralMenu");
                // Back closes the lateral menu without leaving a dialog on the screen.
                Assert.DoesNotContain("dialog:", app.Run("back"));
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void NewChatOpensTheOneToOneChatAndATitledGroup()
        {
            LogInAndOpenNetworking(Ana, "ana123");
            try
            {
                string screen = app.Run("tap newChatButton");
                // Choosing one attendee and sending opens the existing one-to-one chat with her
                // seeded history.
                app.Run("tap usersListView " + AppFixture.Row(screen, "Carla Méndez"));
                screen = app.Run("tap newChatSendButton");
                Assert.Contains("userName (TextView): Carla Méndez", screen);
                Assert.Contains("Hola Ana, ¿tienes la presentación de ayer?", screen);

                app.Run("back");
                app.Run("tap newChatButton");
                app.Run("tap usersListView 0");
                // Selecting a second attendee changes the send button into group creation.
                Assert.Contains("newChatSendButton (Button): Crear grupo", app.Run("tap usersListView 1"));
                app.Run("tap newChatSendButton");
                // The two-letter title is rejected: the dialog closes and the screen stays on
                // NewChatActivity.
                app.Run("type alertInputEditText Ab");
                screen = app.Run("button Crear");
                Assert.Contains("activity: NewChatActivity", screen);
                Assert.DoesNotContain("dialog:", screen);

                string title = "Grupo " + Tag();
                app.Run("tap newChatSendButton");
                app.Run("type alertInputEditText " + title);
                screen = app.Run("button Crear");
                Assert.Contains("chatName (TextView): " + title, screen);
                // The member line also lists Ana, the group's creator.
                Assert.Contains("groupMembers (TextView): Ana, Bruno, Carla", screen);
                Assert.Contains("txtTitle: " + title, app.Run("back"));
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void MessageSentByOneAttendeeIsReadByTheOther()
        {
            string networking = LogInAndOpenNetworking(Ana, "ana123");
            string mine = "Nos vemos a las 5 " + Tag(), reply = "De acuerdo " + Tag();
            try
            {
                string screen = app.Run("tap expandableUsers " + AppFixture.Row(networking, "Logística y operaciones"));
                Assert.Contains("¡Bienvenidos al grupo de logística!", screen);
                // The server's message count is taken first, so the tap on the empty box can be
                // shown to post nothing.
                int sent = app.Server.Messages.Count;
                app.Run("tap imbSendMessageChat");
                Assert.Equal(sent, app.Server.Messages.Count);
                app.Run("type etMessageChat " + mine);
                screen = app.Run("tap imbSendMessageChat");
                // Ana's own message shows with a background and no avatar, and the input box is
                // emptied after sending.
                Assert.Matches(@"\] layout bg=\S+ \| textMessage: " + mine, screen);
                Assert.Matches(new Regex(@"etMessageChat \(EditText\): *$", RegexOptions.Multiline), screen);
                app.Run("back");
                app.LogOut();

                networking = LogInAndOpenNetworking(Bruno, "bruno123");
                screen = app.Run("tap expandableUsers " + AppFixture.Row(networking, "Logística y operaciones"));
                // On Bruno's side the same message shows with Ana's avatar image.
                Assert.Matches(@"\] imageView: \S+ana_ruiz.png \| textMessage: " + mine, screen);
                // carla says the same as ana just did: both messages are shown.
                Api("carla.mendez@example.com", "carla123", "api/chat/send/", new JsonObject { ["chat_id"] = "1", ["message"] = mine });
                // Posting the reply from another session checks that the app picks up messages it
                // did not send.
                Api(Ana, "ana123", "api/chat/send/", new JsonObject { ["chat_id"] = "1", ["message"] = reply });
                screen = app.Run("wait 9");
                Assert.Contains("textMessage: " + reply, screen);
                // The same text from two senders counts as two separate messages.
                Assert.Equal(2, Regex.Matches(screen, "textMessage: " + mine).Count);

                // The chat is closed while a sent message is still on its way.
                NetworkingViewModel.sharedInstance().sendMessage("Hasta luego " + Tag());
                // Spins until HttpMonitor reports a request in flight, or until 5 seconds pass, so
                // closeChat runs while the send is still outstanding.
                for (var clock = System.Diagnostics.Stopwatch.StartNew(); ZallabexDevice.HttpMonitor.InFlight == 0 && clock.ElapsedMilliseconds < 5000; )
                {
                }
                NetworkingViewModel.sharedInstance().closeChat();
                Assert.DoesNotContain("crash:", app.Run("back"));
                // Closing the chat does not stop the message from reaching the server.
                Assert.Contains(app.Server.Messages, m => m.Text.StartsWith("Hasta luego "));
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void GroupShowsItsMembersAndLeavingDropsIt()
        {
            string title = "Salida " + Tag();
            // Ana's group with attendees 102 and 103; the checks below show that 102 is Bruno and
            // that Carla is a member.
            int chat = NewGroup(title, 102, 103);
            string networking = LogInAndOpenNetworking(Bruno, "bruno123");
            try
            {
                app.Run("tap expandableUsers " + AppFixture.Row(networking, title));
                // Back from the group opens the chat anew; the shared model updates only that one.
                app.Run("tap chatUser");
                app.Run("back");
                // The shared model's handler list must hold a single subscriber after the chat was
                // opened a second time.
                Assert.Single(NetworkingViewModel.sharedInstance().chatQueryFetch.GetInvocationList());
                string screen = app.Run("tap chatUser");
                Assert.Contains("NameGroupChat (TextView): " + title, screen);
                Assert.Contains("GroupMembersList (ListView): 3 rows", screen);
                Assert.Contains("Carla Méndez", screen);
                screen = app.Run("tap LeaveGroup");
                Assert.Contains("activity: NetworkingActivity", screen);
                Assert.DoesNotContain(title, screen);
                // Leaving removes Bruno's id from the group's members on the server, not only from
                // the screen.
                Assert.DoesNotContain(102, app.Server.ChatMembers(chat));
                Assert.Contains("activity: MainMenuViewActivity", app.Run("back"));
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void GroupIsRenamedAndTakesAPhotoFromCameraAndGallery()
        {
            string title = "Fotos " + Tag(), renamed = "Renombrado " + Tag();
            // The PNG files given to the camera and the gallery are written here; the directory is
            // deleted in finally.
            string dir = Directory.CreateTempSubdirectory("networking-").FullName;
            int chat = NewGroup(title, 102);
            string networking = LogInAndOpenNetworking(Ana, "ana123");
            try
            {
                app.Run("tap expandableUsers " + AppFixture.Row(networking, title));
                app.Run("tap chatUser");
                app.Run("tap EditGroupButton");
                app.Run("type NameGroupEdit Abc");
                // Four letters are rejected with a toast, and the old name stays.
                Assert.Contains("toast: Nombre muy corto", app.Run("tap SaveGroup"));
                app.Run("type NameGroupEdit " + renamed);
                string screen = app.Run("tap SaveGroup");
                Assert.Contains("NameGroupChat (TextView): " + renamed, screen);
                Assert.Contains("toast: Grupo actualizado", screen);

                app.Run("tap EditGroupButton");
                app.Run("tap ChatPictureEdit");
                app.Run("tap galleryList 0");
                // The first picker entry waits for a camera capture, which the device command
                // supplies from a file.
                screen = app.Run("camera " + Png(dir, "camera.png", 320, 240));
                // Takes the media path after "/media/" from the shown image URL, so the server's
                // stored bytes can be looked up.
                string camera = Regex.Match(screen, @"imageProfileGroupEdit \(ImageViewAsync\): \S+/media/(chat_avatar/\S+)").Groups[1].Value;
                Assert.NotNull(app.Server.Media(camera));
                app.Run("tap ChatPictureEdit");
                // The second picker entry takes a file from the gallery instead.
                app.Run("tap galleryList 1");
                screen = app.Run("gallery " + Png(dir, "gallery.png", 800, 600));
                Assert.Contains("toast: Imagen actualizada", screen);
                string gallery = Regex.Match(screen, @"imageProfileGroupEdit \(ImageViewAsync\): \S+/media/(chat_avatar/\S+)").Groups[1].Value;
                // Each upload gets its own stored name.
                Assert.NotEqual(camera, gallery);
                using (SKBitmap uploaded = SKBitmap.Decode(app.Server.Media(gallery)))
                {
                    // The stored gallery image is 240x240 even though its source was 800x600.
                    Assert.Equal((240, 240), (uploaded.Width, uploaded.Height));
                }
            }
            finally
            {
                app.LogOut();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AttendeesNotInTheGroupCanBeAdded()
        {
            string title = "Suma " + Tag();
            // Carla is the only invited attendee, so Bruno is the one attendee left to add.
            int chat = NewGroup(title, 103);
            string networking = LogInAndOpenNetworking(Ana, "ana123");
            try
            {
                app.Run("tap expandableUsers " + AppFixture.Row(networking, title));
                app.Run("tap chatUser");
                app.Run("tap EditGroupButton");
                string screen = app.Run("tap AddNewMemberButton");
                // The picker lists only attendees not already in the group, here just Bruno.
                Assert.Contains("usersList (ListView): 1 row", screen);
                // Creating with nothing selected shows a toast and adds nobody.
                Assert.Contains("toast: Selecciona algún miembro", app.Run("tap createButton"));
                app.Run("tap usersList " + AppFixture.Row(screen, "Bruno Díaz"));
                screen = app.Run("tap createButton");
                Assert.Contains("toast: Miembro agregado", screen);
                Assert.Contains("activity: GroupEditActivity", screen);
                Assert.Contains("Bruno Díaz", screen);
                // Bruno's id, 102, is now a member on the server.
                Assert.Contains(102, app.Server.ChatMembers(chat));
            }
            finally
            {
                app.LogOut();
            }
        }

        string OpenNetworking()
        {
            app.Run("tap menuButton");
            // The side menu's rows are read from the current screen, so the entry is found by its
            // text.
            return app.Run("tap listViewPopUp " + AppFixture.Row(app.Phone.Screen(), "Networking"));
        }

        /// <summary>After a login from the main menu: the main menu anew, then its side menu.</summary>
        string OpenNetworkingFromMenu()
        {
            app.OpenEvent();
            return OpenNetworking();
        }

        string LogInAndOpenNetworking(string email, string password)
        {
            app.OpenEvent();
            app.LogIn(email, password);
            // Both the login and OpenNetworking need the main menu; OpenEvent brings it back after
            // the login screen.
            string screen = OpenNetworkingFromMenu();
            Assert.Contains("activity: NetworkingActivity", screen);
            return screen;
        }

        /// <summary>
        /// Six hex characters taken from a fresh GUID.
        /// </summary>
        static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>A group of ana's with the given attendees, made through the server's API; its id.</summary>
        int NewGroup(string title, params int[] users)
        {
            // Users go in as JSON numbers, while the other fields are strings, as the server's API
            // receives them.
            var body = new JsonObject { ["users"] = new JsonArray(users.Select(u => (JsonNode)u).ToArray()), ["title"] = title, ["client_id"] = "16" };
            // The new chat's id comes back as a string under response.id.
            return int.Parse((string)Api(Ana, "ana123", "api/chat/create", body)["response"]["id"]);
        }

        /// <summary>What another phone does: logs in for event 1 and posts with that session's key.</summary>
        JsonNode Api(string email, string password, string path, JsonObject body)
        {
            var login = new JsonObject { ["username"] = email, ["password"] = password, ["event_id"] = "1", ["client_id"] = "16" };
            // Each call logs in afresh and uses the returned api_key as the session.
            string key = (string)Post("api/login/", null, login)["api_key"];
            return Post(path, key, body);
        }

        JsonNode Post(string path, string key, JsonObject body)
        {
            // Trimming the slash keeps a single "/" between the base URL and the path.
            var request = new HttpRequestMessage(HttpMethod.Post, app.Server.BaseUrl.TrimEnd('/') + "/" + path)
            {
                Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json"),
            };
            // The login itself is posted without a key.
            if (key != null)
            {
                request.Headers.Add("X-API-KEY", key);
            }
            // Sends synchronously and parses the response body as JSON, whatever the status code.
            return JsonNode.Parse(http.Send(request).Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Writes a solid teal PNG of the given size into the directory and returns its path, for
        /// the camera and gallery commands.
        /// </summary>
        static string Png(string dir, string name, int width, int height)
        {
            string path = Path.Combine(dir, name);
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.Teal);
                using (SKData data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    File.WriteAllBytes(path, data.ToArray());
                }
            }
            return path;
        }
    }
}
