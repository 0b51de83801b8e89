/*
 * Plays whole scenarios at a cash or private table, mostly against the server shared through the
 * "server" xUnit collection, so these tests never run in parallel with each other against it. Each
 * test signs up a fresh user over REST, logs in, reaches a table through the real menus, and then
 * polls with Game.Until while the engine loop runs. Other players are played by plain socket.io
 * clients that emit the server's events directly. The helpers are meant to be chained: NewUser,
 * then LoggedIn, then PlayCash or JoinRoom, then Running, and only then the scenario itself.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Rummy.Tests
{
    /// <summary>The table's other jobs: chat, discard history, rematch and rejoin, private tables, several tables,
    /// reconnect and leaving from the lobby, each from the main menu or the table against the stand-in server.</summary>
    [Collection("server")]
    public class TableJobsTests
    {
        /// <summary>
        /// Counter for the users made so far, which gives each user a distinct mobile number, name
        /// and e-mail. It is static because xUnit builds a new class instance for every test.
        /// </summary>
        static int users;
        readonly ServerFixture server;

        public TableJobsTests(ServerFixture server) => this.server = server;

        /// <summary>A user signed up and verified over REST, with money on the wallet; answers mobile and id.</summary>
        (string mobile, int id) NewUser(double cash)
        {
            // The mobile is "95" followed by the counter padded to eight digits, so the third user
            // gets 9500000003.
            string mobile = "95" + (++users).ToString("D8");
            // The new user's id is read from "lastId" in the sign-up answer.
            int id = (int)Session.SignUp(server, mobile, "Jobs" + users, "j" + mobile + "@mail.co").signUp["lastId"];
            // The wallet is credited only for a positive amount; zero or less leaves it as sign-up
            // left it.
            if (cash > 0) Session.Post("/test/credit", new { userId = id, amount = cash });
            return (mobile, id);
        }

        /// <summary>A new app logged in on its LOGIN screen, on the main menu.</summary>
        int LoggedIn(double cash = 500)
        {
            var (mobile, id) = NewUser(cash);
            Session.LogInAs(mobile);
            // Half an engine second lets the main menu finish opening after the login.
            Game.Run(0.5f);
            return id;
        }


        /// <summary>
        /// Every open table owns one GamePlayManager, so this array lists the tables and its length
        /// counts them.
        /// </summary>
        static GamePlayManager[] Tables => UnityEngine.Object.FindObjectsOfType<GamePlayManager>();

        /// <summary>From the main menu's cash tab: the first room of the game type (2 players, the lowest fee).</summary>
        static GamePlayManager PlayCash(GameType type)
        {
            // The tables that exist beforehand are kept, so the new table can be found by set
            // difference once Play has been pressed.
            var before = Tables;
            Ui.Screen(ScreenType.MAIN_MENU).GetComponent<MainMenuScreen>().OnClickOnButton("online");
            Game.Until(() => Ui.IsOpen(ScreenType.ROOM_TYPE_SELECTION), "the room picker");
            var rooms = Ui.Screen(ScreenType.ROOM_TYPE_SELECTION).GetComponent<RoomsManager>();
            // Play only works once the picker has downloaded its rooms, so the test waits until
            // that list has at least one entry.
            Game.Until(() => Ui.Field<System.Collections.IList>(rooms, "downloadedRoomDetails").Count > 0, "the room list");
            rooms.InitSubRoomSelection((int)type);
            Game.Run(0.5f);
            // The button's listener is invoked directly, as a tap on it would do.
            Ui.Field<Button>(rooms, "playButton").onClick.Invoke();
            Game.Until(() => Tables.Except(before).Any(), "the table");
            return Tables.Except(before).First();
        }

        /// <summary>
        /// A table counts as dealt when its socket reports Game_Running and the match lists at
        /// least two players. The ?. operators keep the check false, not throwing, while the match
        /// or its player list is still null.
        /// </summary>
        static void Running(GamePlayManager t) =>
            Game.Until(() => t.SocketController.GetSocketState() == SocketState.Game_Running && t.InGameManager.GetMatchDetals()?.players?.Count > 1, "the deal", Slow);

        /// <summary>Engine seconds to wait on the server's clock: the loop runs about 30 times faster than real time.</summary>
        const float Slow = 900;

        /// <summary>
        /// Sends the event to the table's UI manager, the same path a tap on that table button
        /// takes.
        /// </summary>
        static void Press(GamePlayManager t, InGameUiEvents e) => t.InGameUiManager.HandleUiEvents(e);

        /// <summary>
        /// Both conditions must hold: the server's turn is the player's, and the player is still at
        /// the stage of taking a card. So this turns false as soon as a card is picked, not only
        /// when the turn passes on.
        /// </summary>
        static bool MyTurn(GamePlayManager t) => t.InGameManager.IsOurPlayerTurn() && t.DragHandller.playerAction == PlayerAction.TakeCard;

        /// <summary>A second client at the table: a plain socket.io connection to the cash table server.</summary>
        static BestHTTP.SocketIO.SocketManager OtherClient()
        {
            // A separate manager with its own socket to the table server on the fixed local port,
            // unrelated to the game's own connection. The caller closes it.
            var m = new BestHTTP.SocketIO.SocketManager(new Uri("http://127.0.0.1:3002/socket.io/"), new BestHTTP.SocketIO.SocketOptions());
            Game.Until(() => m.Socket.IsOpen, "the second client's connection", Slow);
            return m;
        }

        [Fact]
        public void ChatSendsAndListsOthersButNotDropNotices()
        {
            LoggedIn();
            var t = PlayCash(GameType.POINT);
            Press(t, InGameUiEvents.Chat); // not while waiting for the game
            Game.Run(0.5f);
            // Chat stays closed until the deal starts.
            Assert.False(t.InGameUiManager.IsScreenActive(InGameScreens.Chat));
            Running(t);

            Press(t, InGameUiEvents.Chat);
            Game.Until(() => t.InGameUiManager.GetChatUiManager() != null, "the chat screen");
            Game.Run(0.1f);
            ChatUiManager chat = t.InGameUiManager.GetChatUiManager();
            chat.inputField.text = "hello table";
            chat.OnClickOnSend();
            string me = t.InGameManager.GetMyPlayerObject().GetPlayerData().userName;
            // The sent line is checked right after the send, without waiting, so the sender's own
            // message must already be in the history as "name : text".
            Assert.Equal(me + " : hello table", t.ChatManager.chatHistoryData.Last().message);
            Game.Until(() => !t.InGameUiManager.IsScreenActive(InGameScreens.Chat), "the chat to close");
            // The bot is the first seated player whose id differs from the logged-in user's.
            int bot = t.InGameManager.GetMatchDetals().players.Select(p => p.GetPlayerData().userId).First(id => id != GlobalGameManager.USER_ID);
            Game.Until(() => t.ChatManager.chatHistoryData.Any(c => c.senderId == bot), "the bot's answer", Slow); // the server took it to the table

            var other = OtherClient(); // a drop notice and a message of another player at the table
            string table = t.SocketController.GetTableId();
            // A message whose title is "drop" and whose sender is also its receiver.
            other.Socket.Emit("sendMessage", Map(("from", bot + ""), ("to", bot + ""), ("title", "drop"), ("desc", ""), ("tableId", table)));
            // An ordinary message sent to "1", with the text already in the "name : text" form
            // that the history holds.
            other.Socket.Emit("sendMessage", Map(("from", bot + ""), ("to", "1"), ("title", "1:2:3"), ("desc", "Other : hi all"), ("tableId", table)));
            Game.Until(() => t.ChatManager.chatHistoryData.Any(c => c.message == "Other : hi all"), "the other player's message", Slow);
            other.Close();
            // Only the ordinary message reaches the history; the drop notice never does.
            Assert.DoesNotContain(t.ChatManager.chatHistoryData, c => c.title.Contains("drop"));

            Press(t, InGameUiEvents.Chat); // the open chat lists every message
            Game.Until(() => t.InGameUiManager.GetChatUiManager() != null, "the chat screen");
            Game.Run(0.2f);
            // Reads every Text row under the chat list's container, so the check covers what the
            // screen shows, not only the stored history.
            var rows = t.InGameUiManager.GetChatUiManager().container.GetComponentsInChildren<Text>().Select(x => x.text).ToList();
            Assert.Contains(me + " : hello table", rows);
            Assert.Contains("Other : hi all", rows);
            Game.NoExceptions();
        }

        [Fact]
        public void NextShowsEachPlayersDiscardsWithTakenCardsMarked()
        {
            LoggedIn();
            var t = PlayCash(GameType.POINT);
            Running(t);
            // A total turn count above 1 means the bot has played at least one turn, so the
            // discard pile holds its card when the player's turn comes.
            Game.Until(() => MyTurn(t) && t.InGameManager.GetTotalTurnCount() > 1, "my turn after the bot's discard", Slow);
            Game.Run(0.3f);
            t.DragHandller.OnClickOnCard(CardType.DiscardedCard); // a tap on the discard pile takes the bot's discard
            // The table moving to PutCard confirms the pick happened.
            Game.Until(() => t.DragHandller.playerAction == PlayerAction.PutCard, "the pick");

            Press(t, InGameUiEvents.Next);
            Game.Until(() => t.InGameUiManager.IsScreenActive(InGameScreens.OpenCardHistory), "the open-card history");
            var history = t.InGameUiManager.GetScreen(InGameScreens.OpenCardHistory).GetComponent<OpenCardHistoryUIManager>();
            Game.Until(() => history.playerRecordsParentTransform.childCount > 0 && !history.loadingScreen.activeSelf, "the server's discard lists");
            Game.Run(0.1f);
            // Each history row is keyed by its Name text and mapped to its card list. Two players
            // with the same name would make ToDictionary throw.
            var names = Enumerable.Range(0, history.playerRecordsParentTransform.childCount).Select(i => history.playerRecordsParentTransform.GetChild(i))
                .ToDictionary(r => r.Find("Name").GetComponent<Text>().text, r => r.Find("ScrollRect/Cards"));
            // Sorting both sides compares the sets of names regardless of row order.
            Assert.Equal(t.InGameManager.GetMatchDetals().players.Select(p => p.GetPlayerData().userName).OrderBy(n => n), names.Keys.OrderBy(n => n));
            Transform botCards = names.First(n => n.Key != t.InGameManager.GetMyPlayerObject().GetPlayerData().userName).Value;
            Assert.True(botCards.childCount >= 1);
            // The bot's last listed discard is tinted with discardedCardColor because the player
            // took that card.
            Assert.Equal(t.CardsManager.discardedCardColor, botCards.GetChild(botCards.childCount - 1).GetComponent<Image>().color); // taken by me
            Game.NoExceptions();
        }

        /// <summary>On the player's turn, Drop and its confirmation: a first drop.</summary>
        static void DropOnMyTurn(GamePlayManager t)
        {
            Game.Until(() => MyTurn(t), "my turn", Slow);
            Press(t, InGameUiEvents.Drop);
            // Drop asks for confirmation first; Yes on that message is what actually drops.
            Game.Until(() => t.InGameUiManager.IsScreenActive(InGameScreens.InGameMessage), "the drop confirmation");
            Game.Run(0.1f);
            t.InGameUiManager.GetScreen(InGameScreens.InGameMessage).GetComponent<InGameMessageScript>().OnClickOnYes();
        }

        /// <summary>A points game lost by a first drop, to its game-over replay pop-up.</summary>
        static ResultScreenManager ReplayPopUp(GamePlayManager t)
        {
            Running(t);
            DropOnMyTurn(t);
            // The ResultManager is null until the game-over screen exists, so it is checked before
            // its pop-up.
            Game.Until(() => t.ResultManager != null && t.ResultManager.replayPopUp.activeSelf, "the replay pop-up", Slow);
            return t.ResultManager;
        }

        [Fact]
        public void ReplayAtGameOverStartsANewMatchWithTheBots()
        {
            LoggedIn();
            var t = PlayCash(GameType.POINT);
            string first = null;
            // The assignment inside the lambda keeps the latest id, so first holds the table id
            // once it becomes non-empty.
            Game.Until(() => (first = t.SocketController.GetTableId()).Length > 0, "the table id", Slow);
            Transform thumbs = Ui.Field<Transform>(t.InGameUiManager, "smallTableContainer");
            // Thumbnails are named by table id, so their names list the tables the strip shows.
            string[] Thumbs() => Enumerable.Range(0, thumbs.childCount).Select(i => thumbs.GetChild(i).name).ToArray();
            Game.Until(() => Thumbs().Contains(first), "the table's thumbnail", Slow);
            ReplayPopUp(t).OnClickOnReplayPopUp(true);
            // isRestartMatch turning on shows the rematch details arrived.
            Game.Until(() => t.InGameManager.isRestartMatch, "reMatchDetails with the bot and me", Slow);
            Game.Until(() => t.TableID != first && t.TableID.Length > 0, "the new match's id", Slow);
            // Right after the id changes, every thumbnail name must equal the new id, with none
            // left under the old one.
            Assert.Equal(new[] { t.TableID }, Thumbs().Distinct()); // the thumbnail follows the new id at once
            Game.Until(() => t.SocketController.GetTableId() != first && t.SocketController.GetTableId().Length > 0, "the new match", Slow);
            Running(t);
            // The rematch reuses the same GamePlayManager, so one table still exists.
            Assert.Single(Tables);
            Game.NoExceptions();
        }

        [Fact]
        public void ReplayIsRefusedWhenTheBalanceIsShort()
        {
            // With 24 on the wallet, losing 5 leaves 19, below the 20 the table asks for.
            LoggedIn(cash: 24); // the 0.25 points table needs 20; a first drop costs 20 points = 5
            var t = PlayCash(GameType.POINT);
            ReplayPopUp(t).OnClickOnReplayPopUp(true);
            Assert.Contains("You don't have enough coins to Replay the game.", t.InGameUiManager.GetComponentsInChildren<Text>().Select(x => x.text));
            // The refusal happens before any rematch request, so the flag stays off.
            Assert.False(t.InGameManager.isClickedOnRematched);
            // Unity's == reports a destroyed object as null, so this waits for the table object to
            // be destroyed.
            Game.Until(() => t == null, "the table to close at game over", Slow); // no reMatch went out: back to the lobby
            Game.NoExceptions();
        }

        /// <summary>AddTable on a running table, the room picker's first room of the type, Play: the new table.</summary>
        static GamePlayManager AddTable(GamePlayManager from, GameType type)
        {
            var before = Tables;
            // Sent from the running table, which stays open behind the picker.
            Press(from, InGameUiEvents.AddTable);
            Game.Until(() => from.InGameUiManager.IsScreenActive(InGameScreens.AddTable), "the room picker on the table");
            Game.Run(0.1f);
            var picker = from.InGameUiManager.GetScreen(InGameScreens.AddTable).GetComponent<AddTableUiManager>();
            Game.Until(() => Ui.Field<System.Collections.IList>(picker, "downloadedRoomDetails").Count > 0, "the room list");
            picker.SelectGameType((int)type);
            Game.Run(0.5f);
            Ui.Field<Button>(picker, "playButton").onClick.Invoke();
            // The new table is found by set difference with the tables that existed before.
            Game.Until(() => Tables.Except(before).Any(), "the added table", Slow);
            return Tables.Except(before).First();
        }

        /// <summary>
        /// The progress answer carries playerProgress as a JSON string, so it is parsed a second
        /// time to reach its runningGames list.
        /// </summary>
        static JsonData RunningGames(int user) => JsonMapper.ToObject(Session.Post("/getplayerProgress", new { userId = user })["data"][0]["playerProgress"].ToString())["runningGames"];

        [Fact]
        public void SeveralTablesSwitchFromTheTableAndTheLobbyUpToThree()
        {
            int me = LoggedIn();
            var first = PlayCash(GameType.POINT);
            Running(first);
            var second = AddTable(first, GameType.DEAL); // the server seats a user once per room
            Running(second);
            Assert.True(first.IsMinimized); // the new table is in front, the first one runs on
            Assert.False(second.IsMinimized);
            // The camera sits at the x position of the table that is in front.
            Assert.Equal(second.transform.position.x, Camera.main.transform.position.x);
            Assert.NotEqual(first.SocketController.GetTableId(), second.SocketController.GetTableId());

            Transform thumbs = Ui.Field<Transform>(second.InGameUiManager, "smallTableContainer"); // the running tables as thumbnails
            Game.Until(() => thumbs.Find(first.SocketController.GetTableId()) != null, "the first table's thumbnail", Slow);
            // Heading and entry fee are compared together as a tuple, so a thumbnail showing
            // another table's values fails on either text.
            foreach (GamePlayManager t in new[] { first, second }) // each thumbnail shows its own table
                Assert.Equal((Utility.GetHeading(t.RoomData), t.RoomData.requireAmountForEntry.ToString()), (thumbs.Find(t.SocketController.GetTableId()).Find("tableNameText").GetComponent<Text>().text, thumbs.Find(t.SocketController.GetTableId()).Find("tableEntryText").GetComponent<Text>().text));
            Press(second, InGameUiEvents.Chat); // each table's chat lists its own messages
            Game.Until(() => second.InGameUiManager.GetChatUiManager() != null, "the chat screen");
            Game.Run(0.1f);
            second.InGameUiManager.GetChatUiManager().inputField.text = "at the second table";
            second.InGameUiManager.GetChatUiManager().OnClickOnSend();
            // The message sent at the second table must not appear in the first table's history.
            Assert.DoesNotContain(first.ChatManager.GetChatHistory(), c => c.message.EndsWith("at the second table"));
            thumbs.Find(first.SocketController.GetTableId()).GetComponent<Button>().onClick.Invoke(); // maximise the first
            Game.Until(() => !first.IsMinimized && second.IsMinimized, "the first table in front");
            Assert.Equal(first.transform.position.x, Camera.main.transform.position.x);

            var third = AddTable(first, GameType.POOL);
            Running(third);
            // The server must hold all three tables before the lobby's list is checked against it.
            Game.Until(() => RunningGames(me).Count == 3, "the three running tables stored on the server", Slow);

            Press(third, InGameUiEvents.GoToLobby); // the lobby's running-games list
            Game.Until(() => first.IsMinimized && second.IsMinimized && third.IsMinimized && Ui.IsOpen(ScreenType.ROOM_TYPE_SELECTION), "the lobby");
            // In the lobby the camera returns to x 0, away from every table.
            Assert.Equal(0f, Camera.main.transform.position.x);
            ActiveTablesManager.Instance.ToggleCurrentGamePopUp(true);
            Transform list = Ui.Field<Transform>(ActiveTablesManager.Instance, "container");
            // Three rows, and the manager now refuses more tables.
            Game.Until(() => list.childCount == 3 && !ActiveTablesManager.Instance.CanAddMoreTable(), "three rows", Slow);

            var rooms = Ui.Screen(ScreenType.ROOM_TYPE_SELECTION).GetComponent<RoomsManager>(); // no fourth table from the lobby
            Game.Until(() => Ui.Field<System.Collections.IList>(rooms, "downloadedRoomDetails").Count > 0, "the room list");
            rooms.InitSubRoomSelection((int)GameType.DEAL);
            Game.Run(0.5f);
            Ui.Field<Button>(rooms, "playButton").onClick.Invoke();
            // One engine second gives a fourth table time to appear if the limit failed.
            Game.Run(1);
            Assert.Equal(3, Tables.Length);

            // Lobby rows are named by table id, like the thumbnails.
            list.Find(first.SocketController.GetTableId()).GetComponent<Button>().onClick.Invoke(); // a row returns to its table
            Game.Until(() => !first.IsMinimized, "the first table in front");
            Assert.True(second.IsMinimized && third.IsMinimized);
            Assert.Equal(first.transform.position.x, Camera.main.transform.position.x);

            Press(first, InGameUiEvents.AddTable); // at most 3 tables
            Game.Run(0.5f);
            // At three tables, AddTable does not even open the picker.
            Assert.False(first.InGameUiManager.IsScreenActive(InGameScreens.AddTable));
            Assert.Equal(3, Tables.Length);
            Game.NoExceptions();
        }

        [Fact]
        public void AfterARestartReopeningOneOfTwoTablesKeepsTheOtherStored()
        {
            var (mobile, me) = NewUser(500);
            string device = Game.NewDataDir();
            // Logs in on its own data directory with "stay logged in" on, so the restart below
            // finds the user logged in.
            Session.LogInAs(mobile, device, stayLoggedIn: true); // logged in again at the next start
            Game.Run(0.5f);
            var first = PlayCash(GameType.POINT);
            Running(first);
            var second = AddTable(first, GameType.DEAL);
            Running(second);
            Game.Until(() => RunningGames(me).Count == 2, "both running tables stored", Slow);
            // The first table's id is kept so the lobby row can be matched to it after the
            // restart.
            string firstId = first.TableID;

            Game.Start(device); // the app starts again, logged in; the lobby lists both tables
            Game.Until(Session.InMainMenu, "the main menu");
            Transform list = Ui.Field<Transform>(ActiveTablesManager.Instance, "container");
            // After the restart no table objects exist; the two rows come from the server's stored
            // running games.
            Game.Until(() => list.childCount == 2, "two rows", Slow);
            Assert.Equal(firstId, list.GetChild(0).name);
            list.GetChild(0).GetComponent<Button>().onClick.Invoke(); // reopens the first table, which stores the running tables again
            // Only the reopened table exists, and it is back in play.
            Game.Until(() => Tables.Length == 1 && Tables[0].SocketController.GetSocketState() == SocketState.Game_Running, "the first table again", Slow);
            Game.Run(3);
            Session.Settle();
            // Reopening one table must not remove the other from the server's stored list.
            Assert.Equal(2, RunningGames(me).Count); // the second table can still be reopened
            Game.NoExceptions();
        }

        [Fact]
        public void TheTablesPickerTakesSeatsWithoutRoomsOfTheSubTypeAndThenATypeWithFewerSubTypes()
        {
            LoggedIn();
            var t = PlayCash(GameType.POINT);
            Press(t, InGameUiEvents.AddTable);
            Game.Until(() => t.InGameUiManager.IsScreenActive(InGameScreens.AddTable), "the room picker on the table");
            Game.Run(0.1f);
            var picker = t.InGameUiManager.GetScreen(InGameScreens.AddTable).GetComponent<AddTableUiManager>();
            Game.Until(() => Ui.Field<System.Collections.IList>(picker, "downloadedRoomDetails").Count > 0, "the room list");
            Button play = Ui.Field<Button>(picker, "playButton");
            // Pool is picked so sub-type and seat choices can be combined.
            picker.SelectGameType((int)GameType.POOL);
            Game.Run(0.5f);
            Ui.Choice(picker, "subTypeContainer", "Pool 201").onClick.Invoke();
            Ui.Choice(picker, "playersContainer", "4").onClick.Invoke(); // 4 seats only at Pool 101
            // Pool 201 has no four-seat room, so Play is disabled.
            Assert.False(play.interactable);
            Ui.Choice(picker, "subTypeContainer", "Pool 101").onClick.Invoke();
            Assert.True(play.interactable);
            // Pool 201 is picked after Pool 101, and the game type then changes to POINT, which
            // has fewer sub-types. Play must still be enabled.
            Ui.Choice(picker, "subTypeContainer", "Pool 201").onClick.Invoke(); // the later sub-type, then a type with one
            picker.SelectGameType((int)GameType.POINT);
            Game.Run(0.5f);
            Assert.True(play.interactable);
            Game.NoExceptions();
        }

        /// <summary>
        /// Builds the key-value payload the socket emits send. A repeated key makes ToDictionary
        /// throw.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, object> Map(params (string k, object v)[] kv) => kv.ToDictionary(x => x.k, x => x.v);

        /// <summary>The friends-mode table's screen, once its Start ran.</summary>
        static PlayWithFriendsModeManager FriendsScreen(GamePlayManager t)
        {
            Game.Until(() => t.InGameUiManager.GetPlayWithFriendsManager() != null, "the private table screen", Slow);
            // One more frame-time so the screen's Start has run before it is used.
            Game.Run(0.1f);
            return t.InGameUiManager.GetPlayWithFriendsManager();
        }

        [Fact]
        public void CreateRoomShowsAndSharesACodeThatAFriendJoinsWith()
        {
            LoggedIn();
            MainMenuController.instance.HandleUiEvents(MainMenuButtonEvent.CREATE_ROOM);
            Game.Until(() => Ui.IsOpen(ScreenType.ROOM_TYPE_SELECTION), "the room picker");
            var rooms = Ui.Screen(ScreenType.ROOM_TYPE_SELECTION).GetComponent<RoomsManager>();
            Game.Until(() => Ui.Field<System.Collections.IList>(rooms, "downloadedRoomDetails").Count > 0, "the room list");
            rooms.InitSubRoomSelection((int)GameType.POINT);
            Game.Run(0.5f);
            Ui.Field<Button>(rooms, "playButton").onClick.Invoke();
            Game.Until(() => Tables.Length == 1, "the table");
            var t = Tables[0];
            var friends = FriendsScreen(t);
            // The private-table screens are indexed by the PlayWithFriendsScreen value.
            GameObject codeScreen = friends.screens[(int)PlayWithFriendsScreen.RoomCode];
            Text shown = codeScreen.transform.Find("RoomCode/Text").GetComponent<Text>();
            Game.Until(() => codeScreen.activeSelf && shown.text.Length > 0, "the room code", Slow);
            string code = shown.text;
            // The code is exactly six digits.
            Assert.Matches("^[0-9]{6}$", code);
            friends.HandleEvents("share");
            // The shared text recorded by the sharing plugin must contain the code.
            Assert.Contains(code, VoxelBusters.NativePlugins.Sharing.LastShared);
            Game.Run(0.5f); // the button lock lifts
            friends.HandleEvents("play");

            // The friend is a new user on a plain socket.
            var (_, friend) = NewUser(500); // the friend's phone: finds the room by its code and joins it
            var other = OtherClient();
            string found = null;
            // The whole reply is turned into JSON so the success flag can be checked as a
            // substring.
            other.Socket.On("getPrivateRoomDetails", (s, p, a) => found = JsonMapper.ToJson(a));
            other.Socket.Emit("getPrivateRoomDetails", Map(("tableId", code)));
            Game.Until(() => found != null, "the room found by the friend", Slow);
            Assert.Contains("\"success\":1", found);
            // The friend joins with the table's room id and entry fee, sent as strings, and the
            // code as the table id.
            other.Socket.Emit("joinPrivateRoom", Map(("roomId", t.RoomData.roomId + ""), ("players", "2"), ("value", t.RoomData.entryFee + ""), ("userId", friend + ""), ("tableId", code)));
            Running(t);
            Assert.Contains(friend, t.InGameManager.GetMatchDetals().players.Select(p => p.GetPlayerData().userId));
            // For a private table, the code serves as the table id.
            Assert.Equal(code, t.SocketController.GetTableId());
            other.Close();
            Game.NoExceptions();
        }

        /// <summary>A room that a friend's phone (a plain socket) created and sits at: the friend's id, the code, the socket.</summary>
        (int host, string code, BestHTTP.SocketIO.SocketManager socket) FriendsRoom()
        {
            var (_, host) = NewUser(500);
            var other = OtherClient();
            string code = null;
            // The code is the tableId in the first reply argument.
            other.Socket.On("getPrivateRoomDetails", (s, p, a) => code = ((System.Collections.Generic.Dictionary<string, object>)a[0])["tableId"].ToString());
            // A private room with room id "1", two seats and value "20", created for the friend.
            other.Socket.Emit("createPrivateRoom", Map(("roomId", "1"), ("players", "2"), ("value", "20"), ("userId", host + "")));
            Game.Until(() => code != null, "the friend's room code", Slow);
            // The creator then joins its own room, so it is seated before the game's player
            // arrives.
            other.Socket.Emit("joinPrivateRoom", Map(("roomId", "1"), ("players", "2"), ("value", "20"), ("userId", host + ""), ("tableId", code)));
            return (host, code, other);
        }

        /// <summary>JOIN_ROOM from the main menu: the table with the code screen.</summary>
        static (GamePlayManager, PlayWithFriendsModeManager) JoinRoom()
        {
            MainMenuController.instance.HandleUiEvents(MainMenuButtonEvent.JOIN_ROOM);
            Game.Until(() => Tables.Length == 1, "the table");
            var friends = FriendsScreen(Tables[0]);
            // JOIN_ROOM opens the table on its code-entry screen.
            Assert.True(friends.screens[(int)PlayWithFriendsScreen.JoinRoom].activeSelf);
            return (Tables[0], friends);
        }

        static void Submit(PlayWithFriendsModeManager friends, string code)
        {
            Game.Run(0.5f); // the button lock lifts
            // The code is typed into the field before "submit" reads it.
            friends.roomCodeInputField.text = code;
            friends.HandleEvents("submit");
        }

        /// <summary>
        /// Only an exact text match counts. GetComponentsInChildren skips inactive objects by
        /// default, so only shown texts are found.
        /// </summary>
        static bool Shows(GamePlayManager t, string text) => t.InGameUiManager.GetComponentsInChildren<Text>().Any(x => x.text == text);

        [Fact]
        public void JoinRoomWithTheCodeFindsTheRoomAndJoins()
        {
            // The friend's room is made before the player logs in, so the code exists when it is
            // submitted.
            var (host, code, other) = FriendsRoom();
            LoggedIn();
            var (t, friends) = JoinRoom();
            Submit(friends, code);
            GameObject details = friends.screens[(int)PlayWithFriendsScreen.RoomDetails];
            // The details screen must replace the code-entry screen.
            Game.Until(() => details.activeSelf && !friends.screens[(int)PlayWithFriendsScreen.JoinRoom].activeSelf, "the room's details", Slow);
            Assert.Equal("POINT", details.transform.Find("Heading").GetComponent<Text>().text);
            Game.Run(0.5f);
            friends.HandleEvents("play");
            Running(t);
            // The room's creator is among the dealt players.
            Assert.Contains(host, t.InGameManager.GetMatchDetals().players.Select(p => p.GetPlayerData().userId));
            other.Close();
            Game.NoExceptions();
        }

        [Fact]
        public void JoinRoomRefusesAWrongCodeWithTheServersMessageAndAShortBalance()
        {
            var (_, code, other) = FriendsRoom();
            // Ten on the wallet is below the room's fee of 20, so the code is found but the seat
            // is refused.
            LoggedIn(cash: 10); // the room's fee is 20
            var (t, friends) = JoinRoom();
            Submit(friends, "999999");
            Game.Until(() => Shows(t, "Invalid room code"), "the server's message", Slow);
            // The message is dismissed before the next submit.
            t.GetComponentInChildren<MessageScript>().OnClickOnOk();
            Submit(friends, code);
            Game.Until(() => friends.screens[(int)PlayWithFriendsScreen.RoomDetails].activeSelf && !friends.screens[(int)PlayWithFriendsScreen.JoinRoom].activeSelf, "the room's details", Slow);
            Game.Run(0.5f);
            friends.HandleEvents("play");
            Game.Until(() => Shows(t, "You don't have sufficent coins to play this game"), "the fee refusal");
            // After the refusal the table still waits for an opponent, so the player was never
            // seated.
            Assert.Equal(SocketState.WaitingForOpponent, t.SocketController.GetSocketState());
            other.Close();
            Game.NoExceptions();
        }

        [Fact]
        public void ADroppedConnectionReconnectsAndUserReconnectRestoresTheTable()
        {
            LoggedIn();
            var t = PlayCash(GameType.POINT);
            Running(t);
            string table = t.SocketController.GetTableId();
            // Closing the game's own socket manager cuts the connection without touching the table
            // state.
            Ui.Field<BestHTTP.SocketIO.SocketManager>(t.SocketController, "socketManager").Close(); // the network drops
            Game.Until(() => t.SocketController.GetSocketState() == SocketState.ReConnecting, "the reconnecting state");
            Game.Until(() => t.SocketController.GetSocketState() == SocketState.Game_Running, "the table restored", Slow);
            Assert.Equal(table, t.SocketController.GetTableId());
            // After the reconnect, the player's hand of at least 13 cards is back.
            Assert.True(t.InGameManager.GetMyPlayerObject().GetCards().Count >= 13);
            // Seeing the turn leave and then return shows the server's turns reach the new
            // connection.
            Game.Until(() => !MyTurn(t), "a turn of the bot", Slow); // the server's turns reach the new connection
            Game.Until(() => MyTurn(t), "my turn again", Slow);
            Game.NoExceptions();
        }

        [Fact]
        public void ResumingTwiceWhileReconnectingKeepsOneConnection()
        {
            LoggedIn();
            var t = PlayCash(GameType.POINT);
            Running(t);
            PlayerLoopStandIn.SendApplicationMessage("OnApplicationPause", true); // the player switches away and back
            PlayerLoopStandIn.SendApplicationMessage("OnApplicationPause", false);
            // The manager created by the first resume.
            var first = Ui.Field<BestHTTP.SocketIO.SocketManager>(t.SocketController, "socketManager");
            PlayerLoopStandIn.SendApplicationMessage("OnApplicationPause", true); // and again, before that connection is up
            PlayerLoopStandIn.SendApplicationMessage("OnApplicationPause", false);
            // The second resume replaced it with a new manager.
            Assert.NotSame(first, Ui.Field<BestHTTP.SocketIO.SocketManager>(t.SocketController, "socketManager"));
            Game.Until(() => t.SocketController.GetSocketState() == SocketState.Game_Running, "the table restored", Slow);
            Game.Run(2);
            Assert.False(first.Socket.IsOpen); // the earlier attempt was closed, not left to connect beside the new one
            Game.NoExceptions();
        }

        [Fact]
        public void ASecondSessionOfTheSameUserGetsForceLeft()
        {
            int me = LoggedIn();
            var other = OtherClient(); // the same account already plays this room on another phone
            // The same user id joins room "1" from the other socket before the app does.
            other.Socket.Emit("joinRoom", Map(("roomId", "1"), ("players", "2"), ("value", "20"), ("userId", me + ""), ("userName", "Other phone")));
            Game.Run(1);
            var t = PlayCash(GameType.POINT);
            Game.Until(() => Shows(t, "Another session is running with same account"), "the other session's message", Slow);
            // The socket state drops to NULL once the server reports the other session.
            Assert.Equal(SocketState.NULL, t.SocketController.GetSocketState());
            t.GetComponentInChildren<MessageScript>().OnClickOnOk();
            // Confirming the message asks the app to quit.
            Game.Until(() => PlayerLoopStandIn.QuitRequested, "the app to quit");
            other.Close();
        }

        [Fact]
        public void LeaveFromTheLobbyLeavesARunningTableWithoutOpeningIt()
        {
            int me = LoggedIn();
            var t = PlayCash(GameType.POINT);
            Running(t);
            string table = t.SocketController.GetTableId();
            Press(t, InGameUiEvents.GoToLobby);
            Game.Until(() => t.IsMinimized && Ui.IsOpen(ScreenType.ROOM_TYPE_SELECTION), "the lobby");
            Game.Until(() => RunningGames(me).Count == 1, "the running table stored", Slow);
            // The leave request goes through GlobalGameManager while the table stays minimised.
            GlobalGameManager.instance.SendLeaveTableRequest(table);
            var other = OtherClient(); // the server no longer has the player at that table
            string answer = null;
            other.Socket.On("userReconnectMsg", (s, p, a) => answer = JsonMapper.ToJson(a));
            // Repeatedly sends userReconnect for the player and table until the server says "Match
            // Data not found". The answer is reset to "" while a request is pending. For example:
            // null sends the first request; a reply with "Reconnect Success" sends another; a
            // reply containing "Match Data not found" ends the wait.
            Game.Until(() =>
            {
                if (answer == null || answer.Contains("Reconnect Success")) { answer = ""; other.Socket.Emit("userReconnect", Map(("userId", me), ("tableId", table))); }
                return answer.Contains("Match Data not found");
            }, "the server to let the player go", Slow);
            other.Close();
            // The leave never brought the table in front, and the camera stays at the lobby.
            Assert.True(t.IsMinimized);
            Assert.Equal(0f, Camera.main.transform.position.x);
            Game.NoExceptions();
        }

        /// <summary>A private pool 101 table for three: friend A (who drops at once every deal the player is dealt into, and
        /// plays as B does once the player is out) and friend B (who draws and throws the same card every turn) on plain
        /// sockets, then the game joins with the code. Answers A's socket and the last playerObject it saw.</summary>
        (GamePlayManager t, Func<JsonData> players) PoolWithTwoFriends(double cash)
        {
            // A and B are the friends, each with 500 and a plain socket.
            var (_, a) = NewUser(500);
            var (_, b) = NewUser(500);
            var sa = OtherClient();
            var sb = OtherClient();
            string code = null, table = null;
            // next is the card B most recently saw offered; seen is the last playerObject list A
            // received.
            JsonData next = null, seen = null;
            sa.Socket.On("getPrivateRoomDetails", (x, p, args) => code = ((System.Collections.Generic.Dictionary<string, object>)args[0])["tableId"].ToString());
            // The arguments go through JSON into JsonData, and the first one is the player list.
            // The table id is taken from its first entry when the list is not empty.
            sa.Socket.On("playerObject", (x, p, args) => { seen = JsonMapper.ToObject(JsonMapper.ToJson(args))[0]; if (seen.Count > 0) table = seen[0]["tableId"].ToString(); });
            void DrawAndThrow(BestHTTP.SocketIO.SocketManager s, int id, object[] args)
            {
                // A friend acts only when the second argument of the timer event is its own id,
                // and only after a next card has been seen.
                if (args[1].ToString() != id + "" || next == null) return;
                // The seen card's three fields are copied as numbers into the card payload.
                var c = Map(("cardIndex", (double)next["cardIndex"]), ("cardTypeValue", (double)next["cardTypeValue"]), ("cardNumber", (double)next["cardNumber"]));
                // Draws the next card and then throws that same card, which leaves the friend's
                // hand unchanged.
                s.Socket.Emit("getCard", Map(("userId", id + ""), ("tableId", table), ("cardThrow", "nextcard")));
                s.Socket.Emit("dropCard", Map(("userId", id + ""), ("tableId", table), ("card", c)));
            }
            // True once the player's entry in the latest playerObject has isGameBlock set.
            bool playerOut() => seen.Cast<JsonData>().Any(p => (long)(double)p["userId"] == GlobalGameManager.USER_ID && (bool)p["isGameBlock"]);
            sa.Socket.On("cardDropTimeCount", (x, p, args) =>
            {
                // While the player is still in the pool, A drops the round with no cards or
                // groups. Once the player is out, A plays on like B.
                if (playerOut()) DrawAndThrow(sa, a, args);
                else sa.Socket.Emit("dropRound", Map(("userId", a + ""), ("tableId", table), ("cards", new object[0]), ("cardGroup", Map(("groups", new object[0]), ("result", "drop")))));
            });
            // Only B listens for the next card, and A's turns use the same value.
            sb.Socket.On("remainingCardsAndTurn", (x, p, args) => next = JsonMapper.ToObject(JsonMapper.ToJson(args))[0]["turnAndCard"]["nextcard"]);
            sb.Socket.On("cardDropTimeCount", (x, p, args) => DrawAndThrow(sb, b, args));
            const string pool = "18"; // Pool 101, entry 10
            sa.Socket.Emit("createPrivateRoom", Map(("roomId", pool), ("players", "3"), ("value", "10"), ("userId", a + "")));
            Game.Until(() => code != null, "the room code", Slow);
            sa.Socket.Emit("joinPrivateRoom", Map(("roomId", pool), ("players", "3"), ("value", "10"), ("userId", a + ""), ("tableId", code)));
            sb.Socket.Emit("joinPrivateRoom", Map(("roomId", pool), ("players", "3"), ("value", "10"), ("userId", b + ""), ("tableId", code)));
            // The player logs in only after both friends are seated, taking the third seat.
            LoggedIn(cash);
            var (t, friends) = JoinRoom();
            Submit(friends, code);
            Game.Until(() => friends.screens[(int)PlayWithFriendsScreen.RoomDetails].activeSelf && !friends.screens[(int)PlayWithFriendsScreen.JoinRoom].activeSelf, "the room's details", Slow);
            Game.Run(0.5f);
            friends.HandleEvents("play");
            // A function is returned, so callers always read the latest playerObject, not a copy
            // taken here.
            return (t, () => seen);
        }

        /// <summary>Middle drops (the first turn runs out, Drop on the second) until the player is out of the pool.</summary>
        static ResultScreenManager OutOfThePool(GamePlayManager t)
        {
            // Three deals, each lost by a middle drop. The note in the rejoin test puts the total
            // at 120 after three, which is past the pool's 101.
            for (int round = 0; round < 3; round++)
            {
                Running(t);
                Game.Until(() => MyTurn(t), "my first turn", Slow);
                // The first turn is allowed to expire, so the drop on the next turn counts as a
                // middle drop.
                Game.Until(() => !MyTurn(t), "my first turn to run out", Slow);
                DropOnMyTurn(t);
                Game.Until(() => t.ResultManager != null, "the result", Slow);
                // After the first deal no one is out yet, so no rejoin is offered.
                if (round == 0) Assert.False(t.ResultManager.rejoinButton.activeSelf); // nobody is out yet
                // After the first two deals the test waits for the next deal. After the third the
                // result screen stays, so the rejoin offer can be read.
                if (round < 2) Game.Until(() => t.ResultManager == null, "the next deal", Slow);
            }
            return t.ResultManager;
        }

        [Fact]
        public void RejoinAPaidPoolAtTheComputedScore()
        {
            var (t, players) = PoolWithTwoFriends(500);
            var result = OutOfThePool(t); // 120 points; A has 60 (first drops), B none
            // Waits until both a positive rejoin score and the rejoin button are shown.
            Game.Until(() => Ui.Field<int>(result, "rejoinPoint") > 0 && result.rejoinButton.activeSelf, "the rejoin offer", Slow);
            result.OnClickOnRejoin();
            Game.Until(() => t.GetComponentInChildren<MessageScript>() != null, "the rejoin confirmation");
            // The offered start of 61 is one more than A's 60, the higher friend score.
            Assert.Contains("you will begin with 61 score", Ui_Texts(t));
            t.GetComponentInChildren<MessageScript>().OnClickOnOk();
            // The fourth deal must include the player again.
            JsonData me = FourthDeal(players);
            Assert.Equal(13, me["cards"].Count);
            Assert.Equal("61", me["totalPoints"].ToString());
            Assert.False((bool)me["isGameBlock"]);
            Game.NoExceptions();
        }

        [Fact]
        public void RejoinIsRefusedWhenTheBalanceIsShort()
        {
            // Fifteen on the wallet pays the entry of 10, leaving 5, too little to rejoin.
            var (t, players) = PoolWithTwoFriends(15); // the entry fee of 10 leaves 5
            var result = OutOfThePool(t);
            Game.Until(() => Ui.Field<int>(result, "rejoinPoint") > 0 && result.rejoinButton.activeSelf, "the rejoin offer", Slow);
            result.OnClickOnRejoin();
            Assert.Contains("You don't have sufficient coins to Rejoin this table", Ui_Texts(t));
            // The refusal also hides the rejoin button.
            Assert.False(result.rejoinButton.activeSelf);
            JsonData me = FourthDeal(players); // dealt without the player
            // In the fourth deal the player holds no cards and stays blocked.
            Assert.Equal(0, me["cards"].Count);
            Assert.True((bool)me["isGameBlock"]);
            Running(t);
            for (int turns = 0; turns < 2; turns++) // the player watches the friends play on: the turn marker follows them
            {
                // Two changes of the current turn show that the player, while watching, still
                // follows the friends' turns.
                int turn = t.InGameManager.GetCurrentTurn();
                Game.Until(() => t.InGameManager.GetCurrentTurn() != turn, "the next turn", Slow);
            }
            Game.NoExceptions();
        }

        /// <summary>The player's entry in the server's playerObject of the fourth deal.</summary>
        static JsonData FourthDeal(Func<JsonData> players)
        {
            // JSON numbers arrive as doubles, so matchRound is cast through double. The first
            // entry has to show a started fourth round.
            Game.Until(() => (bool)players()[0]["isStart"] && (int)(double)players()[0]["matchRound"] == 4, "the fourth deal", Slow);
            // The user id is likewise cast through double to long before it is compared with the
            // player's id.
            return players().Cast<JsonData>().First(p => (long)(double)p["userId"] == GlobalGameManager.USER_ID);
        }

        /// <summary>
        /// All shown texts of the table joined with " | ", so assertions can look for a phrase as a
        /// substring.
        /// </summary>
        static string Ui_Texts(GamePlayManager t) => string.Join(" | ", t.GetComponentsInChildren<Text>().Select(x => x.text));
    }
}
