/*
 * Drives the game through its menus and table screens on a server shared by the "server"
 * collection, and checks the results against both the UI and the server's test routes. Each
 * scenario starts from LoggedIn, which creates a fresh user, then uses Pick or Dealt to reach a
 * table. The helpers MyTurn, PickFrom, Touch and Confirm play turns by simulated mouse input.
 * Table, InGame and Me are looked up again on every read, so they turn null once the table scene
 * is gone. The last two tests call CardPointCalculator directly on hands built from short strings
 * by C and G.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Rummy.Tests
{
    /// <summary>Play at an online table: rooms and joining, a round, show, drop and results, each from the main menu
    /// against the stand-in server's tables; then the card rules the round rests on.</summary>
    [Collection("server")]
    public class TableTests
    {
        /// <summary>
        /// Counts users created across every test in this class; with the process id it keeps each
        /// mobile number unique across runs.
        /// </summary>
        static int users;
        /// <summary>
        /// Injected through the "server" collection, so all tests in it share one server and run
        /// one after another.
        /// </summary>
        readonly ServerFixture server;

        public TableTests(ServerFixture server) => this.server = server;

        /// <summary>A new user signed up over REST (with money when asked), logged in on the game's LOGIN screen.</summary>
        void LoggedIn(float credit = 0)
        {
            // Ten digits: "95", the process id modulo 10000 and the counter. For example, process
            // 123456 and the first user give "9534560001", and Substring(6) in the next line makes
            // the name "T0001".
            string mobile = "95" + (Environment.ProcessId % 10000).ToString("D4") + (++users).ToString("D4");
            Session.SignUp(server, mobile, "T" + mobile.Substring(6), "t" + mobile + "@mail.co");
            // Looks up the new user's id through the /test/user route, then credits that id; with
            // credit 0 the user has no funds, which the no-funds test relies on.
            if (credit > 0) Session.Post("/test/credit", new { userId = (int)Session.Post("/test/user", new { mobile })["result"]["userId"], amount = credit });
            Session.LogInAs(mobile, menu: InMainMenu);
        }

        /// <summary>
        /// The menu alone is not enough: a GamePlayManager still alive means the table has not
        /// closed yet.
        /// </summary>
        static bool InMainMenu() => Session.InMainMenu() && Table == null;

        /// <summary>
        /// Searches the scene on every read, so it is null before joining and after the table
        /// closes; callers check it before using InGame or Me.
        /// </summary>
        static GamePlayManager Table => UnityEngine.Object.FindObjectOfType<GamePlayManager>();
        static InGameManager InGame => Table.InGameManager;
        static global::Player Me => InGame.GetMyPlayerObject();

        /// <summary>The main menu's free ("offline") or cash ("online") button, then the room picker's tab of the game type,
        /// the seat count and Play.</summary>
        static RoomsManager Pick(string button, GameType type, int seats = 2)
        {
            Ui.Screen(ScreenType.MAIN_MENU).GetComponent<MainMenuScreen>().OnClickOnButton(button);
            Game.Until(() => Ui.IsOpen(ScreenType.ROOM_TYPE_SELECTION), "the room picker");
            var rooms = Ui.Screen(ScreenType.ROOM_TYPE_SELECTION).GetComponent<RoomsManager>();
            // The room list downloads asynchronously, and choosing a tab before it arrives finds
            // no rooms, so this waits for the private list to fill.
            Game.Until(() => Ui.Field<List<RoomData>>(rooms, "downloadedRoomDetails").Count > 0, "the room list");
            rooms.InitSubRoomSelection((int)type);
            Game.Run(0.5f);
            Transform seatButtons = Ui.Field<Transform>(rooms, "playersContainer");
            // Picks the seat button whose label equals the seat count; First throws if no such
            // button is shown for the chosen type.
            Enumerable.Range(0, seatButtons.childCount).Select(i => seatButtons.GetChild(i).GetComponent<Button>())
                .First(b => b.GetComponentInChildren<Text>(true).text == seats.ToString()).onClick.Invoke();
            Ui.Field<Button>(rooms, "playButton").onClick.Invoke();
            return rooms;
        }

        /// <summary>Joins a room and waits for the local hand of 13.</summary>
        static void Dealt(string button, GameType type, int seats = 2)
        {
            Pick(button, type, seats);
            // A deal can wait for matchmaking and the toss, hence the long timeout; exactly 13
            // cards marks a finished deal.
            Game.Until(() => Table != null && Me != null && Me.GetCards().Count == 13, "the deal", 600);
        }

        /// <summary>No card on the table is moving (a press on a moving card is ignored) and the deck is shown.</summary>
        static bool Settled() => InGame.tableCards[0].activeInHierarchy && !UnityEngine.Object.FindObjectsOfType<Card>().Any(c => DOTween.IsTweening(c.transform));

        /// <summary>
        /// Both conditions are needed: the action can switch to PickCard while dealt cards are
        /// still tweening, and a tap then would be lost.
        /// </summary>
        static void MyTurn() => Game.Until(() => Table.DragHandller.playerAction == PlayerAction.PickCard && Settled(), "my turn", 600);

        /// <summary>True at the start of the local player's turn; false when the game ended first.</summary>
        static bool MyTurnOrGameOver()
        {
            // && binds tighter than ||, so this ends on a closed table, an open result screen, or
            // the player's turn with settled cards.
            Game.Until(() => Table == null || IsOpen(InGameScreens.ResultScreen) || Table.DragHandller.playerAction == PlayerAction.PickCard && Settled(), "my turn", 600);
            return Table != null && !IsOpen(InGameScreens.ResultScreen);
        }

        /// <summary>
        /// Input.mousePosition is in screen pixels, so world positions are projected through the
        /// main camera.
        /// </summary>
        static Vector3 ScreenPoint(GameObject o) => Camera.main.WorldToScreenPoint(o.transform.position);

        /// <summary>A finger pressed on one object and lifted over another (the same one for a tap).</summary>
        static void Touch(GameObject from, GameObject to)
        {
            // Press, move and release each get their own frames, so the drag handler sees a start,
            // a move and an end rather than one event.
            Input.mousePosition = ScreenPoint(from);
            Input.SetMouseButton(0, true);
            Game.Run(0.1f);
            Input.mousePosition = ScreenPoint(to);
            Game.Run(0.1f);
            Input.SetMouseButton(0, false);
            Game.Run(0.1f);
        }

        /// <summary>
        /// tableCards is indexed by the CardType value, so the enum order must match the order of
        /// the table's piles.
        /// </summary>
        static GameObject Pile(CardType type) => InGame.tableCards[(int)type];

        static void PickFrom(CardType pile)
        {
            Touch(Pile(pile), Pile(pile));
            // A pick is complete only when the hand reaches 14 and the picked card has stopped
            // moving.
            Game.Until(() => Me.GetCards().Count == 14 && Settled(), "the pick", 60);
        }

        /// <summary>Yes on the table's open confirmation pop-up.</summary>
        static string Confirm()
        {
            Game.Until(() => UnityEngine.Object.FindObjectOfType<InGameMessageScript>() != null, "the confirmation");
            Game.Run(0.1f); // drawn before it is tapped
            var popup = UnityEngine.Object.FindObjectOfType<InGameMessageScript>();
            string text = popup.descText.text;
            // The text is read before Yes is pressed because the pop-up may be destroyed once it
            // is answered.
            popup.OnClickOnYes();
            return text;
        }

        /// <summary>
        /// Checks for null first, so this is simply false once the table has closed.
        /// </summary>
        static bool IsOpen(InGameScreens screen) => Table != null && Table.InGameUiManager.IsScreenActive(screen);

        /// <summary>The result screen's rows: name, points, result message.</summary>
        static List<(string name, string points, string message)> ResultRows()
        {
            Transform rows = UnityEngine.Object.FindObjectOfType<ResultScreenManager>().container;
            // Inactive rows are skipped, so the count equals the players shown; each row must have
            // Name, Points and ResultMessage children or Find returns null and this throws.
            return Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i)).Where(r => r.gameObject.activeSelf)
                .Select(r => (r.Find("Name").GetComponent<Text>().text, r.Find("Points").GetComponent<Text>().text, r.Find("ResultMessage").GetComponent<Text>().text)).ToList();
        }

        /// <summary>
        /// Free room on a point table: join, wait for the deal, leave and confirm the server has
        /// freed the seat.
        /// </summary>
        [Fact]
        public void PlayOnAFreePracticeRoomJoinsATableAndLeaveGivesTheSeatUp()
        {
            LoggedIn();
            RoomsManager rooms = Pick("offline", GameType.POINT);

            List<RoomData> shown = Ui.Field<List<RoomData>>(rooms, "currentRooms");
            Assert.NotEmpty(shown);
            Assert.All(shown, r => Assert.True(r.gameTypeEnum == GameType.POINT && r.IsOnlineTableRoom()));
            // The picker shows only the chosen type's online-table rooms, so it must show fewer
            // rooms than were downloaded.
            Assert.True(shown.Count < Ui.Field<List<RoomData>>(rooms, "downloadedRoomDetails").Count);
            Game.Until(() => Table != null && Table.InGameUiManager.tableMessage.text.StartsWith("Waiting For Opponent"), "the matchmaking countdown", 120);
            Assert.True(Table.RoomData.isFree);
            Assert.Equal(GameType.POINT, Table.RoomData.gameTypeEnum);

            Game.Until(() => Me != null && Me.GetCards().Count == 13, "the deal", 600);
            string tableId = Table.SocketController.GetTableId();

            Table.InGameUiManager.HandleUiEvents(InGameUiEvents.Leave_Room);
            Assert.Contains("quit", Confirm());
            Game.Until(InMainMenu, "the lobby", 120);
            // The server reports "Invalid Table" for the id once the player has left, so this
            // polls until the seat is released.
            Game.Until(() => Session.Post("/test/table", new { tableId, stack = 0 })["message"].ToString() == "Invalid Table", "the seat given up (leftFromTable)");
            Game.Until(() => !MainMenuController.instance.IsButtonLock(), "the menu buttons");
            // Pressed only after the menu buttons unlock, so the back key reaches the lobby and
            // opens the exit question that the next line answers.
            Input.PressKey(KeyCode.Escape); // the lobby, with nothing over it, takes the back key
            Session.Answer("want to exit");
            Game.NoExceptions();
        }

        [Fact]
        public void ThePickerTakesATypeBeforeTheRoomListAndSeatsWithoutRoomsOfTheSubType()
        {
            // Checks the picker before and after the room list arrives, and the Play button across
            // sub types and seat counts.
            LoggedIn();
            Ui.Screen(ScreenType.MAIN_MENU).GetComponent<MainMenuScreen>().OnClickOnButton("offline");
            Game.Until(() => Ui.IsOpen(ScreenType.ROOM_TYPE_SELECTION), "the room picker");
            var rooms = Ui.Screen(ScreenType.ROOM_TYPE_SELECTION).GetComponent<RoomsManager>();
            Button play = Ui.Field<Button>(rooms, "playButton");
            // Nothing has downloaded yet, so the Deal tab below sets its heading but has no room
            // to enable Play.
            Assert.Empty(Ui.Field<List<RoomData>>(rooms, "downloadedRoomDetails")); // a tab tapped before the room list came
            rooms.InitSubRoomSelection((int)GameType.DEAL);
            Game.Run(0.5f);
            Assert.Equal("Deal Rummy", rooms.headingText.text);
            Assert.False(play.interactable);

            Game.Until(() => Ui.Field<List<RoomData>>(rooms, "downloadedRoomDetails").Count > 0, "the room list");
            rooms.InitSubRoomSelection((int)GameType.POOL);
            Game.Run(0.5f);
            Ui.Choice(rooms, "subTypeContainer", "Pool 201").onClick.Invoke();
            // With Pool 201 selected, 4 seats matches no room, so Play stays disabled until Pool
            // 101 is chosen.
            Ui.Choice(rooms, "playersContainer", "4").onClick.Invoke(); // 4 seats only at Pool 101
            Assert.False(play.interactable);
            Ui.Choice(rooms, "subTypeContainer", "Pool 101").onClick.Invoke();
            Assert.True(play.interactable);
            Assert.Equal((4, 101f), (Ui.Field<RoomData>(rooms, "currentRoom").players, Ui.Field<RoomData>(rooms, "currentRoom").gameOrPoint));

            // Leaves a later sub type selected, then switches to Point, which has a single sub
            // type, to show the selection does not carry over and block Play.
            Ui.Choice(rooms, "subTypeContainer", "Pool 201").onClick.Invoke(); // the later sub type, then a type with one
            rooms.InitSubRoomSelection((int)GameType.POINT);
            Game.Run(0.5f);
            Assert.Equal("Point Rummy", rooms.headingText.text);
            Assert.True(play.interactable);
            Game.NoExceptions();
        }

        [Fact]
        public void ACashRoomWithoutFundsIsRefusedAndOffersAddCash()
        {
            // No credit is given, so the cash room is refused before any table is created, and Yes
            // on the last pop-up leads to the payment screen.
            LoggedIn();
            Pick("online", GameType.POOL);

            Game.Until(() => Ui.Message()?.Contains("sufficient funds") == true, "the funds message");
            Assert.Null(Table);
            UnityEngine.Object.FindObjectsOfType<MessageScript>().Last().OnClickOnYes();
            Game.Until(() => Ui.IsOpen(ScreenType.PAYMENT), "the add cash screen");
            Game.NoExceptions();
        }

        [Fact]
        public void ACashRoomWhoseBalanceCheckFailsIsNotJoinedByALaterRefresh()
        {
            // Credit of 100 makes the balance check the only reason a join could fail.
            LoggedIn(credit: 100);
            string login = GameConstants.GAME_URLS[(int)RequestType.Login];
            // The shared static URL table is changed, so the finally block must restore it or
            // every later login in the collection would fail.
            GameConstants.GAME_URLS[(int)RequestType.Login] = "http://127.0.0.1:9/login1"; // nothing answers there
            try
            {
                Pick("online", GameType.POINT);
                Game.Until(() => Ui.Message()?.Contains("Unable to reach the server") == true, "the error message");
            }
            finally
            {
                GameConstants.GAME_URLS[(int)RequestType.Login] = login;
            }
            // Dismisses the error; the picker's pending join must not resume when the balance is
            // later refreshed.
            MessageScript.instance.OnClickOnOk();

            MainMenuController.instance.RefreshBalance(); // the lobby's refresh button, the server reached again
            Game.Until(() => MainMenuController.instance.totalBalanceText.text == "100.00", "the refreshed balance");
            // Leaves three seconds for a stale join to start, then checks that none did.
            Game.Run(3);
            Assert.Null(Table);
            Game.NoExceptions();
        }

        [Fact]
        public void ARoundDealsPicksDiscardsAndPlaysTheBotsUntilTheStackIsReshuffled()
        {
            // The toss, the messages and the socket states are brief, so a per-frame watcher
            // collects them rather than polling between steps.
            var messages = new HashSet<string>();
            var states = new HashSet<SocketState>();
            bool tossShown = false, shuffled = false;
            Action watch = () =>
            {
                if (Table == null) return;
                messages.Add(Table.InGameUiManager.tableMessage.text);
                states.Add(Table.SocketController.GetSocketState());
                // The toss card exists only while the toss is shown, so its presence is latched
                // into the flag.
                tossShown |= GameObject.Find("TossCard(Clone)") != null;
                // The closed deck is hidden while it is reshuffled, and also before a deal, which
                // is why the flag is reset after the deal.
                shuffled |= InGame.tableCards[0] != null && !InGame.tableCards[0].activeSelf;
            };
            // Hooked into every frame; the finally block unhooks it so later tests do not run this
            // closure.
            PlayerLoopStandIn.OnFrame += watch;
            try
            {
                LoggedIn();
                Dealt("offline", GameType.POINT, 2);
                Assert.Contains(messages, m => m.StartsWith("Waiting For Opponent: "));
                Assert.True(tossShown);
                Assert.Contains(messages, m => m.EndsWith("have won the toss and will play first"));
                Assert.Contains(SocketState.InitializingCards, states);
                Assert.Equal(2, InGame.GetMatchDetals().players.Count);

                // the wild joker is shown and every card of its rank counts as a joker
                Game.Until(() => Pile((CardType)3).GetComponent<SpriteRenderer>().sprite != null, "the wild joker");
                CardData wild = CardsManagerWild();
                // Same rank in another suit: the icon value plus one, wrapped modulo four, must
                // also count as a joker.
                Assert.True(Table.CardsManager.IsJokerCard(new CardData { cardNumber = wild.cardNumber, cardIcon = (CardIcon)(((int)wild.cardIcon + 1) % 4) }));
                // Any rank other than the wild one, TWO or THREE if the wild card is TWO, must not
                // count as a joker.
                Assert.False(Table.CardsManager.IsJokerCard(new CardData { cardNumber = wild.cardNumber == CardNumber.TWO ? CardNumber.THREE : CardNumber.TWO, cardIcon = CardIcon.CLUB }));

                // turns until the closed deck, cut short by the test-only route, runs low and is reshuffled; a bot that
                // declares first ends the game, and the next table goes on
                int myTurns = 0, openPicks = 0;
                CardData lastDiscard = null;
                bool botsMoved = false;
                // A bot may declare and end a game before the deck runs low, so up to three tables
                // are played until a reshuffle has happened and at least one open pick was made.
                for (int table = 1; !shuffled || openPicks == 0; table++)
                {
                    Assert.True(table <= 3, "the bots won three games before a reshuffle");
                    if (table > 1)
                    {
                        Game.Until(InMainMenu, "the lobby after a bot's win", 900);
                        Dealt("offline", GameType.POINT, 2);
                        lastDiscard = null;
                    }
                    MyTurn();
                    Game.Until(() => System.Text.RegularExpressions.Regex.IsMatch(Me.GetTimerText().text, "^[0-9]+$"), "the turn timer");
                    // The deck was hidden before the deal, so the flag set by the watcher is
                    // cleared here and counts only hides after this point.
                    shuffled = false; // the table cards are hidden until the deal
                    // Shrinks the server's closed deck to six cards, so a few turns are enough to
                    // run it low; the reply echoes the new size.
                    Assert.Equal(6, (int)Session.Post("/test/table", new { tableId = Table.SocketController.GetTableId(), stack = 6 })["stack"]);
                    while ((!shuffled || openPicks == 0) && MyTurnOrGameOver())
                    {
                        // If the top of the open pile is not the card discarded last turn, a bot
                        // has discarded in between.
                        if (lastDiscard != null) botsMoved |= Pile(CardType.DiscardedCard).GetComponent<Card>().GetCardData().cardIndex != lastDiscard.cardIndex;
                        // Every second turn picks from the open pile, unless a joker lies there,
                        // since a joker may be taken only in the first turn.
                        bool open = !Table.CardsManager.IsJokerOnDiscardedCard() && myTurns % 2 == 1;
                        PickFrom(open ? CardType.DiscardedCard : CardType.Stack);
                        if (open) openPicks++;
                        // Discards the first non-joker card; discarding a joker would change the
                        // hand the later turns rely on.
                        Card card = Me.GetCards().First(c => !Table.CardsManager.IsJokerCard(c.GetCardData()));
                        Touch(card.gameObject, Pile(CardType.DiscardedCard));
                        // PlayerAction.NULL marks the end of the turn, so the next MyTurn cannot
                        // see this turn's state.
                        Game.Until(() => Me.GetCards().Count == 13 && Table.DragHandller.playerAction == PlayerAction.NULL, "the discard", 60);
                        lastDiscard = card.GetCardData();
                        // Waits until the open pile shows this discard, so the next bot check
                        // compares against the right card.
                        Game.Until(() => Pile(CardType.DiscardedCard).GetComponent<Card>().GetCardData().cardIndex == lastDiscard.cardIndex, "the discard on the pile");
                        myTurns++;
                    }
                }
                Assert.True(botsMoved);
                Game.NoExceptions();
            }
            finally { PlayerLoopStandIn.OnFrame -= watch; }
        }

        static CardData CardsManagerWild() => Ui.Field<CardData>(Table.CardsManager, "wildjokerCard");

        [Fact]
        public void AShowOfAnUnfinishedHandSubmitsTheGroupsAndIsMarkedAWrongShow()
        {
            // Declares right after a pick, so the hand has unfinished groups and the show must be
            // marked wrong.
            LoggedIn();
            Dealt("offline", GameType.POINT);
            MyTurn();
            PickFrom(CardType.Stack);

            // Dragging a card onto the finish pile starts a show, which asks for confirmation.
            Touch(Me.GetCards()[0].gameObject, Pile(CardType.FinishCard));
            Assert.Contains("show", Confirm());
            Game.Until(() => IsOpen(InGameScreens.SendCard), "the SendCard screen");
            var send = UnityEngine.Object.FindObjectOfType<CardSubmissionManager>();
            Game.Until(() => send.remainingTimeText.text.Length > 0, "the show countdown", 120);
            Assert.True(Me.IsWrongShow());
            // Computes the same submission the screen sends, so the groups can be compared with
            // what the server scored.
            SendCardData hand = InGame.CalculateCardPointsForSubmission(false, false); // what the screen submits
            Assert.True(hand.point > 0);
            send.SendCards();

            Game.Until(() => IsOpen(InGameScreens.ResultScreen) && ResultRows().Count == 2, "the result", 300);
            // A wrong show is charged the capped 80 points.
            Assert.Contains(ResultRows(), r => r.name == Me.GetPlayerData().userName && r.message == "Wrong Show" && r.points == "+80");
            // the server scored the groups as they were submitted
            WinnersRecord mine = Ui.Field<List<WinnersRecord>>(UnityEngine.Object.FindObjectOfType<ResultScreenManager>(), "winnersList")
                .Single(w => w.playerData.userId == GlobalGameManager.USER_ID);
            // The group sizes and the card order the server returns must match the submission
            // exactly.
            Assert.Equal(hand.cardGroup.groups, mine.cardGroups.Select(g => g.Count).ToArray());
            Assert.Equal(hand.cards.Select(c => c.cardIndex), mine.cardGroups.SelectMany(g => g).Select(c => c.cardIndex));
            Game.NoExceptions();
        }

        [Fact]
        public void DropOnACashTableSendsDropRoundAndFoldsTheHand()
        {
            // Funded, so the cash room accepts the join, and Drop then applies cash-table rules.
            LoggedIn(credit: 100);
            Dealt("online", GameType.POINT);
            Assert.False(Table.RoomData.isFree);
            MyTurn();

            Table.InGameUiManager.HandleUiEvents(InGameUiEvents.Drop);
            // Dropping before any pick is the first drop, which the prompt prices at 20 points.
            Assert.Contains("20 points", Confirm());

            Game.Until(() => Me.IsDrop() && Settled(), "the drop");
            // A dropped hand is collapsed, so all its cards lie within two world units across.
            Assert.True(Me.GetCards().Max(c => c.transform.position.x) - Me.GetCards().Min(c => c.transform.position.x) < 2, "the hand is folded");
            Game.Until(() => IsOpen(InGameScreens.ResultScreen) && ResultRows().Count == 2, "the result", 300);
            Assert.Contains(ResultRows(), r => r.name == Me.GetPlayerData().userName && r.message == "First-Drop" && r.points == "+20");
            Game.NoExceptions();
        }

        [Fact]
        public void ResultsShowEveryPlayerThenTheNextDealThenGameOverClosesTheTable()
        {
            LoggedIn();
            Dealt("offline", GameType.DEAL);
            string tableId = Table.SocketController.GetTableId();
            // Drops in each of two deals; after the first result the same table deals again, and
            // after the second the table closes to the lobby.
            for (int deal = 1; deal <= 2; deal++)
            {
                MyTurn();
                Table.InGameUiManager.HandleUiEvents(InGameUiEvents.Drop);
                Confirm();
                Game.Until(() => IsOpen(InGameScreens.ResultScreen) && ResultRows().Count == 2, "the result of deal " + deal, 300);
                var rows = ResultRows();
                Assert.Contains(rows, r => r.name == Me.GetPlayerData().userName && r.message == "First-Drop" && r.points == "+20");
                Assert.Contains(rows, r => r.name != Me.GetPlayerData().userName && r.message == "Winner");
                if (deal == 1)
                {
                    Game.Until(() => !IsOpen(InGameScreens.ResultScreen) && Me != null && Me.GetCards().Count == 13, "the next deal", 600);
                    // The next deal keeps the table id, so it is a new deal on the same table, not
                    // a new table.
                    Assert.Equal(tableId, Table.SocketController.GetTableId());
                }
            }
            Game.Until(InMainMenu, "the lobby after game over", 900);
            Game.NoExceptions();
        }

        [Fact]
        public void AJokerOnTheOpenPileCanBeTakenOnlyInTheFirstTurn()
        {
            LoggedIn();
            Dealt("offline", GameType.POINT);
            MyTurn();
            // Puts a printed joker on top of the open pile, with its server card values set
            // directly.
            Table.CardsManager.SetDiscardedCard(new CardData { cardNumber = CardNumber.JOKER, cardIcon = CardIcon.JOKER, cardsSprite = CardsManager._jokerCardSprite, serverCardObject = new ServerCardObject(200, 5, 0) }, false);

            // With one turn already played, tapping the joker on the open pile is refused, so the
            // hand stays at 13 cards.
            InGame.SetTotalTurnCount(1); // the server's count of turns played in the round
            Touch(Pile(CardType.DiscardedCard), Pile(CardType.DiscardedCard));
            Game.Run(1);
            Assert.Equal(13, Me.GetCards().Count);

            // With no turn played, the same pick is allowed and the joker is added at the end of
            // the hand.
            InGame.SetTotalTurnCount(0);
            PickFrom(CardType.DiscardedCard);
            Assert.Equal(CardNumber.JOKER, Me.GetCards().Last().GetCardData().cardNumber);
        }

        // ---- the card rules, through CardPointCalculator ----

        static CardData C(string card) // "5H", "10S", "AC", "JK" (printed joker)
        {
            // Every other input is a rank followed by one suit letter; a number rank maps to the
            // CardNumber value two below it, so "10S" gives (CardNumber)8, and any letter but C, D
            // or H is read as spades.
            if (card == "JK") return new CardData { cardNumber = CardNumber.JOKER, cardIcon = CardIcon.JOKER };
            string rank = card.Substring(0, card.Length - 1);
            var number = rank switch { "A" => CardNumber.ACE, "K" => CardNumber.KING, "Q" => CardNumber.QUEEN, "J" => CardNumber.JACK, _ => (CardNumber)(int.Parse(rank) - 2) };
            var icon = card[^1] switch { 'C' => CardIcon.CLUB, 'D' => CardIcon.DIAMOND, 'H' => CardIcon.HEART, _ => CardIcon.SPADES };
            return new CardData { cardNumber = number, cardIcon = icon };
        }

        /// <summary>
        /// Splits on single spaces, so an extra space gives an empty token and Substring then
        /// throws.
        /// </summary>
        static List<CardData> G(string cards) => cards.Split(' ').Select(C).ToList();

        /// <summary>
        /// Each string is one group; the hand is scored as the calculator groups it.
        /// </summary>
        static CardGroupData Score(params string[] groups) => CardPointCalculator.CalculateCardPoints(groups.Select(G).ToList());

        [Fact]
        public void SequencesPureAndImpureAndSetsFollowTheRules()
        {
            // Ace is low in A-2-3 and high in Q-K-A, but does not wrap around as K-A-2; any joker
            // or mixed suit makes a sequence impure.
            Assert.True(CardPointCalculator.IsPureSequence(G("5H 6H 7H")));
            Assert.True(CardPointCalculator.IsPureSequence(G("AS 2S 3S")));
            Assert.True(CardPointCalculator.IsPureSequence(G("QD KD AD")));
            Assert.False(CardPointCalculator.IsPureSequence(G("KD AD 2D")));
            Assert.False(CardPointCalculator.IsPureSequence(G("5H 6S 7H")));
            Assert.False(CardPointCalculator.IsPureSequence(G("5H 6H JK")));

            Assert.True(CardPointCalculator.IsImPureSequence(G("5H JK 7H")));
            // Jokers fill gaps in a one-suit run: one fills 6, two fill 6 and 7, but one joker
            // cannot cover the gap from 5 to 9.
            Assert.True(CardPointCalculator.IsImPureSequence(G("5H JK JK 8H")));
            Assert.False(CardPointCalculator.IsImPureSequence(G("5H JK 9H")));
            Assert.False(CardPointCalculator.IsImPureSequence(G("5H JK 7C")));

            // A set needs one rank in different suits, so a repeated suit fails; a joker may stand
            // in for a missing card.
            Assert.True(CardPointCalculator.IsSet(G("9H 9S 9C")));
            Assert.True(CardPointCalculator.IsSet(G("9H 9S JK")));
            Assert.False(CardPointCalculator.IsSet(G("9H 9H 9C")));
            Assert.False(CardPointCalculator.IsSet(G("9H 8S 9C")));
        }

        /// <summary>
        /// Loose cards count only after both a pure sequence and a second sequence; e.g. the first
        /// hand leaves K and 4, so 10 + 4 = 14, while the third hand's unmatched cards would exceed
        /// 80 and are capped.
        /// </summary>
        [Fact]
        public void AHandScoresItsLooseCardsOnlyWithAPureAndASecondSequenceAndIsCappedAt80()
        {
            // a pure sequence, an impure one, a set and two loose cards: only the loose cards count (K = 10, 4 = 4)
            Assert.Equal(14, Score("5H 6H 7H", "9S JK JS", "QC QD QH", "KS 4D").totalCardGroupPoint);
            // without a pure sequence every card counts (the joker 0)
            Assert.Equal(5 + 7 + 10 + 10 + 10 + 4, Score("5H JK 7C", "QC QD", "KS 4D").totalCardGroupPoint);
            // a long unmatched hand is capped at 80
            Assert.Equal(80, Score("KS QD JC 10H 9S", "KD QC JH 10S 9D", "AS 8C 6H").totalCardGroupPoint);
            // a pure run of six is two sequences, so a set then scores nothing
            Assert.Equal(0, Score("3C 4C 5C 6C 7C 8C", "QC QD QH", "2H 2S 2D 2C").totalCardGroupPoint);
        }
    }
}
